/*
 * Service contract for chart alert types, optionally by gauge, and for saving a user's alerts for
 * a chart. It also asks whether other users have alerts on that chart between start and end.
 */
using System.Data;
using System.ServiceModel;
using System.Web.Services;

namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
    public interface IRMSChartAlertServer : IRMSServer
    {
        [OperationContract]
        DataTable GetChartAlertTypes();

        [OperationContract]
        DataSet GetChartAlertTypesByGauge(int codColigada, int codGauge, string codUsuario);

        [OperationContract]
        void SaveAlerts(DataSet dsChartAlert, string codUsuario, int codGrafico, int codColigada);

        [OperationContract]
        bool HasAlertForOtherUsers(int codGrafico, int codColigada, double start, double end);
    }
}
