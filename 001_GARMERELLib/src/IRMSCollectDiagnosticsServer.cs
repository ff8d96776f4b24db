/*
 * Contract, callable both as ASMX web methods and as WCF operations, for starting and stopping
 * diagnostic collection and checking whether it is running or finalizing for the current alias. It
 * also reports a version and whether the database is online.
 */
using System.ServiceModel;
using System.Web.Services;

namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
    public interface IRMSCollectDiagnosticsServer : IRMSServer
    {
        [WebMethod]
        [OperationContract]
        void StartColectDiagnostic();
        [WebMethod]
        [OperationContract]
        void StopColectDiagnostic();
        [WebMethod]
        [OperationContract]
        bool IsRunningForTheCurrentAlias();
        [WebMethod]
        [OperationContract]
        bool IsFinalizingForTheCurrentAlias();
        [WebMethod]
        [OperationContract]
        string GetVersion();
        [WebMethod]
        [OperationContract]
        bool IsDataBaseOnline();
    }
}
