/*
 * Extends IRMSServer with one WCF operation returning a bool for the given codigoColigada,
 * codigoUsuario, codigoSistema and actionName.
 */
using System.ServiceModel;

namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSInterfacesGED : IRMSServer
    {
        [OperationContract]
        bool GetServicoMapeado(int codigoColigada, string codigoUsuario, string codigoSistema, string actionName);
    }
}
