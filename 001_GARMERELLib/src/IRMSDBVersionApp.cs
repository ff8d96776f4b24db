/*
 * A WCF contract with one operation, which returns the database version string for a given system
 * code.
 */
using System.ServiceModel;
using System;

namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSDBVersionApp : IRMSServer
    {
        [OperationContract]
        String GetDBVersion(string codSistema);
    }
}
