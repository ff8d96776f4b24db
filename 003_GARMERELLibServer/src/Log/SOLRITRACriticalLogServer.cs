/*
 * Purges critical-log rows older than 15 days, then schedules a job running
 * SOLRITRASendCriticalLogProc. SendAndClear is the entry point. CheckAndClear must return true
 * before CreateSendLogProcess runs. If the database version check throws, it returns false, and
 * both the purge and the scheduling are skipped. Job creation uses the base class helpers to
 * retire stale or recurring jobs of the same process and to avoid submitting a duplicate. Errors
 * during job creation are only traced.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Jobs;
using GARMEREL.Lib.Server.ColetaDadosRM;
using GARMEREL.Lib.Server.Properties;
using GARMEREL.Lib.Log;

namespace GARMEREL.Lib.Server.Log
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DataContract(Namespace = SOLRITRAConstants.SOLRITRANamespace)]
    [SOLRITRAServerInfo("")]
    public class SOLRITRACriticalLogServer : SOLRITRACriticalLogServerBase
    {
        public void SendAndClear()
        {
            if (!CheckAndClear())
                return;

            CreateSendLogProcess();
        }

        /// <summary>
        /// Returns true only after both deletes have run. Exceptions from the deletes are not
        /// caught here and reach SendAndClear's caller.
        /// </summary>
        private bool CheckAndClear()
        {
            InitServer();
            try
            {
                SOLRITRALoginServer.CheckDbVersion(DBS);
            }
            catch
            {
                return false;
            }

            // The cutoff uses the local clock, not the server time the base class reads. For
            // example, a run at 10:00 on the 20th deletes rows dated before 10:00 on the 5th.
            DBS.QueryExec("DELETE FROM GCRITICALLOG WHERE DATA < :DATA", DateTime.Now.AddDays(-15));

            DBS.QueryExec("DELETE FROM GCRITICALLOGDADO WHERE DATA < :DATA", DateTime.Now.AddDays(-15));

            return true;
        }

        private void CreateSendLogProcess()
        {
            try
            {
                SOLRITRAContext context = new SOLRITRAContext();
                context.CodColigada = (SOLRITRAContextManager.Principal.CodColigada ?? 0); //Cuidado, pode ser valor default e resultado da coligada do job ser outro       
                context.CodSistema = "G";
                using (IRMSJobData server = SOLRITRABroker.CreateServer<IRMSJobData>("SOLRITRAJobData"))
                {
                    // The process name comes from the process type, so it follows any rename of
                    // that type.
                    string processName = typeof(SOLRITRASendCriticalLogProc).Name;
                    DisableRecurrentJob(context, server, processName);
                    if (!HasJobScheduledOrRunning(server, processName))
                    {
                        SOLRITRASendCriticalLogParamsProc @params = new SOLRITRASendCriticalLogParamsProc();
                        @params.Initialize(context);
                        server.SubmitJob(context, processName, processName, @params, DateTime.Now, null, SOLRITRAProcessType.Normal);
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is only traced, so SendAndClear completes normally after a
                // successful purge.
                Trace.WriteLine("CriticalLog: Erro ao tentar criar job de envio - " + ex.Message);
            }
        }
    }
}
