/*
 * Contract for a captioned action that runs through a parameterless Execute.
 */
using System.ServiceModel;

namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
    public interface IRMSAction
    {
        string Caption { [OperationContract]get; }
        [OperationContract]
        void Execute();
    }
}
