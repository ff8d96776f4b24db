using System.ServiceModel;
using VALRELIN.Licence.LSCloud;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Servidor que cria o cliente do License Server (no endereço e porta de GPARAMS.LICENCESERVERADDRESS/PORT)
    /// para o servidor de licenças.
    /// </summary>
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSLSCloudClientServer : IRMSServer
    {
        [OperationContract]
        ILSCloudClient GetLSClient(string serverIp, int serverPort, string clientIP, int clientPort, int MDIThreadId, int threadId,
            string usuario, byte[] credential);
    }
}
