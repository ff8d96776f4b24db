/*
 * Declares a generic record contract over type T. It offers a paged list with an out hasNext flag,
 * get by string id, Post, Put, Patch and Delete, a record count for a query, and separate lookup
 * forms of the list and get reads. Every id is a string, whatever key T has.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Security.Claims;
using System.IdentityModel.Tokens;
using System.Security.Principal;
using System.ServiceModel.Configuration;

namespace GARMEREL.Lib
{
    public interface IRMSCrudServer<T> : IRMSServer
    {
        IEnumerable<T> GetAll(SOLRITRAApiQuery query, out bool hasNext);
        T Get(String id, SOLRITRAApiQuery query);
        T Post(T record);
        T Put(string id, T record);
        T Patch(string id, T record);
        void Delete(string id);

        int GetTotalRecords(SOLRITRAApiQuery query);

        IEnumerable<T> GetLookupAll(SOLRITRAApiQuery query, out bool hasNext);
        T GetLookup(String id, SOLRITRAApiQuery query);
    }
}
