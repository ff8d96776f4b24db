/*
 * Extends the generic CRUD contract with GetAll and Get overloads that take a SCIM query object
 * instead of SOLRITRAApiQuery.
 */
using System.Collections.Generic;

namespace GARMEREL.Lib
{
    public interface IRMSCrudScimServer<T> : IRMSCrudServer<T>
    {
        IEnumerable<T> GetAll(SOLRITRAApiScimQuery query, out bool hasNext);
        T Get(string id, SOLRITRAApiScimQuery query);
    }
}
