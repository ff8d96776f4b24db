/*
 * Declares the detail action configuration service. It reads detail actions for an action name in
 * general, for one user, for one profile, or for a profile in other systems, and it saves changes
 * as a DataSet for a system code. Each read returns a DataTable.
 */
using System.Data;
using System.ServiceModel;
using System.Web.Services;

namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSDetailActionConfigServer : IRMSServer
    {
        [OperationContract]
        DataTable GetDetailActions(string actionName);

        [OperationContract]
        DataTable GetUserDetailActions(string actionName, string codUsuario);

        [OperationContract]
        DataTable GetProfileDetailActions(string actionName, string codSistema, string codSistemaEmUso, string codPerfil);

        [OperationContract]
        DataTable GetProfileDetailActionsOtherSystems(string actionName, string actionDetail, string codPerfil, string entryParameters);
        [OperationContract]
        void SaveDetailActions(DataSet dataSet, string codSistema);
    }
}
