using System.Data.Common;
using System.ServiceModel;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Serviço padrão para envio das informações VALRELIN.
    /// </summary>
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSInfoValrelinServer : IRMSServer
    {
        /// <summary>
        /// Recupera o arquivo de informações.
        /// </summary>
        [OperationContract]
        byte[] GetInfoVALRELINFile();

        [OperationContract]
        InfoValrelinServerResponse TrySendAutomatic(out string message);

        [OperationContract]
        void AllowAutomaticUploads();

        [OperationContract]
        bool NeedToAskAboutSendLog();

        [OperationContract]
        string GetInquireAutorizationTerm();

        [OperationContract]
        void SendNotAuthorizedByUser();
    }
}
