using System.Management;
using System.ServiceModel;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Host Service, utilizado para efetuar a conexão de protocolo para serviços do desktdop.
    /// </summary>
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSHostServiceServer
    {
        /// <summary>
        /// Recupera o arquivo de log de eventos do Workstation Hosting Service.
        /// </summary>
        /// <returns> Log de eventos.</returns>
        [OperationContract]
        string GetTrace();

        /// <summary>
        /// Obtém a porta de escuta do serviço de presença.
        /// </summary>
        [OperationContract]
        int GetPort();
    }
}
