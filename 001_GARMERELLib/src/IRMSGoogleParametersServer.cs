using System;
using System.Data;
using System.ServiceModel;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Servidor que faz a interface da configuração do RM para acesso
    /// Google.
    /// </summary>
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSGoogleParametersServer : IRMSServer
    {
        /// <summary>
        /// Realiza a pesquisa de dados de parâmetros configurados.
        /// </summary>
        /// <param name="CodColigada">Código da Coligada que será retornada pela consulta.</param>
        /// <returns>Datatable com dados de parâmetros.</returns>
        [OperationContract]
        DataTable GetParameters(Int16 CodColigada);

        /// <summary>
        /// Realiza a pesquisa de dados de pessoas da empresa atravéz da chapa.
        /// </summary>
        /// <param name="CodChapa">Código da chapa da pessoa que será retornada pela consulta.</param>
        /// <returns>Datatable com dados da pessoa.</returns>
        [OperationContract]
        DataTable GetPessoa(string CodChapa);

        /// <summary>
        /// Realiza a pesquisa de dados da coligada.
        /// </summary>
        /// <param name="CodColigada">Código da coligada que será retornada pela consulta.</param>
        /// <returns>Datatable com dados da coligada.</returns>
        [OperationContract]
        DataTable GetColigada(Int16 CodColigada);
    }
}
