/*
 * Declares two WCF contracts: a server that returns the pending scripts for a version as one
 * string, and a module that checks login against a database version.
 */
using System.ServiceModel;

namespace GARMEREL.Lib.UpgDB
{
    [ServiceContract(Namespace = "http://www.valrelin.com.br/RM/")]
    public interface IUpgInsideValrelinServer : IRMSServer
    {
        [OperationContract]
        string GetPendingScripts(string version);
    }
    
    [ServiceContract(Namespace = "http://www.valrelin.com.br/RM/")]
    public interface IUpgDBLockModule : IRMSModule
    {
        [OperationContract]
        void CheckLoginRM(string dbVersion, bool upgradeLogin);
    }

}
