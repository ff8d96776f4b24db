/*
 * Contract for reporting a process's outcome with an error flag and message, and for registering a
 * callback delegate.
 */
using System;
using System.ServiceModel;
using System.Web.Services;

namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
    public interface IRMSClientJobNotifyServer
    {
        [OperationContract]
        void JobNotify(string processName, bool error, string errorMessage);
        [OperationContract]
        void JobNotifyCallback(Delegate jobNotifyProc);
    }
}
