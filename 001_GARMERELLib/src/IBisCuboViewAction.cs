/*
 * Declares a service contract that runs a cube view by company code and cube id. It can run on its
 * own, inside a given Windows Forms container, or with user parameters, and it can also return the
 * cube's execution parameters as a DataTable.
 */
using System.Data;
using System.ServiceModel;
using System.Windows.Forms;

namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
    public interface IBisCuboViewAction
    {
        [OperationContract]
        void Execute(int codColigada, int idCubo);

        [OperationContract]
        void Execute(Control container, int codColigada, int idCubo);

        [OperationContract]
        void Execute(Control container, int codColigada, int idCubo, object[] userParams);

        [OperationContract]
        DataTable GetParamsExec(int codColigada, int idCubo);
    }
}
