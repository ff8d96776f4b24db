/*
 * Runs one process request synchronously and records its lifecycle. The constructor marks the job
 * Pending or Scheduled from the request's schedule time, and Start stamps the start time and moves
 * it to Executing. ExecuteJob then creates the process object by server name, runs it, and sets Ok
 * or Error along with ErrorInfo. A server log opened under the DEFAULT name collects error text;
 * in the finally block that text and every log the process lists are copied into DefaultLog and
 * Logs. Status reads and writes through the JobStatus property share one lock, while the other
 * fields are read and written without it.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Threading;
using System.Diagnostics;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Server
{
    [Serializable, DataContract(Namespace = "http://www.vendor.example/", IsReference = true)]
    public class JobTask
    {
        [DataMember]
        public Thread exec;
        [DataMember]
        private object syncRoot = new object();
        [DataMember]
        private IRMSProcess _procServer = null;
        [DataMember]
        private IRMSServerLog _serverLog;
        private SOLRITRAParamsProc _paramsProc;
        [DataMember]
        private Hashtable _logs;
        [DataMember]
        private Dictionary<string, ParameterInfo> _parameters = new Dictionary<string, ParameterInfo>();
        private DateTime _requestedAt = DateTime.Now;
        /// <summary>
        /// The 1900-01-01 value marks a time not yet set; StartedAt, FinishedAt and ScheduledTo
        /// keep it until the step that sets each one runs.
        /// </summary>
        private DateTime _startedAt = new DateTime(1900, 1, 1);
        private DateTime _finishedAt = new DateTime(1900, 1, 1);
        private DateTime _scheduledTo = new DateTime(1900, 1, 1);
        private JobStatus _jobStatus = JobStatus.None;
        private string _errorInfo = "";
        [DataMember]
        private const string _DEFAULT = "DEFAULT";
        private string _defaultLog = "";
        private int _progress = 0;

        public JobTask(SOLRITRAParamsProc paramsProc)
        {
            _jobStatus = JobStatus.Pending;
            _paramsProc = paramsProc;
            // Log names are case-insensitive keys, so two process logs whose names differ only in
            // case make Logs.Add in ExecuteJob throw on the second one.
            _logs = CollectionsUtil.CreateCaseInsensitiveHashtable();

            _requestedAt = DateTime.Now;

            // Example: a schedule one hour ahead gives Scheduled, with ScheduledTo set to that
            // time; a past or equal time leaves Pending, and ScheduledTo stays 1900-01-01.
            if (_paramsProc.ScheduleDateTime > DateTime.Now)
            {
                this.JobStatus = JobStatus.Scheduled;
                _scheduledTo = _paramsProc.ScheduleDateTime;
            }
        }

        private void InitLog(SOLRITRAParamsProc paramsProc)
        {
            // Must run before any log write, because LogError and the finally block of ExecuteJob
            // use _serverLog, which stays null until this call.
            _serverLog = SOLRITRAFluentFactory.Current.SOLRITRAServerLog(paramsProc.ActionName, paramsProc.ExecutionId);
        }

        public void Prepare()
        {
            StartedAt = DateTime.Now;
            this.JobStatus = JobStatus.Executing;
        }

        [DataMember]
        public SOLRITRAParamsProc ParamsProc
        {
            get
            {
                return _paramsProc;
            }

            set
            {
                this._paramsProc = value;
            }
        }

        public Dictionary<string, ParameterInfo> Parameters
        {
            get
            {
                return _parameters;
            }
        }

        /// <summary>
        /// Data da solicitação
        /// </summary>
        [DataMember]
        public DateTime RequestedAt
        {
            get
            {
                return _requestedAt;
            }
            set
            {
                _requestedAt = value;
            }
        }

        /// <summary>
        /// Ultima vez que foi disparado
        /// </summary>
        [DataMember]
        public DateTime StartedAt
        {
            get
            {
                return _startedAt;
            }
            set
            {
                _startedAt = value;
            }
        }

        [DataMember]
        public DateTime FinishedAt
        {
            get
            {
                return _finishedAt;
            }
            set
            {
                _finishedAt = value;
            }
        }

        [DataMember]
        public DateTime ScheduledTo
        {
            get
            {
                return _scheduledTo;
            }
            set
            {
                _scheduledTo = value;
            }
        }

        [DataMember]
        public JobStatus JobStatus
        {
            get
            {
                // Reads and writes through this property are serialized on syncRoot, so a status
                // change from the running job and a read from another thread do not overlap.
                lock (this.syncRoot)
                {
                    return _jobStatus;
                }
            }

            set
            {
                lock (this.syncRoot)
                {
                    this._jobStatus = value;
                }
            }
        }

        /// <summary>
        /// Obtém ou define as informações de erro.
        /// </summary>
        [DataMember]
        public string ErrorInfo
        {
            get
            {
                return _errorInfo;
            }
            set
            {
                _errorInfo = value;
            }
        }

        [DataMember]
        public string DefaultLog
        {
            get
            {
                return _defaultLog;
            }
            set
            {
                _defaultLog = value;
            }
        }

        [DataMember]
        public int Progress
        {
            get
            {
                return _progress;
            }
            set
            {
                _progress = value;
            }
        }

        public Hashtable Logs
        {
            get
            {
                return _logs;
            }
        }


        /// <summary>
        /// Runs the whole job on the calling thread and returns only after the process has run and
        /// its logs are collected, or rethrows when UseJobMonitor is off.
        /// </summary>
        public void Start()
        {
            Prepare();
            _jobStatus = JobStatus.Executing;

            ExecuteJob();
        }

        private void ExecuteJob()
        {
            System.Diagnostics.Trace.WriteLine(DateTime.Now.ToShortTimeString() + " - Job iniciado: " + ParamsProc.ProcessName);

            InitLog(ParamsProc);

            // Clears every earlier log for this action name and execution id before the DEFAULT
            // log is opened, so the collected logs describe only this run.
            _serverLog.Delete("*");

            _serverLog.Open(_DEFAULT);

            bool executionFail = false;

            try
            {
                LogBeginProc();

                _procServer = (IRMSProcess)SOLRITRABroker.CreateLocalObject(ParamsProc.ServerName);
                // Execute takes the parameters by ref; copying them back lets the process return a
                // different object, for example with StatusMessage filled, and later readers of
                // ParamsProc see that version.
                SOLRITRAParamsProc parms = ParamsProc;
                _procServer.Execute(ref parms);
                ParamsProc = parms;

                this.JobStatus = JobStatus.Ok;
                Progress = 100;

                //Verifica se o serviço retorna a mensagem de status (mensagem de crítica) de forma obsoleta ou se a nova
                if (!string.IsNullOrEmpty(parms.StatusMessage))
                {
                    // A non-empty StatusMessage keeps the status Ok but is written to the DEFAULT
                    // log as an error and copied to ErrorInfo.
                    executionFail = false;
                    ErrorInfo = parms.StatusMessage;
                    LogError(ErrorInfo);
                }
                else
                {
                    // With no StatusMessage this flag is set, and the finally block then deletes
                    // the stored server logs when the process does not keep them.
                    executionFail = true;
                }
            }
            catch (Exception ex)
            {
                executionFail = false;
                LogError(ex);

                this.JobStatus = JobStatus.Error;
                ErrorInfo = SOLRITRAException.GetExceptionText(ex);

                // With the job monitor on, the error stays in JobStatus and ErrorInfo for later
                // queries; otherwise it is wrapped and rethrown once the finally block has run.
                if (!ParamsProc.UseJobMonitor)
                    throw new ApplicationException(Properties.Resources.SLibErrorDuranteExecProc, ex);

            }
            finally
            {
                LogEndProc();

                _serverLog.Close(_DEFAULT);
                FinishedAt = DateTime.Now;

                // Skipped when CreateLocalObject failed, so in that case DefaultLog stays empty
                // and Logs gets no entries.
                if (_procServer != null)
                {
                    DefaultLog = _serverLog.GetLog(_DEFAULT);

                    string[] logList = _procServer.GetLogList(ParamsProc);
                    for (int i = 0; i < logList.Length; i++)
                    {
                        string log = _procServer.GetLog(ParamsProc, logList[i]);
                        Logs.Add(logList[i], log);
                    }
                }

                // Runs after DefaultLog and Logs already hold their text as strings, so deleting
                // the stored logs here does not empty either of them.
                if (executionFail)
                    if (_procServer != null && !_procServer.KeepLog)
                        _serverLog.Delete("*");

                System.Diagnostics.Trace.WriteLine(String.Format(Properties.Resources.SLibValidJSJobEncerrado2, DateTime.Now.ToShortTimeString(), ParamsProc.ProcessName));
            }
        }

        private void LogBeginProc()
        {
        }

        private void LogEndProc()
        {
        }

        private void LogError(Exception ex)
        {
            string message = GetExceptionText(ex);

            LogError(message);
        }

        /// <summary>
        /// Writes a blank line, the error caption, another blank line, and then the
        /// interrupted-with-errors caption followed by msg, all to the DEFAULT log, which must
        /// already be open.
        /// </summary>
        private void LogError(string msg)
        {
            _serverLog.Write(_DEFAULT, " ");
            _serverLog.Write(_DEFAULT, Properties.Resources.SLibValidJSErro);
            _serverLog.Write(_DEFAULT, " ");
            _serverLog.Write(_DEFAULT, Properties.Resources.SLibValidJSProcessoInterrompidoComErros + msg);
        }

        /// <summary>
        /// Joins the message of the exception and of each inner exception, outermost first. For
        /// outer "A" wrapping "B" the result is the lines "A ", "B" and " ".
        /// </summary>
        private string GetExceptionText(Exception ex)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(ex.Message);
            sb.AppendLine(" ");

            Exception exc = ex.InnerException;
            while (exc != null)
            {
                sb.AppendLine(exc.Message);
                sb.AppendLine(" ");

                exc = exc.InnerException;
            }

            return sb.ToString();
        }
    }
}
