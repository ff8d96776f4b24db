using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

using System.ComponentModel;
using System.ServiceModel;

namespace GARMEREL.Lib.Log
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSSnowdenServer : IRMSServer, IDisposable
    {
        #region OperationContracts
        /// <summary>
        /// Écrit un message dans le log.
        /// </summary>
        /// <param name="hostName">Nome da máquina onde ocorreu o erro.</param>
        /// <param name="applicationName">Nome da aplicação que ocorreu o erro está registrado.</param>
        /// <param name="userName">Nome o usuário.</param>
        /// <param name="message">Mensagem do erro</param>
        /// <param name="stackTrace">Rastreamento da pilha de erro</param>
        /// <param name="dados">Varáveis de dados no momento do erro.</param>
        /// <param name="date">Data e Hora em que ocorreu o erro.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [OperationContract]
        void Write(string hostName, string applicationName, string userName, string message, string stackTrace, string dados, DateTime date);

        /// <summary>
        /// Écrit un message dans le log.
        /// 
        /// Nome e Sistema opcionais. Caso omitidos utilizará o nome da máquina e produto nome SOLRITRALog
        /// </summary>
        /// <param name="snowdenLog">Registro de log</param>
        /// <param name="async">Se true enviará de forma assíncrona. Útil para atualizar Fail Ratio rápido.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [OperationContract]
        Task<string> WriteClient(SOLRITRASnowdenLog snowdenLog, bool async = true);

        /// <summary>
        /// Retorna a lista ordenada com os logs no sistema
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [OperationContract]
        DataTable GetAllLogs();

        /// <summary>
        /// Enviar os erros críticos ocorridos localmente para tratamento
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [OperationContract]
        void VerifyCriticalErrorsInLocalFile();

        [EditorBrowsable(EditorBrowsableState.Never)]
        [OperationContract]
        Task SendCriticalLogToValrelin();

        [EditorBrowsable(EditorBrowsableState.Never)]
        [OperationContract]
        bool SnowdenEnabled();

        /// <summary>
        /// Checks if there is an Incident and Return a solution to the user
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [OperationContract]
        Task<List<SOLRITRASnowdenSolution>> GetSolutionForIncident(SOLRITRASnowdenLog snowdenLog);
        [EditorBrowsable(EditorBrowsableState.Never)]
        [OperationContract]
        string EvaluateCriticalLogFilesLimit();
        #endregion OperationContracts
    }
}
