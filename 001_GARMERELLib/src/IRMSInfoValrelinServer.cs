using System.Data.Common;
using System.ServiceModel;
using GARMEREL.Lib.Terminal;
using GARMEREL.Lib.Data.QueryBuilder;
using GARMEREL.Lib.Data.QueryBuilder.Predicates.EqualTo;
using GARMEREL.Lib.Data.QueryBuilder.Table.Column;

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
