/*
 * WCF contract with one Execute action for a job ID; Execute2 adds a showReExecuteButton flag, and
 * its distinct name lets the two overloads coexist.
 */
using System.ServiceModel;

namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSJobMonitorAction
    {
        [OperationContract(Name = "Execute")]
        void Execute(SOLRITRAJobID jobID);

        [OperationContract(Name = "Execute2")]
        void Execute(SOLRITRAJobID jobID, bool showReExecuteButton);
    }
}
