/*
 * Runs a process in one of two roles chosen by IsSliced. For the full process, the worker splits
 * the parameters into slices, each slice is stamped with the parent's settings and submitted as a
 * job, and WaitChildren sets the final status. For a slice job, the worker runs that single slice.
 * The ids of submitted jobs build up in ChildJobs, which subclasses read in WaitChildren. In this
 * class WaitChildren returns OK, so the parent finishes right after enqueuing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARMEREL.Lib.Data;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Orquestrador sem monitoração: o processo completo é fatiado pelo worker e cada fatia é submetida como um job;
    /// um job de fatia (IsSliced) executa a fatia no worker.
    /// </summary>
    public class SOLRITRASlicingOrchestrator<TParam> : ISlicingOrchestrator<TParam> where TParam : SOLRITRASliceableParamsProc
    {
        #region Campos
        /// <summary>
        /// Grows with every DoSliceAndEnqueue call and is never cleared.
        /// </summary>
        private readonly List<SOLRITRAJobID> _childJobs = new List<SOLRITRAJobID>();
        #endregion

        #region Construtores
        public SOLRITRASlicingOrchestrator(IDbServices dbs, IRMSExecProgress execProgress, IRMSServerLog serverLog, ISlicedJobWorker<TParam> worker)
        {
            // Only the worker is required. The other dependencies may be null, which is why the
            // monitored subclass checks ExecProgress before using it.
            if (worker == null)
                throw new ArgumentNullException(nameof(worker));
            DBS = dbs;
            ExecProgress = execProgress;
            ServerLog = serverLog;
            Worker = worker;
            // OK stays the result until DoExecute assigns one.
            Status = SOLRITRAProcessStatus.OK;
        }
        #endregion

        #region Propriedades
        protected IDbServices DBS { get; private set; }

        protected IRMSExecProgress ExecProgress { get; private set; }

        protected IRMSServerLog ServerLog { get; private set; }

        protected ISlicedJobWorker<TParam> Worker { get; private set; }

        /// <summary>
        /// Returns the live list itself, not a copy.
        /// </summary>
        public IList<SOLRITRAJobID> ChildJobs
        {
            get { return _childJobs; }
        }

        public SOLRITRAProcessStatus Status { get; protected set; }
        #endregion

        #region Execução
        public void DoExecute(TParam parameters)
        {
            // A slice is never sliced again. The worker's result for this one slice becomes the
            // status.
            if (parameters.IsSliced)
            {
                Status = Worker.Execute(parameters);
                return;
            }

            // Uses a fresh context when none is set, with no schedule, no recurrence and a normal
            // job type.
            DoSliceAndEnqueue(parameters.Context ?? new SOLRITRAContext(), parameters.ProcessName, parameters.ServerName, parameters, null, null, SOLRITRAProcessType.Normal);
            // Must run after enqueuing, because WaitChildren reads ChildJobs.
            Status = WaitChildren(parameters);
        }

        /// <summary>
        /// Acompanha as fatias enfileiradas; sem monitoração o processo pai termina logo após enfileirar.
        /// </summary>
        protected virtual SOLRITRAProcessStatus WaitChildren(TParam parameters)
        {
            return SOLRITRAProcessStatus.OK;
        }

        public IEnumerable<SOLRITRAJobID> DoSliceAndEnqueue(SOLRITRAContext context, string jobName, string processName, TParam fullParams, DateTime? scheduleTo, RecurrencePattern rp, SOLRITRAProcessType jobType)
        {
            List<TParam> slices = DoSlice(fullParams).ToList();
            List<SOLRITRAJobID> result = new List<SOLRITRAJobID>();
            // One job data server is opened for all submissions and disposed after the last one.
            using (IRMSJobData jobData = SOLRITRABroker.CreateServer<IRMSJobData>("SOLRITRAJobData"))
            {
                foreach (TParam slice in slices)
                {
                    SOLRITRAJobID id = jobData.SubmitJob(context, jobName, processName, slice, scheduleTo, rp, jobType);
                    result.Add(id);
                }
            }
            // Ids are added only after every slice was submitted. If a submission throws, none of
            // this call's ids reach ChildJobs.
            _childJobs.AddRange(result);
            if (fullParams.JobID != null)
                fullParams.JobID.Children = new List<SOLRITRAJobID>(_childJobs);
            return result;
        }

        public IEnumerable<SOLRITRAParamsProc> DoSliceProc(TParam fullParams)
        {
            // Returns a materialized list, so the worker's Slice runs once per call.
            return DoSlice(fullParams).Cast<SOLRITRAParamsProc>().ToList();
        }

        /// <summary>
        /// Fatia pelo worker; cada fatia herda o contexto e a estratégia do processo completo.
        /// </summary>
        public IEnumerable<TParam> DoSlice(TParam fullParams)
        {
            // A null result from the worker is treated as zero slices, which then submits no jobs.
            List<TParam> slices = (Worker.Slice(fullParams) ?? Enumerable.Empty<TParam>()).ToList();
            foreach (TParam slice in slices)
            {
                slice.IsSliced = true;
                slice.Context = fullParams.Context;
                slice.SlicingStrategy = fullParams.SlicingStrategy;
                slice.EnableTracing = fullParams.EnableTracing;
                // Every slice gets the same total. For example, with 4 slices each one has
                // SlicesCount = 4.
                slice.SlicesCount = slices.Count;
                // Names the worker already set are kept. Only blank ones take the parent's values.
                if (string.IsNullOrEmpty(slice.ServerName))
                    slice.ServerName = fullParams.ServerName;
                if (string.IsNullOrEmpty(slice.ProcessName))
                    slice.ProcessName = fullParams.ProcessName;
            }
            return slices;
        }
        #endregion
    }
}
