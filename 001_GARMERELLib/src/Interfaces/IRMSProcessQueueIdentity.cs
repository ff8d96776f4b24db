/*
 * Defines a contract that processes a pending queue asynchronously and reports whether any entries
 * are still waiting. Its attribute names GlbProcessQueueNotifyLogin as the concrete class.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using GARMEREL.Lib.CustomAttributes;

namespace GARMEREL.Lib.Interfaces
{
    [ConcreteClassNameAtribute("GlbProcessQueueNotifyLogin")]
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSProcessQueueIdentity : IRMSServer, IDisposable
    {
        [OperationContract]
        Task ProcessQueue();
        [OperationContract]
        bool CheckExistsPendingQueue();
    }
}
