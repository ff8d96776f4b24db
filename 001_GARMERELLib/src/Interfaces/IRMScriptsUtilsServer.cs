/*
 * Defines a service contract that loads a script entity by its code, either from a cache or
 * straight from the database.
 */
using GARMEREL.Lib.Entities;
using System;
using System.ServiceModel;

namespace GARMEREL.Lib.Interfaces
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMScriptsUtilsServer : IRMSServer, IDisposable
    {
        [OperationContract]
        SOLRITRAGscriptEntity GetExecutionScriptFromCache(string codScript);

        [OperationContract]
        SOLRITRAGscriptEntity GetExecutionScriptFromDataBase(string codScript);
    }
}
