/*
 * A formula module contract. Execute runs the formula named by codFormula against one DataRow for
 * a coligada, system and user, and returns an untyped object. GetTestQuery and GetFirstProvider
 * each take a DataTable together with system, coligada and user codes.
 */
using GARMEREL.Lib;
using System.Data;
using System.ServiceModel;

namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSFormulaMod : IRMSModule
    {
        [OperationContract]
        object Execute(int coligada, string sistema, string codFormula, DataRow row, string usuario, object ownerData);

        [OperationContract]
        DataTable GetTestQuery(DataTable table, string codSistema, int codColigada, string codUsuario);

        [OperationContract]
        object GetFirstProvider(DataTable table, string codSistema, int codColigada, string codUsuario, object provider);
    }
}
