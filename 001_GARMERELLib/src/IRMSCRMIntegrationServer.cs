/*
 * Service contract for security reads over FluxoDeAtendimentos. A read can be for a process, using
 * its parameters and data-server name, or for a table of rows, using an action, a data server and
 * primary key values.
 */
using System.Data;
using System.ServiceModel;
using System.Web.Services;

namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
    public interface IRMSCRMIntegrationServer : IRMSServer
    {
        [OperationContract]
        void ReadSecurityFluxoDeAtendimentosProcess(SOLRITRAParamsProc paramsProcess, string nomeDataServer, SOLRITRAContext contexto);

        [OperationContract]
        void ReadSecurityFluxoDeAtendimentos(SOLRITRAContext context, DataTable table, string actionName, string dataServerName, object[] primaryKeyArray);

    }
}
