using System.Data.Common;
using System.ServiceModel;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Serviço que gerencia informações sobre a licença.
    /// </summary>
    [ServiceContract(Namespace="http://www.valrelin.com/")]
    public interface IRMSLicenceServer : IRMSServer
    {
        /// <summary>
        /// Recupera o intervalo em minutos que a licença será renovada.
        /// </summary>
        /// <returns>Tempo em minutos.</returns>
        [OperationContract]
        int GetRenewInterval();

        /// <summary>
        /// Recupera o endereço do servidor de licenças.
        /// </summary>
        /// <param name="serverIp">Endereço(IP) do servidor de licenças.</param>
        /// <param name="serverPort">Porta do servidor de licenças.</param>
        [OperationContract]
        void LoadLicenceServerAddress(out string serverIp, out int serverPort);

        /// <summary>
        /// Salva o endereço do servidor de licenças.
        /// </summary>
        /// <param name="serverIp">Endereço(IP) do servidor de licenças.</param>
        /// <param name="serverPort">Porta do servidor de licenças.</param>
        [OperationContract]
        void SaveLicenceServerAddress(string serverIp, int serverPort);

        /// <summary>
        /// Indica se é uma base de teste.
        /// </summary>
        [OperationContract]
        bool IsTestBase();

        /// <summary>
        /// Recupera o supervisor de alerta do servidor de licencas no LOOP.
        /// </summary>
        [OperationContract]
        bool GetLicenceServerSupervisorAlert();
    }
}
