using System;
using System.Data;
using System.ServiceModel;
using System.Web.Services;
using Microsoft.Extensions.DependencyInjection;

namespace GARMEREL.Lib
{
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1, EmitConformanceClaims = true, Namespace = "http://www.valrelin.com/")]
    [WebService(Namespace = "http://www.valrelin.com/")]
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSJobServer : IRMSServiceServer, IRMSServerAutoRegister
    {
        string ServerName { [WebMethod, OperationContract] get; }
        bool IsRunning { [WebMethod, OperationContract] get; }
        bool IsRunningForTheCurrentAlias { [WebMethod, OperationContract] get; }
        bool IsFinalizing { [WebMethod, OperationContract] get; }
        bool IsFinalizingForTheCurrentAlias { [WebMethod, OperationContract] get; }
        [WebMethod]
        [OperationContract]
        void FinalizeServer();
        [WebMethod]
        [OperationContract]
        void FinalizeServerForTheCurrentAlias();
        [WebMethod]
        [OperationContract]
        bool IsRunningForAlias(string aliasName);
        [WebMethod]
        [OperationContract]
        void CreateJobExecutor(string aliasName);
         [WebMethod]
        [OperationContract]
         bool HasJobExecutor(string aliasName);
         [WebMethod]
        [OperationContract]
         void StartJob(SOLRITRAJobID jobID);
        [WebMethod]
        [OperationContract]
        void StartServerForTheCurrentAlias();
        [WebMethod]
        [OperationContract]
        void StartServerAlias(string aliasName);
        [WebMethod]
        [OperationContract]
        void StopServerForTheCurrentAlias();
        [WebMethod]
        [OperationContract]
        void StopServerAlias(string aliasName, bool forceStop);
        [WebMethod]
        [OperationContract]
        void ProcessNewJobs();
        [WebMethod]
        [OperationContract]
        void RestartServer();
        [WebMethod]
        [OperationContract]
        void ProcessNewJob(string connectionString, int jobId, int execId);
        bool? IsLocalOnlyForTheCurrentAlias { [WebMethod, OperationContract] get; }

        [OperationContract(Name = "MoveJobExecutionToHistoric01")]
        int MoveJobExecutionToHistoric();

        [OperationContract(Name = "MoveJobExecutionToHistoric02")]
        int MoveJobExecutionToHistoric(bool IsNotifyServer);
    }

    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1, EmitConformanceClaims = true, Namespace = "http://www.valrelin.com/")]
    [WebService(Namespace = "http://www.valrelin.com/")]
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSJobServerOLD : IRMSServerAutoRegister
    {
        /// <summary>
        /// This is here to be compatible with all client services. DO NOT add code here, please! :)
        /// <para>The implementation of this is not on JobModuleServerService and this class does not implements the previous second interface... Just for not forgetting!</para>
        /// </summary>
        [WebMethod]
        [OperationContract]        
        [Obsolete("Utilizar agora GetJobInfo(string executionId)", true)]
        DataSet GetJobsInfo();

        [WebMethod]
        [OperationContract]
        DataSet GetJobInfo(string executionId);

        [WebMethod]
        [OperationContract]
        SOLRITRAJobID Execute(SOLRITRAParamsProc parameters);

        /// <summary>
        /// This is here to be compatible with all client services. DO NOT add code here, please! :)
        /// <para>The implementation of this is not on JobModuleServerService and this class does not implements the previous second interface... Just for not forgetting!</para>
        /// </summary>
        [WebMethod]
        [OperationContract]
        void Delete(string id);

        /// <summary>
        /// This is here to be compatible with all client services. DO NOT add code here, please! :)
        /// <para>The implementation of this is not on JobModuleServerService and this class does not implements the previous second interface... Just for not forgetting!</para>
        /// </summary>
        [WebMethod]
        [OperationContract]
        void Abort(SOLRITRAParamsProc parameters);
    }
}
