using System;
using System.Data;
using System.ServiceModel;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using Microsoft.Extensions.DependencyInjection;

namespace GARMEREL.Lib
{
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1, EmitConformanceClaims = true, Namespace = "http://www.valrelin.com/")]
    [WebService(Namespace = "http://www.valrelin.com/")]
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSJobData : IRMSDataServer
    {
        [WebMethod]
        [OperationContract]
        void EnableJob(SOLRITRAContext context, SOLRITRAJobID jobID);

        [WebMethod]
        [OperationContract]
        void DisableJob(SOLRITRAContext context, SOLRITRAJobID jobID);

        [WebMethod]
        [OperationContract(Name = "DisableJobs")]
        void DisableJobs(SOLRITRAContext context, DataTable dtJobs, bool forceDisable);

        /// <summary>
        /// Agenda um novo Job.
        /// </summary>
        /// <param name="context">Contexto de execução.</param>
        /// <param name="jobName">Descrição do Job.</param>
        /// <param name="processName">Nome da classe de processamento.</param>
        /// <param name="jobParams">Parâmetros da execução do Job.</param>
        /// <param name="scheduleTo">Data/hora do agendamento ou nulo para Job imediato.</param>
        /// <param name="rp">Periodicidade.</param>
        /// <returns>Job ID.</returns>
        [WebMethod]
        [OperationContract]
        SOLRITRAJobID SubmitJob(SOLRITRAContext context, string jobName, string processName, SOLRITRAParamsProc jobParams, DateTime? scheduleTo, RecurrencePattern rp, SOLRITRAProcessType jobType);

        [WebMethod]
        [OperationContract]
        void KillJob(SOLRITRAContext context, SOLRITRAJobID jobID);

        [WebMethod]
        [OperationContract(Name = "RestartJob1")]
        SOLRITRAJobID RestartJob(SOLRITRAJobID jobID);

        [WebMethod]
        [OperationContract(Name = "RestartJob2")]
        SOLRITRAJobID RestartJob(SOLRITRAJobID jobID, bool canNewExec);

        [WebMethod]
        [OperationContract]
        DataTable GetJobInfoResumed(SOLRITRAJobID jobID);

        /// <summary>
        /// Verifica se o diretório de execuções de job precisa ser "limpo". Consultar a documentação para obter mais detalhes.
        /// </summary>
        [WebMethod]
        [OperationContract]
        NeedsCleanResult NeedsClean();

        /// <summary>
        /// Inclui um novo job baseado em um anterior.
        /// </summary>
        /// <param name="jobID">ID do job original.</param>
        /// <param name="processId">Id do processo a ser executado.</param>
        /// <param name="jobParams">Parametros para a execução do job.</param>
        /// <param name="firstExecution">Data/Hora para o agendamento.</param>
        /// <param name="rp">Recorrência.</param>
        /// <param name="jobType">Tipo de job que sera executado.</param>
        /// <returns>ID do novo job.</returns>
        [OperationContract]
        SOLRITRAJobID ChangeJob(SOLRITRAJobID jobID, string processId, SOLRITRAParamsProc jobParams, DateTime? firstExecution, RecurrencePattern rp, SOLRITRAProcessType jobType);

        [WebMethod]
        [OperationContract]
        DataTable GetJobInfo(SOLRITRAJobID jobID);

        /// <summary>
        /// Retorna o progresso de execução do Job.
        /// </summary>
        [WebMethod]
        [OperationContract(Name = "GetJobProgress1")]
        bool GetJobProgress(SOLRITRAJobID jobID, out int progress, out int status, out string textoStatus, out string mensagemStatus, out bool canceling);

        /// <summary>
        /// Retorna o progresso de execução do Job.
        /// </summary>
        [OperationContract(Name = "GetJobProgress2")]
        bool GetJobProgress(SOLRITRAJobID jobID, out int progress, out int status, out string textoStatus, out string mensagemStatus, out bool canceling, out string progressMessage);

        [WebMethod]
        [OperationContract]
        SOLRITRAProcessSupport GetJobSupport(SOLRITRAJobID jobID);

        /// <summary>
        /// Retorna a descrição do Job.
        /// </summary>
        [WebMethod]
        [OperationContract]
        string GetJobCaption(SOLRITRAJobID jobID);


        [WebMethod]
        [OperationContract]
        void EnsureJobServerIsRunning();

        [OperationContract]
        bool IsThreeTier();

        [OperationContract]
        bool HasAtLeastOneActiveJobServer();

        /// <summary>
        /// Verifica se esta ativo pelo menos um servidor externo do Job Server.
        /// </summary>
        [OperationContract]
        bool HasAtLeastOneExternalActiveJobServer();

        /// <summary>
        /// Procura por Jobs conforme os parametros passados.
        /// </summary>
        /// <param name="context">Configurações do contexto do banco de dados.</param>
        /// <param name="filter">Filtros utilizados para a busca.</param>
        /// <param name="limit">Quantidade limite de registros.</param>
        /// <param name="start">Primeiro registro.</param>
        /// <returns>DataTable contendo o resultado da pesquisa.</returns>
        [OperationContract]
        DataTable FindJobs(SOLRITRAContext context, object[] filter, int start = 0, int limit = 0);

        /// <summary>
        /// Retorna o Job ID de um job.
        /// </summary>
        /// <param name="jobId">Id do job.</param>
        /// <returns>A instancia do job com os dados finais do banco de dados.</returns>
        [OperationContract]
        SOLRITRAJobID GetJob(SOLRITRAJobID jobId);

        /// <summary>
        /// Verifica se um Job existe e está ativo.
        /// </summary>
        /// <param name="jobID">Identificador unico do job.</param>
        /// <returns>Indica se o job existe e se está ativo.</returns>
        [OperationContract]
        Tuple<bool, bool> IsExistsAndIsActiveJob(SOLRITRAJobID jobId);

        /// <summary>
        /// Verifica se um Job existe e está ativo.
        /// </summary>
        /// <param name="jobID">Identificador unico do job.</param>
        /// <returns>Indica se o job existe e se está ativo e finalizado.</returns>
        [OperationContract]
        bool IsExistsAndIsActiveAndIsFinishedJob(SOLRITRAJobID jobId);

        /// <summary>
        /// Verifica se existe uma execucao em andamento de um determinado processo.
        /// </summary>
        /// <param name="classeProcesso">Classe do processo que devera ser verificado.</param>
        /// <returns>Datatable com informações da execução.</returns>
        [OperationContract]
        DataTable FindActiveJobsByProcessClass(string classeProcesso);

        /// <summary>
        /// Obtém o usuário associado a um Job Id específico.
        /// </summary>
        /// <param name="jobId">Id do job correspondente.</param>
        /// <returns>Esse método retorna o usuário associado ao Job Id fornecido. Se não for possível encontrar ou recuperar o usuário, o método pode retornar um valor padrão ou gerar uma exceção apropriada.</returns>
        [OperationContract]
        string GetUserFromJobId(int jobId);

        [OperationContract]
        int MoveJobExecutionsToHistoricTable();

        [OperationContract]
        int CleanJobServers();
    }
}
