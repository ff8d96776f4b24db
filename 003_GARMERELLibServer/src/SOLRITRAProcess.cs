using System;
using System.Data;
using GARMEREL.Lib.Server.ServerLog;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Base dos processos (servidores IRMSProcess). Executa o processo com os seus parâmetros (SOLRITRAParamsProc),
    /// abre o log do processo (ServerLog) e o progresso (ExecProgress) e registra a situação final
    /// (Status, StatusMessage, Exception). O servidor de jobs chama <see cref="Execute"/>.
    /// </summary>
    public abstract class SOLRITRAProcess : SOLRITRAServer, IRMSProcess
    {
        #region Campos
        private SOLRITRAProcessStatus _status = SOLRITRAProcessStatus.OK;
        private IRMSServerLog _serverLog;
        #endregion

        #region Propriedades
        /// <summary>
        /// Progresso da execução corrente (0 a 100).
        /// </summary>
        public int Progress
        {
            get { return ExecProgress != null ? ExecProgress.Progress : 0; }
        }

        /// <summary>
        /// Situação da execução.
        /// </summary>
        public SOLRITRAProcessStatus Status
        {
            get { return _status; }
            set { _status = value; }
        }

        /// <summary>
        /// Descrição da situação da execução.
        /// </summary>
        public string StatusText
        {
            get
            {
                switch (_status)
                {
                    case SOLRITRAProcessStatus.Warning: return "Executado com avisos";
                    case SOLRITRAProcessStatus.Error: return "Executado com erro";
                    default: return "Executado com sucesso";
                }
            }
        }

        /// <summary>
        /// Mensagem de crítica da execução.
        /// </summary>
        public string StatusMessage { get; set; }

        /// <summary>
        /// Exceção ocorrida na execução.
        /// </summary>
        public Exception Exception { get; set; }

        /// <summary>
        /// Texto da exceção ocorrida na execução (nulo se não houve).
        /// </summary>
        public string ExceptionSerialized
        {
            get { return Exception == null ? null : SOLRITRAException.GetExceptionText(Exception); }
        }

        /// <summary>
        /// Mantém os logs do processo mesmo quando a execução não teve crítica.
        /// </summary>
        public bool KeepLog { get; set; }

        /// <summary>
        /// Modo como o processo recebe o contexto.
        /// </summary>
        public virtual ProcessControllerContextMode ContextMode
        {
            get { return ProcessControllerContextMode.Session; }
        }

        /// <summary>
        /// Progresso da execução corrente.
        /// </summary>
        public IRMSExecProgress ExecProgress { get; set; }

        /// <summary>
        /// Log da execução corrente.
        /// </summary>
        public IRMSServerLog ServerLog
        {
            get
            {
                if (_serverLog == null)
                    _serverLog = CreateServerLog(Params ?? new SOLRITRAParamsProc());
                return _serverLog;
            }
            set { _serverLog = value; }
        }

        /// <summary>
        /// Parâmetros da execução corrente.
        /// </summary>
        protected SOLRITRAParamsProc Params { get; private set; }

        /// <summary>
        /// Indica que foi pedido o cancelamento da execução.
        /// </summary>
        protected bool AbortRequested { get; private set; }
        #endregion

        #region IRMSProcess
        public DataSet ReadData(object ownerData)
        {
            InitServer();
            return DoReadData(ownerData);
        }

        public SOLRITRAParamsProc ReadParams(object ownerData)
        {
            InitServer();
            SOLRITRAParamsProc paramsProc;
            DoReadParams(out paramsProc, ownerData);
            if (paramsProc != null && string.IsNullOrEmpty(paramsProc.ServerName))
                paramsProc.ServerName = GetType().Name;
            return paramsProc;
        }

        /// <summary>
        /// Executa o processo. Uma exceção de <see cref="DoExecute"/> deixa o processo em erro, com a exceção e a mensagem, e é relançada.
        /// </summary>
        public void Execute(ref SOLRITRAParamsProc parameters)
        {
            if (parameters == null)
                throw new ArgumentNullException(nameof(parameters));

            InitServer();

            Params = parameters;
            Status = SOLRITRAProcessStatus.OK;
            StatusMessage = null;
            Exception = null;
            AbortRequested = false;
            _serverLog = CreateServerLog(parameters);
            ExecProgress = CreateExecProgress(parameters);

            try
            {
                DoExecute(parameters);
            }
            catch (Exception ex)
            {
                Exception = ex;
                Status = SOLRITRAProcessStatus.Error;
                if (string.IsNullOrEmpty(StatusMessage))
                    StatusMessage = ex.Message;
                throw;
            }
            finally
            {
                if (!string.IsNullOrEmpty(StatusMessage))
                    parameters.StatusMessage = StatusMessage;
                if (ExecProgress != null)
                    ExecProgress.Dispose();
            }
        }

        public void Abort()
        {
            AbortRequested = true;
            DoAbort();
        }

        public string GetLog(SOLRITRAParamsProc Params, string logName)
        {
            return GetServerLog(Params).GetLog(logName);
        }

        public string[] GetLogList(SOLRITRAParamsProc Params)
        {
            return GetServerLog(Params).GetLogList() ?? new string[0];
        }

        public void DeleteLog(SOLRITRAParamsProc Params, string logName)
        {
            GetServerLog(Params).Delete(logName);
        }

        public byte[] GetLogFile(SOLRITRAParamsProc Params, string logName)
        {
            return GetServerLog(Params).GetLogFile(logName);
        }

        public SOLRITRAProcessSupport GetProcessSupport()
        {
            return DoGetProcessSupport();
        }

        public SOLRITRAParamsProc GetSchema(object ownerData)
        {
            return ReadParams(ownerData);
        }
        #endregion

        #region Pontos de extensão
        /// <summary>
        /// Cria os parâmetros do processo.
        /// </summary>
        protected abstract void DoReadParams(out SOLRITRAParamsProc paramsProc, object ownerData);

        /// <summary>
        /// Executa o processo.
        /// </summary>
        protected abstract void DoExecute(SOLRITRAParamsProc Params);

        /// <summary>
        /// Dados auxiliares do processo; por padrão um DataSet vazio.
        /// </summary>
        protected virtual DataSet DoReadData(object ownerData)
        {
            return new DataSet();
        }

        /// <summary>
        /// Cancela a execução; os processos que executam em partes (ex.: fatias) sobrescrevem. O pedido fica em <see cref="AbortRequested"/>.
        /// </summary>
        protected virtual void DoAbort()
        {
            // O pedido já fica em AbortRequested, que DoExecute consulta entre as etapas.
        }

        /// <summary>
        /// Onde o processo pode ser executado.
        /// </summary>
        protected virtual SOLRITRAProcessSupport DoGetProcessSupport()
        {
            return SOLRITRAProcessSupport.Any;
        }

        /// <summary>
        /// Cria o log da execução.
        /// </summary>
        protected virtual IRMSServerLog CreateServerLog(SOLRITRAParamsProc parameters)
        {
            return SOLRITRAServerLog.CreateSOLRITRAServerLog(DBS, parameters);
        }

        /// <summary>
        /// Cria o progresso da execução (gravado na execução do job quando há um).
        /// </summary>
        protected virtual IRMSExecProgress CreateExecProgress(SOLRITRAParamsProc parameters)
        {
            SOLRITRAJobID jobId = parameters.JobID ?? new SOLRITRAJobID();
            return SOLRITRAExecProgress.CreateInstance(DBS, jobId.ID, jobId.ExecID, DoGetProcessSupport(), false);
        }

        private IRMSServerLog GetServerLog(SOLRITRAParamsProc parameters)
        {
            InitServer();
            return CreateServerLog(parameters);
        }
        #endregion
    }
}
