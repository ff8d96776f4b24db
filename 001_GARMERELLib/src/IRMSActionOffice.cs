/*
 * Contract for an action run on a docTool object, with or without rows; the two overloads are
 * published as Execute1 and Execute2.
 */
using System.Data;
using System.ServiceModel;


namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
    public interface IRMSActionOffice
    {
        [OperationContract(Name="Execute1")]
        void Execute(object docTool, DataRow[] rows);
        [OperationContract(Name="Execute2")]
        void Execute(object docTool);
    }
}
