/*
 * Contract for running an action by id and company, optionally with primary key values, and for
 * registering a notification delegate for executed actions.
 */
using System;
using System.ServiceModel;
using System.Web.Services;


namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
    public interface IRMSClientActionsServer
    {
        [OperationContract(Name="ExecuteAction1")]
        void ExecuteAction(string actionId, int codColigada);
        [OperationContract(Name="ExecuteAction2")]
        void ExecuteAction(string actionId, int codColigada, params object[] primaryKey);
        [OperationContract]
        void ExecuteActionNotifyCallback(Delegate executeActionProc);
    }
}
