/*
 * Stores and queries background jobs in two tables: GJOBX keeps one row per job (process class,
 * serialized parameters, owner, type, active flag and recurrence columns), and GJOBXEXECUCAO keeps
 * its numbered executions. SubmitJob takes a new job number, writes the job row and then schedules
 * the first execution through InsertExecution. RestartJob, KillJob and the progress queries work
 * on one execution, which LastExecution picks when the identifier carries a negative execution
 * number. The job-server helpers start the server for the current alias and mark as failed the
 * executions left running on this machine. Finished executions older than a day are copied to
 * GJOBXEXECUCAOHIST and deleted in a single transaction.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using GARMEREL.Lib.ConfigOptions;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Jobs;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Dados dos jobs ("SOLRITRAJobData"): grava os jobs submetidos em GJOBX (processo, parâmetros e periodicidade) e as
    /// execuções em GJOBXEXECUCAO, que o servidor de jobs (SOLRITRAJobServer) apanha e executa; consulta a situação,
    /// o progresso e move as execuções finalizadas para o histórico.
    /// </summary>
    [SOLRITRAServerInfo("", "")]
    public class SOLRITRAJobData : SOLRITRADataServer, IRMSJobData
    {
        #region Constantes
        /// <summary>Situações de uma execução terminada (SOLRITRAJobStatus Finished a Failed).</summary>
        private const string FinishedStatus = "2, 3, 4, 5, 6, 7";
        #endregion

        #region Submissão e alteração
        public SOLRITRAJobID SubmitJob(SOLRITRAContext context, string jobName, string processName, SOLRITRAParamsProc jobParams, DateTime? scheduleTo, RecurrencePattern rp, SOLRITRAProcessType jobType)
        {
            // InitServer binds the server to the caller's context, so it must run before DBS is
            // used for the job number and the inserts below.
            InitServer(context);
            // Número pelo autoincremento (GAUTOINC), dado a um pedido de cada vez; o primeiro segue o maior IDJOB já gravado
            int idJob = AutoInc.GetNewValue("G", 0, "IDJOB", Convert.ToInt32(DBS.QueryValue(0, "SELECT MAX(IDJOB) FROM GJOBX")) + 1, "GJOBX", "IDJOB");
            // Priority and Isolated types become flags on the identifier; any other type sets
            // neither. The identifier starts with execution number 1.
            SOLRITRAJobID jobID = new SOLRITRAJobID(idJob, 1, jobType == SOLRITRAProcessType.Priority) { IsolateJob = jobType == SOLRITRAProcessType.Isolated };
            // The identifier is stored in the parameters before they are serialized, so the saved
            // PARAMS carry the job's own number. A blank ServerName falls back to the process
            // class name.
            jobParams.JobID = jobID;
            if (string.IsNullOrEmpty(jobParams.ServerName))
                jobParams.ServerName = processName;

            // Read once, so that CODUSUARIO, RECCREATEDBY and RECMODIFIEDBY all get the same name.
            string user = UserName;
            // Values follow the placeholders in the order they appear. The assembly-qualified
            // class name goes to CLASSEPARAMETROS so that DeserializeParams can rebuild the type.
            // A null context writes company 0 and a null system. Without a recurrence pattern
            // every recurrence column is null, which ReadRecurrence reads as a one-time job. ATIVO
            // is always written as 1.
            DBS.QueryExec("INSERT INTO GJOBX (IDJOB, NOME, CLASSEPROCESSO, CLASSEPARAMETROS, PARAMS, CODCOLIGADA, CODSISTEMA, CODUSUARIO, DATACRIACAO, TIPOJOB, ATIVO, " +
                          "TIPORECORRENCIA, HORARECORRENCIA, MINUTORECORRENCIA, INTERVALOHORAS, INTERVALOMINUTOS, DIASSEMANA, DIAMES, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                          "VALUES (:IDJOB, :NOME, :CLASSEPROCESSO, :CLASSEPARAMETROS, :PARAMS, :CODCOLIGADA, :CODSISTEMA, :CODUSUARIO, $DATE, :TIPOJOB, 1, " +
                          ":TIPORECORRENCIA, :HORARECORRENCIA, :MINUTORECORRENCIA, :INTERVALOHORAS, :INTERVALOMINUTOS, :DIASSEMANA, :DIAMES, :RECCREATEDBY, $DATE, :RECMODIFIEDBY, $DATE)",
                idJob, (object)jobName ?? DBNull.Value, processName, jobParams.GetType().AssemblyQualifiedName, SerializeParams(jobParams),
                context != null ? context.CodColigada : 0, (object)context?.CodSistema ?? DBNull.Value, user, (int)jobType,
                rp != null ? (object)(int)rp.Type : DBNull.Value, rp != null ? (object)rp.Hour : DBNull.Value, rp != null ? (object)rp.Minute : DBNull.Value,
                rp != null ? (object)rp.IntervalHours : DBNull.Value, rp != null ? (object)rp.IntervalMinutes : DBNull.Value,
                rp != null ? (object)(int)rp.Weekdays : DBNull.Value, rp != null ? (object)rp.Day : DBNull.Value, user, user);

            // A missing or MinValue schedule means now. A UTC value is moved to local time, and
            // Local or Unspecified values are kept. Example: 12:00 UTC on a UTC-3 server is stored
            // as 09:00.
            DateTime when = scheduleTo.HasValue && scheduleTo.Value != DateTime.MinValue
                ? (scheduleTo.Value.Kind == DateTimeKind.Utc ? scheduleTo.Value.ToLocalTime() : scheduleTo.Value)
                : DateTime.Now;
            // PRIORIDADE is 1 for priority jobs and 0 otherwise.
            InsertExecution(DBS, idJob, when, jobID.IsPriorityJob ? 1 : 0, user);
            return jobID;
        }

        /// <summary>
        /// The job is replaced rather than edited: the old job is switched off and a new one is
        /// submitted with a new IDJOB, keeping only the name. The executions of the old job stay
        /// where they are.
        /// </summary>
        public SOLRITRAJobID ChangeJob(SOLRITRAJobID jobID, string processId, SOLRITRAParamsProc jobParams, DateTime? firstExecution, RecurrencePattern rp, SOLRITRAProcessType jobType)
        {
            // Disabling changes only ATIVO, so the name read on the next line is still there. The
            // Context property is used here because this method takes no context.
            DisableJob(Context, jobID);
            string name = GetJobCaption(jobID);
            // The identifier returned belongs to the new job, not the one passed in.
            return SubmitJob(Context, name, processId, jobParams, firstExecution, rp, jobType);
        }

        public void EnableJob(SOLRITRAContext context, SOLRITRAJobID jobID)
        {
            // Only the ATIVO flag changes; executions already scheduled are left untouched.
            SetActive(context, jobID, 1);
        }

        public void DisableJob(SOLRITRAContext context, SOLRITRAJobID jobID)
        {
            SetActive(context, jobID, 0);
        }

        public void DisableJobs(SOLRITRAContext context, DataTable dtJobs, bool forceDisable)
        {
            // An empty table does nothing.
            foreach (DataRow row in dtJobs.Rows)
            {
                // Each row needs IDJOB. When the table has no IDEXECUCAO column, -1 makes KillJob
                // act on the job's latest execution.
                SOLRITRAJobID jobID = new SOLRITRAJobID(Convert.ToInt32(row["IDJOB"]), dtJobs.Columns.Contains("IDEXECUCAO") ? Convert.ToInt32(row["IDEXECUCAO"]) : -1);
                // With forceDisable the execution is cancelled first and the job is disabled
                // afterwards.
                if (forceDisable)
                    KillJob(context, jobID);
                DisableJob(context, jobID);
            }
        }

        /// <summary>
        /// Cancela a execução: a que ainda não rodou fica cancelada; a que está rodando fica em cancelamento
        /// e o servidor de jobs a encerra como cancelada.
        /// </summary>
        public void KillJob(SOLRITRAContext context, SOLRITRAJobID jobID)
        {
            InitServer(context);
            // A running execution (1) keeps status 1 and gets the cancellation flag. Statuses -1
            // and 0 become 3. Finished statuses 2 to 7 do not match the filter, so they stay as
            // they are.
            DBS.QueryExec("UPDATE GJOBXEXECUCAO SET STATUS = CASE WHEN STATUS = 1 THEN 1 ELSE 3 END, EMCANCELAMENTO = 1, RECMODIFIEDBY = :RECMODIFIEDBY, RECMODIFIEDON = $DATE " +
                          "WHERE IDJOB = :IDJOB AND IDEXECUCAO = :IDEXECUCAO AND STATUS IN (-1, 0, 1)", UserName, jobID.ID, LastExecution(jobID));
        }

        public SOLRITRAJobID RestartJob(SOLRITRAJobID jobID)
        {
            // By default a restart creates a new execution.
            return RestartJob(jobID, true);
        }

        /// <summary>
        /// Executa o job de novo: numa nova execução ou, sem <paramref name="canNewExec"/>, na mesma execução.
        /// </summary>
        public SOLRITRAJobID RestartJob(SOLRITRAJobID jobID, bool canNewExec)
        {
            InitServer();
            // A new execution is scheduled for now with the same priority. The identifier returned
            // carries the new execution number.
            if (canNewExec)
                return new SOLRITRAJobID(jobID.ID, InsertExecution(DBS, jobID.ID, DateTime.Now, jobID.IsPriorityJob ? 1 : 0, UserName), jobID.IsPriorityJob);

            // The same execution is reused: a negative ExecID resolves to the latest one.
            int exec = LastExecution(jobID);
            // Resets the row to waiting (0) and clears the server, times, message, progress and
            // cancellation flag. There is no STATUS condition, so this applies whatever the
            // current status is.
            DBS.QueryExec("UPDATE GJOBXEXECUCAO SET STATUS = 0, SERVIDOR = NULL, DATAPROGRAMADA = :DATAPROGRAMADA, DATAINIEXEC = NULL, DATAFIMEXEC = NULL, MENSAGEMSTATUS = NULL, " +
                          "PERCPROGRESSO = 0, EMCANCELAMENTO = NULL, RECMODIFIEDBY = :RECMODIFIEDBY, RECMODIFIEDON = $DATE WHERE IDJOB = :IDJOB AND IDEXECUCAO = :IDEXECUCAO",
                DateTime.Now, UserName, jobID.ID, exec);
            return new SOLRITRAJobID(jobID.ID, exec, jobID.IsPriorityJob);
        }
        #endregion

        #region Consultas
        public DataTable GetJobInfo(SOLRITRAJobID jobID)
        {
            InitServer();
            // A negative ExecID returns every execution of the job in order; otherwise only the
            // one requested.
            if (jobID.ExecID < 0)
                return DBS.QuerySelect("GJOBXEXECUCAOVIEW", "SELECT * FROM GJOBXEXECUCAOVIEW WHERE IDJOB = :IDJOB ORDER BY IDEXECUCAO", jobID.ID);
            return DBS.QuerySelect("GJOBXEXECUCAOVIEW", "SELECT * FROM GJOBXEXECUCAOVIEW WHERE IDJOB = :IDJOB AND IDEXECUCAO = :IDEXECUCAO", jobID.ID, jobID.ExecID);
        }

        public DataTable GetJobInfoResumed(SOLRITRAJobID jobID)
        {
            InitServer();
            // PERCPROGRESSO is renamed PROGRESSO for SOLRITRAJobInfo.FromTable. Only one execution
            // is read, chosen by LastExecution.
            return DBS.QuerySelect("GJOBXEXECUCAO", "SELECT STATUS, MENSAGEMSTATUS, PERCPROGRESSO AS PROGRESSO, MENSAGEMPROGRESSO, EMCANCELAMENTO, DATAINIEXEC, DATAFIMEXEC " +
                                   "FROM GJOBXEXECUCAO WHERE IDJOB = :IDJOB AND IDEXECUCAO = :IDEXECUCAO", jobID.ID, LastExecution(jobID));
        }

        public bool GetJobProgress(SOLRITRAJobID jobID, out int progress, out int status, out string textoStatus, out string mensagemStatus, out bool canceling)
        {
            string progressMessage;
            // This overload throws away the progress message.
            return GetJobProgress(jobID, out progress, out status, out textoStatus, out mensagemStatus, out canceling, out progressMessage);
        }

        public bool GetJobProgress(SOLRITRAJobID jobID, out int progress, out int status, out string textoStatus, out string mensagemStatus, out bool canceling, out string progressMessage)
        {
            DataTable table = GetJobInfoResumed(jobID);
            // With no execution row the method returns false, but the out values are still filled
            // from FromTable.
            DataRow row = table.Rows.Count > 0 ? table.Rows[0] : null;
            SOLRITRAJobInfo info = SOLRITRAJobInfo.FromTable(jobID, table);
            progress = info.Progress;
            status = (int)info.Status;
            textoStatus = info.Status.ToString();
            mensagemStatus = info.StatusMessage;
            // Any non-null value in EMCANCELAMENTO counts as a cancellation in progress.
            canceling = row != null && row["EMCANCELAMENTO"] != DBNull.Value;
            progressMessage = row != null && row["MENSAGEMPROGRESSO"] != DBNull.Value ? Convert.ToString(row["MENSAGEMPROGRESSO"]) : null;
            return row != null;
        }

        public SOLRITRAProcessSupport GetJobSupport(SOLRITRAJobID jobID)
        {
            InitServer();
            // The process class comes from the job row. The process object is disposed once its
            // support has been read.
            string processName = Convert.ToString(DBS.QueryValue(null, "SELECT CLASSEPROCESSO FROM GJOBX WHERE IDJOB = :IDJOB", jobID.ID));
            using (IRMSProcess process = (IRMSProcess)SOLRITRABroker.CreateLocalObject(processName))
                return process.GetProcessSupport();
        }

        public string GetJobCaption(SOLRITRAJobID jobID)
        {
            InitServer();
            return Convert.ToString(DBS.QueryValue(null, "SELECT NOME FROM GJOBX WHERE IDJOB = :IDJOB", jobID.ID));
        }

        public string GetUserFromJobId(int jobId)
        {
            InitServer();
            return Convert.ToString(DBS.QueryValue(null, "SELECT CODUSUARIO FROM GJOBX WHERE IDJOB = :IDJOB", jobId));
        }

        public SOLRITRAJobID GetJob(SOLRITRAJobID jobId)
        {
            InitServer();
            DataTable table = DBS.QuerySelect("GJOBX", "SELECT TIPOJOB FROM GJOBX WHERE IDJOB = :IDJOB", jobId.ID);
            // A missing job gives null instead of an identifier.
            if (table.Rows.Count == 0)
                return null;
            int jobType = Convert.ToInt32(table.Rows[0]["TIPOJOB"]);
            // The flags are rebuilt from TIPOJOB in the same way SubmitJob sets them. The
            // execution number comes from LastExecution.
            return new SOLRITRAJobID(jobId.ID, LastExecution(jobId), jobType == (int)SOLRITRAProcessType.Priority) { IsolateJob = jobType == (int)SOLRITRAProcessType.Isolated };
        }

        public Tuple<bool, bool> IsExistsAndIsActiveJob(SOLRITRAJobID jobId)
        {
            InitServer();
            object active = DBS.QueryValue(null, "SELECT ATIVO FROM GJOBX WHERE IDJOB = :IDJOB", jobId.ID);
            // Item1 is true when the job row exists with a non-null ATIVO. Item2 is true only when
            // ATIVO equals 1.
            return Tuple.Create(active != null && active != DBNull.Value, active != null && active != DBNull.Value && Convert.ToInt32(active) == 1);
        }

        public bool IsExistsAndIsActiveAndIsFinishedJob(SOLRITRAJobID jobId)
        {
            if (!IsExistsAndIsActiveJob(jobId).Item2)
                return false;
            // Relies on every finished status being ordered at or after Finished in the enum.
            return SOLRITRAJobInfo.FromTable(jobId, GetJobInfoResumed(jobId)).Status >= SOLRITRAJobStatus.Finished;
        }

        /// <summary>
        /// Execuções (GJOBXEXECUCAOVIEW) que atendem ao filtro: o primeiro item é a condição, os demais os valores dos parâmetros.
        /// </summary>
        public DataTable FindJobs(SOLRITRAContext context, object[] filter, int start = 0, int limit = 0)
        {
            InitServer(context);
            // The first item is inserted as raw SQL after WHERE. A null or empty filter, or a null
            // first item, returns every execution.
            string where = filter != null && filter.Length > 0 && filter[0] != null ? " WHERE " + filter[0] : string.Empty;
            // Items after the first are bound in order to the placeholders in the condition.
            DataTable table = DBS.QuerySelect("GJOBXEXECUCAOVIEW", "SELECT * FROM GJOBXEXECUCAOVIEW" + where + " ORDER BY IDJOB, IDEXECUCAO",
                filter != null ? filter.Skip(1).ToArray() : new object[0]);
            // Paging is done in memory after the full result has been loaded.
            if (start <= 0 && limit <= 0)
                return table;

            DataTable page = table.Clone();
            // Example: start 20 with limit 10 keeps rows 20 to 29 (counting from zero). A limit of
            // 0 with a start above 0 keeps every row from start onward.
            foreach (DataRow row in table.Rows.Cast<DataRow>().Skip(Math.Max(0, start)).Take(limit > 0 ? limit : int.MaxValue))
                page.ImportRow(row);
            return page;
        }

        public DataTable FindActiveJobsByProcessClass(string classeProcesso)
        {
            // Active here means status -1, 0 or 1 with no cancellation requested.
            return FindJobs(Context, new object[] { "CLASSEPROCESSO = :CLASSEPROCESSO AND STATUS IN (-1, 0, 1) AND EMCANCELAMENTO IS NULL", classeProcesso });
        }
        #endregion

        #region Servidores de jobs
        public void EnsureJobServerIsRunning()
        {
            using (IRMSJobServer server = SOLRITRABroker.CreateServer<IRMSJobServer>("SOLRITRAJobServer"))
            {
                // The server is started only when it is not already running for the current alias.
                if (!server.IsRunningForTheCurrentAlias)
                    server.StartServerForTheCurrentAlias();
            }
        }

        /// <summary>
        /// Os dados dos jobs rodam no Host, separado do cliente (três camadas).
        /// </summary>
        public bool IsThreeTier()
        {
            return SOLRITRABroker.InServerSide();
        }

        public bool HasAtLeastOneActiveJobServer()
        {
            using (IRMSJobServer server = SOLRITRABroker.CreateServer<IRMSJobServer>("SOLRITRAJobServer"))
            {
                // The local server is checked first. If it is not running, the database is checked
                // for executions running on other machines.
                if (server.IsRunningForTheCurrentAlias)
                    return true;
            }
            return HasAtLeastOneExternalActiveJobServer();
        }

        /// <summary>
        /// Há execução rodando num servidor de jobs de outra máquina.
        /// </summary>
        public bool HasAtLeastOneExternalActiveJobServer()
        {
            InitServer();
            // Counts running executions whose SERVIDOR is not this machine's name. Rows with a
            // null SERVIDOR never match the comparison.
            return Convert.ToInt32(DBS.QueryValue(0, "SELECT COUNT(*) FROM GJOBXEXECUCAO WHERE STATUS = 1 AND SERVIDOR <> :SERVIDOR", Environment.MachineName)) > 0;
        }

        /// <summary>
        /// As execuções que ficaram rodando neste servidor (que caiu) terminam como falhas.
        /// </summary>
        public int CleanJobServers()
        {
            InitServer();
            // Returns how many executions were marked as failed. This machine's name is used as
            // the server name.
            return MarkFailed(DBS, Environment.MachineName, UserName);
        }
        #endregion

        #region Histórico
        public NeedsCleanResult NeedsClean()
        {
            InitServer();
            int finished = Convert.ToInt32(DBS.QueryValue(0, "SELECT COUNT(*) FROM GJOBXEXECUCAO WHERE STATUS IN (" + FinishedStatus + ")"));
            // A limit of zero or less turns the check off. Example: with a limit of 1000 and 1500
            // finished executions, NeedsClean is true.
            int max = Settings.Default.GetValue<int>(RMSCONFIGOPTIONSENUM.MAXGJOBXEXECUCAORECORDS, true);
            return new NeedsCleanResult { FinishedExecutions = finished, NeedsClean = max > 0 && finished > max };
        }

        /// <summary>
        /// Move para GJOBXEXECUCAOHIST as execuções finalizadas há mais de um dia (as do último dia ficam para o monitor).
        /// </summary>
        public int MoveJobExecutionsToHistoricTable()
        {
            InitServer();
            // The same condition and the same cutoff serve both statements, so the rows deleted
            // are exactly the rows just copied.
            const string Where = " FROM GJOBXEXECUCAO WHERE STATUS IN (" + FinishedStatus + ") AND DATAFIMEXEC < :DATAFIMEXEC";
            DateTime limit = DateTime.Now.AddDays(-1);
            DBS.BeginTransaction();
            try
            {
                // Values follow the placeholder order: RECCREATEDBY, RECMODIFIEDBY, then the
                // cutoff. EMCANCELAMENTO, PRIORIDADE and MENSAGEMPROGRESSO are not copied to the
                // history.
                DBS.QueryExec("INSERT INTO GJOBXEXECUCAOHIST (IDJOB, IDEXECUCAO, SERVIDOR, STATUS, DATAPROGRAMADA, DATAINIEXEC, DATAFIMEXEC, MENSAGEMSTATUS, PERCPROGRESSO, " +
                              "RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) SELECT IDJOB, IDEXECUCAO, SERVIDOR, STATUS, DATAPROGRAMADA, DATAINIEXEC, DATAFIMEXEC, " +
                              "MENSAGEMSTATUS, PERCPROGRESSO, :RECCREATEDBY, $DATE, :RECMODIFIEDBY, $DATE" + Where, UserName, UserName, limit);
                // Returns the number of rows deleted from GJOBXEXECUCAO.
                int moved = DBS.QueryExec("DELETE" + Where, limit);
                DBS.Commit();
                return moved;
            }
            catch
            {
                // On any failure the copy is undone too, so the executions stay only in
                // GJOBXEXECUCAO.
                DBS.Rollback();
                throw;
            }
        }
        #endregion

        #region Apoio
        private string UserName
        {
            // Uses the principal's name first, then the context's user, then "$SYSTEM".
            get { return SOLRITRAContextManager.Principal?.Identity.Name ?? Context?.CodUsuario ?? "$SYSTEM"; }
        }

        private void SetActive(SOLRITRAContext context, SOLRITRAJobID jobID, int active)
        {
            InitServer(context);
            DBS.QueryExec("UPDATE GJOBX SET ATIVO = :ATIVO, RECMODIFIEDBY = :RECMODIFIEDBY, RECMODIFIEDON = $DATE WHERE IDJOB = :IDJOB", active, UserName, jobID.ID);
        }

        /// <summary>
        /// A execução do identificador; sem ela (ExecID negativo), a última execução do job.
        /// </summary>
        private int LastExecution(SOLRITRAJobID jobID)
        {
            // An explicit execution number is used as given; no query checks that it exists.
            if (jobID.ExecID >= 0)
                return jobID.ExecID;
            // -1 is the fallback value given to the query when the job has no executions. Callers
            // then match no execution row.
            return Convert.ToInt32(DBS.QueryValue(-1, "SELECT MAX(IDEXECUCAO) FROM GJOBXEXECUCAO WHERE IDJOB = :IDJOB", jobID.ID));
        }

        /// <summary>
        /// Inclui uma execução aguardando (STATUS 0) programada para <paramref name="when"/>; devolve o número dela.
        /// </summary>
        internal static int InsertExecution(IDbServices dbs, int idJob, DateTime when, int priority, string user)
        {
            // Execution numbers count up separately for each job. Example: a job with executions 1
            // to 3 gets 4.
            int idExec = Convert.ToInt32(dbs.QueryValue(0, "SELECT MAX(IDEXECUCAO) FROM GJOBXEXECUCAO WHERE IDJOB = :IDJOB", idJob)) + 1;
            dbs.QueryExec("INSERT INTO GJOBXEXECUCAO (IDJOB, IDEXECUCAO, STATUS, DATAPROGRAMADA, PERCPROGRESSO, PRIORIDADE, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                          "VALUES (:IDJOB, :IDEXECUCAO, 0, :DATAPROGRAMADA, 0, :PRIORIDADE, :RECCREATEDBY, $DATE, :RECMODIFIEDBY, $DATE)", idJob, idExec, when, priority, user, user);
            return idExec;
        }

        internal static int MarkFailed(IDbServices dbs, string serverName, string user)
        {
            // Only rows of that server that are still running (1) become failed (7), with the end
            // time set to now.
            return dbs.QueryExec("UPDATE GJOBXEXECUCAO SET STATUS = 7, DATAFIMEXEC = $DATE, RECMODIFIEDBY = :RECMODIFIEDBY, RECMODIFIEDON = $DATE WHERE SERVIDOR = :SERVIDOR AND STATUS = 1",
                user, serverName);
        }

        /// <summary>
        /// Periodicidade gravada no job (colunas de recorrência de GJOBX), ou null se o job roda uma vez.
        /// </summary>
        internal static RecurrencePattern ReadRecurrence(DataRow job)
        {
            // Only TIPORECORRENCIA is checked for null. The other columns are converted directly,
            // because SubmitJob always writes them together with it.
            if (job["TIPORECORRENCIA"] == DBNull.Value)
                return null;
            return new RecurrencePattern
            {
                Type = (RecurrencePattern.RecurrenceType)Convert.ToInt32(job["TIPORECORRENCIA"]),
                Hour = Convert.ToInt32(job["HORARECORRENCIA"]),
                Minute = Convert.ToInt32(job["MINUTORECORRENCIA"]),
                IntervalHours = Convert.ToInt32(job["INTERVALOHORAS"]),
                IntervalMinutes = Convert.ToInt32(job["INTERVALOMINUTOS"]),
                Weekdays = (Weekdays)Convert.ToInt32(job["DIASSEMANA"]),
                Day = Convert.ToInt32(job["DIAMES"])
            };
        }

        /// <summary>
        /// Os parâmetros viajam pelo DataContractSerializer, como nas chamadas WCF, e ficam em PARAMS com a classe em CLASSEPARAMETROS.
        /// </summary>
        internal static string SerializeParams(SOLRITRAParamsProc jobParams)
        {
            using (StringWriter text = new StringWriter())
            {
                // The writer must be disposed, which flushes it, before the text is read. That is
                // why its using block closes before ToString.
                using (XmlWriter writer = XmlWriter.Create(text))
                    new DataContractSerializer(jobParams.GetType()).WriteObject(writer, jobParams);
                return text.ToString();
            }
        }

        internal static SOLRITRAParamsProc DeserializeParams(string className, string text)
        {
            using (XmlReader reader = XmlReader.Create(new StringReader(text)))
                return (SOLRITRAParamsProc)new DataContractSerializer(Type.GetType(className, true)).ReadObject(reader);
        }
        #endregion
    }
}
