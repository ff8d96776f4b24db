/*
 * Provides the base for log servers that keep at most one pending job per process class. Derived
 * classes call DisableRecurrentJob and then HasJobScheduledOrRunning, passing the same IRMSJobData
 * server and process name, and submit only when the second returns false. Both methods query
 * FindJobs with a filter text followed by its parameter values, using an empty context. Times are
 * read from DBS rather than the local clock.
 */
using System;
using System.Data;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Jobs;

namespace GARMEREL.Lib.Server.Log
{
    [SOLRITRAServerInfo("")]
    public class SOLRITRACriticalLogServerBase : SOLRITRAServer
    {
        internal void DisableRecurrentJob(SOLRITRAContext context, IRMSJobData server, string processName)
        {
            // This matches live jobs of the process: status 0, 1 or null, and not being cancelled.
            // A job also needs to be either recurrent or scheduled at least 10 days before the
            // server's current time.
            DataTable jobs = server.FindJobs(new SOLRITRAContext(), new object[] { "CLASSEPROCESSO = :CLASSEPROCESSO AND (STATUS = 0 OR STATUS = 1 OR STATUS IS NULL) AND (TIPORECORRENCIA IS NOT NULL OR DATAPROGRAMADA <= :DATAPROGRAMADA) AND EMCANCELAMENTO IS NULL", processName, DBS.ServerNow().AddDays(-10) }, 0, 0);
            if (jobs.Rows.Count > 0)
            {
                for (int linha = 0; linha < jobs.Rows.Count; linha++)
                {
                    var jobId = Convert.ToInt32(jobs.Rows[linha]["IDJOB"]);
                    var execId = Convert.ToInt32(jobs.Rows[linha]["IDEXECUCAO"]);
                    SOLRITRAJobID id = new SOLRITRAJobID(jobId, execId);

                    var jobInfo = Lib.Jobs.SOLRITRAJobInfo.GetJobInfo(id);
                    // Running jobs are killed and all others are disabled, both using the caller's
                    // context rather than the empty search context.
                    if (jobInfo.Status == Lib.Jobs.SOLRITRAJobStatus.Running)
                        server.KillJob(context, id);
                    else
                        server.DisableJob(context, id);
                }
            }
        }

        internal bool HasJobScheduledOrRunning(IRMSJobData server, string processName)
        {
            // Because AND binds tighter than OR, either branch matches. The first is a live,
            // uncancelled job scheduled up to 3 days past server time. The second is a job that
            // finished between DBS.ServerDate() and one day after it. For example, at 09:00 on day
            // D, a job scheduled for D+2 counts.
            DataTable jobs = server.FindJobs(new SOLRITRAContext(), new object[] { "(CLASSEPROCESSO = :CLASSEPROCESSO AND (STATUS = 0 OR STATUS = 1 OR STATUS IS NULL) AND DATAPROGRAMADA <= :DATAPROGRAMADA) AND EMCANCELAMENTO IS NULL OR (CLASSEPROCESSO = :CLASSEPROCESSO AND DATAFIMEXEC >= :DATAFIMEXEC AND DATAFIMEXEC <= :DATAFIMEXECFIM)", processName, DBS.ServerNow().AddDays(3), base.DBS.ServerDate(), DBS.ServerDate().AddDays(1) }, 0, 0);
            return jobs.Rows.Count > 0;
        }
    }
}
