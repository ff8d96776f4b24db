using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Jobs;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Servidor de jobs ("SOLRITRAJobServer"). O Host o inicia pelo NotifyRegister: para cada alias com JobServerEnabled
    /// um executor consulta GJOBXEXECUCAO a cada JobServerPollingInterval segundos, reserva as execuções vencidas e roda
    /// cada uma como uma JobTask do servidor de jobs antigo (o processo do job com os seus parâmetros); ao fim grava
    /// a situação, a mensagem e os logs (GJOBXLOG) da execução e programa a próxima, se o job é periódico.
    /// </summary>
    [SOLRITRAServerInfo("", "")]
    public class SOLRITRAJobServer : SOLRITRAJobServerOLD, IRMSJobServer, IRMSServerNotifyRegister
    {
        #region Campos
        /// <summary>Executores por alias, comuns a todas as instâncias do servidor (o broker cria uma instância por chamada).</summary>
        private static readonly ConcurrentDictionary<string, SOLRITRAJobExecutor> _executors = new ConcurrentDictionary<string, SOLRITRAJobExecutor>(StringComparer.OrdinalIgnoreCase);
        #endregion

        #region Situação
        public string ServerName
        {
            get { return Environment.MachineName; }
        }

        public bool IsRunning
        {
            get { return _executors.Values.Any(e => e.IsRunning); }
        }

        public bool IsRunningForTheCurrentAlias
        {
            get { return IsRunningForAlias(CurrentAlias); }
        }

        public bool IsFinalizing
        {
            get { return _executors.Values.Any(e => e.IsFinalizing); }
        }

        public bool IsFinalizingForTheCurrentAlias
        {
            get { return GetExecutor(CurrentAlias)?.IsFinalizing ?? false; }
        }

        public bool? IsLocalOnlyForTheCurrentAlias
        {
            get { return new DbAliasHelper().Find(CurrentAlias)?.JobServerLocalOnly; }
        }

        public bool IsRunningForAlias(string aliasName)
        {
            return GetExecutor(aliasName)?.IsRunning ?? false;
        }

        public bool HasJobExecutor(string aliasName)
        {
            return GetExecutor(aliasName) != null;
        }
        #endregion

        #region Início e parada
        public void NotifyRegister()
        {
            StartServer();
        }

        public void NotifyUnregister()
        {
            StopServer();
        }

        /// <summary>
        /// Inicia um executor para cada alias com o servidor de jobs habilitado.
        /// </summary>
        public new void StartServer()
        {
            foreach (DbAlias alias in new DbAliasHelper().GetDbAlias().Where(a => a.JobServerEnabled))
            {
                try
                {
                    CreateJobExecutor(alias.Alias);
                }
                catch (Exception e)
                {
                    Trace.WriteLine(string.Format("Servidor de jobs: o alias {0} não foi iniciado: {1}", alias.Alias, SOLRITRAException.GetExceptionText(e)));
                }
            }
        }

        public new void StopServer()
        {
            foreach (string aliasName in _executors.Keys.ToList())
                StopServerAlias(aliasName, false);
        }

        public void RestartServer()
        {
            StopServer();
            StartServer();
        }

        public void CreateJobExecutor(string aliasName)
        {
            DbAlias alias = DbAlias.GetDbAlias(aliasName);
            _executors.GetOrAdd(alias.Alias, a => new SOLRITRAJobExecutor(alias)).Start();
        }

        public void StartServerAlias(string aliasName)
        {
            CreateJobExecutor(aliasName);
        }

        public void StartServerForTheCurrentAlias()
        {
            StartServerAlias(CurrentAlias);
        }

        public void StopServerAlias(string aliasName, bool forceStop)
        {
            SOLRITRAJobExecutor executor;
            if (_executors.TryRemove(aliasName, out executor))
                executor.Stop(!forceStop);
        }

        public void StopServerForTheCurrentAlias()
        {
            StopServerAlias(CurrentAlias, false);
        }

        /// <summary>
        /// Para de apanhar novos jobs; as execuções em andamento terminam.
        /// </summary>
        public void FinalizeServer()
        {
            foreach (SOLRITRAJobExecutor executor in _executors.Values)
                executor.FinalizeExecutor();
        }

        public void FinalizeServerForTheCurrentAlias()
        {
            GetExecutor(CurrentAlias)?.FinalizeExecutor();
        }
        #endregion

        #region Execução
        /// <summary>
        /// Procura já as execuções vencidas em todos os aliases.
        /// </summary>
        public void ProcessNewJobs()
        {
            foreach (SOLRITRAJobExecutor executor in _executors.Values)
                executor.Poll();
        }

        /// <summary>
        /// Roda já a execução informada no executor do alias corrente.
        /// </summary>
        public void StartJob(SOLRITRAJobID jobID)
        {
            SOLRITRAJobExecutor executor = GetExecutor(CurrentAlias);
            if (executor == null)
                throw new ApplicationException(string.Format("O servidor de jobs não está ativo para o alias {0}.", CurrentAlias));
            executor.TryRun(jobID.ID, jobID.ExecID >= 0 ? jobID.ExecID : 1);
        }

        /// <summary>
        /// Executa uma execução já reservada (STATUS 1) com o contexto do servidor de jobs: roda o processo do job como JobTask
        /// com o usuário do job e grava a situação, a mensagem, o progresso e os logs; se o job é periódico, programa a próxima.
        /// </summary>
        public void ProcessNewJob(string connectionString, int jobId, int execId)
        {
            CorporePrincipal service = SOLRITRAContextManager.GetContextData();
            using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices(service.DriverType, connectionString))
            {
                JobTask task = null;
                DataRow job = null;
                SOLRITRAJobStatus status = SOLRITRAJobStatus.Error;
                string message;
                try
                {
                    job = dbs.QuerySelect("GJOBX", "SELECT * FROM GJOBX WHERE IDJOB = :IDJOB", jobId).Rows[0];
                    SetJobPrincipal(Convert.ToString(job["CODUSUARIO"]), service.ConnectionId, connectionString, service.DriverType);
                    SOLRITRAParamsProc parameters = SOLRITRAJobData.DeserializeParams(Convert.ToString(job["CLASSEPARAMETROS"]), Convert.ToString(job["PARAMS"]));
                    parameters.JobID = new SOLRITRAJobID(jobId, execId);
                    task = new JobTask(parameters);
                    try
                    {
                        Execute(task);
                    }
                    catch (Exception)
                    {
                        // A JobTask já registrou a situação e o erro
                    }
                    if (task.JobStatus == JobStatus.Ok)
                        status = string.IsNullOrEmpty(task.ErrorInfo) ? SOLRITRAJobStatus.Finished : SOLRITRAJobStatus.Warning;
                    message = task.ErrorInfo;
                }
                catch (Exception e)
                {
                    message = SOLRITRAException.GetExceptionText(e);
                }
                finally
                {
                    SOLRITRAContextManager.SetContextData(service);
                }

                // Os logs antes da situação final: quem espera o fim da execução já encontra os logs
                string user = service.Identity.Name;
                if (task != null)
                    SaveLogs(dbs, task, jobId, execId, user);
                dbs.QueryExec("UPDATE GJOBXEXECUCAO SET STATUS = CASE WHEN EMCANCELAMENTO = 1 THEN 3 ELSE :STATUS END, MENSAGEMSTATUS = :MENSAGEMSTATUS, DATAFIMEXEC = $DATE, " +
                              "PERCPROGRESSO = :PERCPROGRESSO, RECMODIFIEDBY = :RECMODIFIEDBY, RECMODIFIEDON = $DATE WHERE IDJOB = :IDJOB AND IDEXECUCAO = :IDEXECUCAO",
                    (int)status, string.IsNullOrEmpty(message) ? (object)DBNull.Value : message, task != null ? task.Progress : 0, user, jobId, execId);

                RecurrencePattern rp = job != null && Convert.ToInt32(job["ATIVO"]) == 1 ? SOLRITRAJobData.ReadRecurrence(job) : null;
                if (rp != null)
                    SOLRITRAJobData.InsertExecution(dbs, jobId, rp.GetNextRun(DateTime.Now), Convert.ToInt32(job["TIPOJOB"]) == (int)SOLRITRAProcessType.Priority ? 1 : 0, user);
            }
        }

        public int MoveJobExecutionToHistoric()
        {
            return MoveJobExecutionToHistoric(false);
        }

        /// <summary>
        /// Move as execuções finalizadas para o histórico; chamado pelo serviço de notificação, só quando a tabela precisa de limpeza.
        /// </summary>
        public int MoveJobExecutionToHistoric(bool IsNotifyServer)
        {
            using (IRMSJobData jobData = SOLRITRABroker.CreateServer<IRMSJobData>("SOLRITRAJobData"))
            {
                if (IsNotifyServer && !jobData.NeedsClean().NeedsClean)
                    return 0;
                return jobData.MoveJobExecutionsToHistoricTable();
            }
        }
        #endregion

        #region Apoio
        private static string CurrentAlias
        {
            get { return SOLRITRAContextManager.GetContextData()?.ConnectionId; }
        }

        private static SOLRITRAJobExecutor GetExecutor(string aliasName)
        {
            SOLRITRAJobExecutor executor;
            return aliasName != null && _executors.TryGetValue(aliasName, out executor) ? executor : null;
        }

        /// <summary>
        /// Contexto autenticado da thread, como o do login: usuário, alias e conexão, com a carteirinha (CRC) que o servidor confere.
        /// </summary>
        internal static CorporePrincipal SetJobPrincipal(string userName, string aliasName, string connectionString, string driverType)
        {
            CorporePrincipal principal = SOLRITRAContextManager.CreateContextData(userName, aliasName, connectionString, driverType, Environment.MachineName, false, true);
            principal.Crc = new SOLRITRACalcCRCLogin().CalcCRC(userName + connectionString.ToLower(), 7973);
            return principal;
        }

        /// <summary>
        /// Grava em GJOBXLOG o log da tarefa ("DEFAULT") e os logs do processo.
        /// </summary>
        private static void SaveLogs(IDbServices dbs, JobTask task, int jobId, int execId, string user)
        {
            Hashtable logs = new Hashtable(task.Logs, StringComparer.OrdinalIgnoreCase);
            if (!string.IsNullOrEmpty(task.DefaultLog))
                logs["DEFAULT"] = task.DefaultLog;

            dbs.QueryExec("DELETE FROM GJOBXLOG WHERE IDJOB = :IDJOB AND IDEXECUCAO = :IDEXECUCAO", jobId, execId);
            foreach (DictionaryEntry log in logs)
                dbs.QueryExec("INSERT INTO GJOBXLOG (IDJOB, IDEXECUCAO, LOGNAME, LOGDATE, LOGTEXT, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                              "VALUES (:IDJOB, :IDEXECUCAO, :LOGNAME, $DATE, :LOGTEXT, :RECCREATEDBY, $DATE, :RECMODIFIEDBY, $DATE)",
                    jobId, execId, Convert.ToString(log.Key), Encoding.UTF8.GetBytes(Convert.ToString(log.Value)), user, user);
        }
        #endregion

        #region Executor
        /// <summary>
        /// Executor de um alias: a cada intervalo reserva as execuções vencidas (até JobServerMaxThreads ao mesmo tempo)
        /// e roda cada uma numa thread com o contexto do servidor de jobs.
        /// </summary>
        internal class SOLRITRAJobExecutor
        {
            private const string ServiceUser = "$JOBSERVER";
            private readonly DbAlias _alias;
            private readonly string _connectionString;
            private readonly string _driverType;
            private readonly SemaphoreSlim _threads;
            private Timer _timer;
            private int _polling;

            public SOLRITRAJobExecutor(DbAlias alias)
            {
                _alias = alias;
                string connectionString = null;
                using (alias.GetConnection(ref connectionString))
                    _connectionString = connectionString;
                _driverType = GetDriverType(alias.DbProvider);
                _threads = new SemaphoreSlim(Math.Max(1, alias.JobServerMaxThreads));
            }

            public bool IsRunning
            {
                get { return _timer != null; }
            }

            public bool IsFinalizing { get; private set; }

            public void Start()
            {
                if (_timer != null)
                    return;
                IsFinalizing = false;
                // As execuções que ficaram rodando neste servidor antes de ele parar terminam como falhas
                using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices(_driverType, _connectionString))
                    SOLRITRAJobData.MarkFailed(dbs, Environment.MachineName, ServiceUser);
                _timer = new Timer(state => Poll(), null, 0, Math.Max(1, _alias.JobServerPollingInterval) * 1000);
            }

            public void FinalizeExecutor()
            {
                IsFinalizing = true;
                Stop(false);
            }

            /// <summary>
            /// Para o executor; com <paramref name="waitRunning"/>, espera as execuções em andamento terminarem.
            /// </summary>
            public void Stop(bool waitRunning)
            {
                Timer timer = Interlocked.Exchange(ref _timer, null);
                if (timer != null)
                    timer.Dispose();
                int max = Math.Max(1, _alias.JobServerMaxThreads);
                while (waitRunning && _threads.CurrentCount < max)
                    Thread.Sleep(100);
            }

            public void Poll()
            {
                if (Interlocked.Exchange(ref _polling, 1) == 1)
                    return;
                try
                {
                    DataTable due;
                    using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices(_driverType, _connectionString))
                        due = dbs.QuerySelect("GJOBXEXECUCAO", "SELECT E.IDJOB, E.IDEXECUCAO FROM GJOBXEXECUCAO E JOIN GJOBX J ON J.IDJOB = E.IDJOB " +
                                              "WHERE E.STATUS = 0 AND J.ATIVO = 1 AND E.EMCANCELAMENTO IS NULL AND (E.DATAPROGRAMADA IS NULL OR E.DATAPROGRAMADA <= :DATAPROGRAMADA) " +
                                              "ORDER BY E.PRIORIDADE DESC, E.DATAPROGRAMADA", DateTime.Now);
                    foreach (DataRow row in due.Rows)
                    {
                        if (IsFinalizing || _timer == null || !TryRun(Convert.ToInt32(row["IDJOB"]), Convert.ToInt32(row["IDEXECUCAO"])))
                            break;
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine("Servidor de jobs (" + _alias.Alias + "): " + SOLRITRAException.GetExceptionText(e));
                }
                finally
                {
                    _polling = 0;
                }
            }

            /// <summary>
            /// Reserva a execução (STATUS 0 para 1, com este servidor) e a roda numa thread; falso se não há thread livre.
            /// </summary>
            public bool TryRun(int jobId, int execId)
            {
                if (!_threads.Wait(0))
                    return false;
                int reserved;
                try
                {
                    using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices(_driverType, _connectionString))
                        reserved = dbs.QueryExec("UPDATE GJOBXEXECUCAO SET STATUS = 1, SERVIDOR = :SERVIDOR, DATAINIEXEC = $DATE, RECMODIFIEDBY = :RECMODIFIEDBY, RECMODIFIEDON = $DATE " +
                                                 "WHERE IDJOB = :IDJOB AND IDEXECUCAO = :IDEXECUCAO AND STATUS = 0", Environment.MachineName, ServiceUser, jobId, execId);
                }
                catch
                {
                    _threads.Release();
                    throw;
                }
                if (reserved != 1)
                {
                    _threads.Release();
                    return true;
                }

                Task.Factory.StartNew(() => Run(jobId, execId), TaskCreationOptions.LongRunning);
                return true;
            }

            private void Run(int jobId, int execId)
            {
                try
                {
                    SetJobPrincipal(ServiceUser, _alias.Alias, _connectionString, _driverType);
                    using (SOLRITRAJobServer server = new SOLRITRAJobServer())
                        server.ProcessNewJob(_connectionString, jobId, execId);
                }
                catch (Exception e)
                {
                    Trace.WriteLine(string.Format("Servidor de jobs ({0}): job {1}/{2}: {3}", _alias.Alias, jobId, execId, SOLRITRAException.GetExceptionText(e)));
                }
                finally
                {
                    SOLRITRAContextManager.SetContextData(null);
                    _threads.Release();
                }
            }

            /// <summary>
            /// Driver do DbServices (o que o principal leva) para o provider do alias.
            /// </summary>
            private static string GetDriverType(ProviderType provider)
            {
                switch (provider)
                {
                    case ProviderType.MysqlClient: return "MySql.Data.MySqlClient";
                    case ProviderType.OracleClient: return "GARMEREL.Lib.Data.OracleDriver";
                    case ProviderType.OracleDataAccess: return "GARMEREL.Lib.Data.OracleDataAccessDriver";
                    case ProviderType.DB2: return "GARMEREL.Lib.Data.DB2Driver";
                    default: return "GARMEREL.Lib.Data.SqlDriver";
                }
            }
        }
        #endregion
    }
}
