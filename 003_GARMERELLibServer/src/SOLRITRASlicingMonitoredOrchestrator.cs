/*
 * Polls the jobs of the slices that the base orchestrator has already enqueued, until each one
 * meets the chosen strategy's condition, then reduces their statuses to one process status. The
 * base DoExecute calls WaitChildren after DoSliceAndEnqueue has filled ChildJobs, so the loop
 * reads that shared list. Progress is reported as how many children are done out of the total.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Jobs;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Orquestrador monitorado: depois de enfileirar as fatias, o processo pai as acompanha até que todas sejam liberadas
    /// (MonitoredWithReleasedExecution) ou terminem (MonitoredWithFinishedExecution), e assume a pior situação entre elas.
    /// </summary>
    public class SOLRITRASlicingMonitoredOrchestrator<TParam> : SOLRITRASlicingOrchestrator<TParam> where TParam : SOLRITRASliceableParamsProc
    {
        #region Construtores
        public SOLRITRASlicingMonitoredOrchestrator(IDbServices dbs, IRMSExecProgress execProgress, IRMSServerLog serverLog, ISlicedJobWorker<TParam> worker)
            : base(dbs, execProgress, serverLog, worker)
        {
            // Polls every five seconds unless a caller sets PollingInterval after construction.
            PollingInterval = TimeSpan.FromSeconds(5);
        }
        #endregion

        #region Propriedades
        /// <summary>
        /// Intervalo entre as consultas à situação das fatias.
        /// </summary>
        public TimeSpan PollingInterval { get; set; }
        #endregion

        #region Monitoração
        protected override SOLRITRAProcessStatus WaitChildren(TParam parameters)
        {
            // Only MonitoredWithFinishedExecution waits for completion. Any other strategy counts
            // a child as done once it has left Enqueued.
            bool waitFinish = parameters.SlicingStrategy == SOLRITRASlicingStrategy.MonitoredWithFinishedExecution;
            // The minimum of one keeps MaxSteps valid when there are no children.
            if (ExecProgress != null)
                ExecProgress.MaxSteps = Math.Max(1, ChildJobs.Count);

            using (IRMSJobData jobData = SOLRITRABroker.CreateServer<IRMSJobData>("SOLRITRAJobData"))
            {
                while (true)
                {
                    // Each round reads the status of every child again, with one job data server
                    // reused across rounds.
                    List<SOLRITRAJobStatus> states = ChildJobs.Select(id => SOLRITRAJobInfo.FromTable(id, jobData.GetJobInfoResumed(id)).Status).ToList();
                    // Example with children Enqueued, Running and OK: the released mode counts 2,
                    // and the finished mode counts 1.
                    int done = states.Count(s => waitFinish ? IsFinished(s) : s != SOLRITRAJobStatus.Enqueued);
                    if (ExecProgress != null)
                        ExecProgress.UpdateProgress(done, string.Format("{0}/{1}", done, ChildJobs.Count));

                    // With no children both counts are zero, so the first round returns OK
                    // straight away.
                    if (done == states.Count)
                        return Summarize(states);

                    // The loop ends only through the return above, so this thread stays blocked
                    // until every child qualifies.
                    Thread.Sleep(PollingInterval);
                }
            }
        }

        private static bool IsFinished(SOLRITRAJobStatus status)
        {
            // Every status other than these three counts as finished, including OK, Warning,
            // Error, Failed, Canceled and Stopped.
            return status != SOLRITRAJobStatus.Enqueued && status != SOLRITRAJobStatus.NotRun && status != SOLRITRAJobStatus.Running;
        }

        /// <summary>
        /// Pior situação entre as fatias: erro, falha ou cancelamento dão erro; aviso ou parada dão aviso.
        /// </summary>
        private static SOLRITRAProcessStatus Summarize(IEnumerable<SOLRITRAJobStatus> states)
        {
            SOLRITRAProcessStatus result = SOLRITRAProcessStatus.OK;
            foreach (SOLRITRAJobStatus s in states)
            {
                // The first error-like status ends the scan. For [Stopped, Failed] the result is
                // Warning after the first item and then Error.
                if (s == SOLRITRAJobStatus.Error || s == SOLRITRAJobStatus.Failed || s == SOLRITRAJobStatus.Canceled)
                    return SOLRITRAProcessStatus.Error;
                if (s == SOLRITRAJobStatus.Warning || s == SOLRITRAJobStatus.Stopped)
                    result = SOLRITRAProcessStatus.Warning;
            }
            return result;
        }
        #endregion
    }
}
