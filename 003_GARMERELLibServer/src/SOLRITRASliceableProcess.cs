/*
 * Runs a job that can be split into slices, leaving the work to an orchestrator built from the
 * parameters' SlicingStrategy and a worker that the subclass supplies. Each public entry point
 * initialises the worker, creates a fresh orchestrator and delegates to it. The slicing entry
 * points also write the number of produced slices back into the parameters. SetupWorker wires the
 * worker to DBS, which is wrapped in a tracing proxy when enabled, and to ServerLog and
 * ExecProgress. The single-parameter variant fixes the worker type to ISlicedJobWorker<TParam>.
 */
using System;
using System.Collections.Generic;
using Castle.DynamicProxy;
using System.Linq;
using Castle.DynamicProxy.Generators;

namespace GARMEREL.Lib.Server
{
	public abstract class SOLRITRASliceableProcess<TParam> : SOLRITRASliceableProcess<TParam, ISlicedJobWorker<TParam>> 
		where TParam : SOLRITRASliceableParamsProc
	{	
	}

	public abstract class SOLRITRASliceableProcess<TParam, TWorker> : SOLRITRABaseSliceableProcess<TParam>, IRMSSliceableProcess<TParam>
		where TParam : SOLRITRASliceableParamsProc
		where TWorker : ISlicedJobWorker<TParam>
	{

        /// <summary>
        /// Método utilizado para instanciar o Worker de execução de jobs.
        /// </summary>
        /// <returns>TWorker.</returns>
		protected abstract TWorker CreateWorker();
		
		protected override SOLRITRAProcessSupport DoGetProcessSupport()
		{
			return SOLRITRAProcessSupport.Fase1And2;
		}

		#region Propriedades

		public TWorker Worker { get; set; }

		#endregion

		#region Métodos auxiliares

		/// <summary>
		/// Returns the item unchanged unless TypedParams is set with EnableTracing and
		/// CreateInterceptor yields an interceptor, in which case the item is wrapped in a proxy of
		/// type T.
		/// </summary>
		protected T InternalCreateObject<T>(T item)
		{
			var ret = item;

			if (TypedParams != null && TypedParams.EnableTracing)
			{
				var lIterceptor = (IInterceptor)CreateInterceptor(ServerLog);

				if (lIterceptor != null)
					return (T)SOLRITRAInterceptorFactory.CreateSmartProxy(typeof(T), ret, lIterceptor);
			}

			return ret;
		}

		/// <summary>
		/// An override that returns null turns off proxying even when tracing is enabled.
		/// </summary>
		protected virtual object CreateInterceptor(IRMSServerLog serverLog)
		{
			return new SOLRITRAJobWorkerInterceptor(serverLog);
		}

		#endregion

		#region Overrides

		protected override void InitServer()
		{
			base.InitServer();
			// Passing false keeps any worker that already exists.
			SetupWorker(force: false);
		}

		private bool IsJobMonitor
		{
			get
			{
				return (TypedParams.SlicingStrategy == SOLRITRASlicingStrategy.MonitoredWithReleasedExecution ||
						TypedParams.SlicingStrategy == SOLRITRASlicingStrategy.MonitoredWithFinishedExecution) &&
						TypedParams.IsSliced && !TypedParams.IsSliced && Orchestrator.ChildJobs != null;
			}
		}

		protected sealed override void DoExecute(SOLRITRAParamsProc Params)
        {
            // This cast sits outside the try, so parameters of the wrong type throw instead of
            // setting Status to Error.
            TypedParams = (TParam)Params;

            try
            {
                // Passing true gives every execution a newly created worker.
                SetupWorker(force: true);

                this.Orchestrator = CreateOrchestrator(TypedParams.SlicingStrategy, Worker);
                this.Orchestrator.DoExecute(TypedParams);
                this.Status = this.Orchestrator.Status;
            }
            catch (Exception ex)
            {
                // For job ID 42 the marker is "ERRO_42", which opens, receives and closes the log
                // entry.
                var beginMarkerInfo = string.Format("ERRO_{0}", Params.JobID.ID);

                this.ServerLog.Open(beginMarkerInfo);
                this.ServerLog.Write(beginMarkerInfo, ex.ToString());
                this.ServerLog.Close(beginMarkerInfo);

                this.Status = SOLRITRAProcessStatus.Error;
            }
        }

        public void SetupWorker(bool force = false)
		{
			// Even when an existing worker is reused, DBS, ServerLog and ExecProgress are
			// reassigned from the current process.
			if (force || Worker == null)
				Worker = CreateWorker();

			Worker.DBS = InternalCreateObject(DBS);
			Worker.ServerLog = ServerLog;
            Worker.ExecProgress = ExecProgress;
		}

		#endregion

		public IEnumerable<SOLRITRAJobID> DoSliceAndEnqueue(SOLRITRAContext context, string jobName, string processName, TParam fullParams, DateTime? scheduleTo, RecurrencePattern rp, SOLRITRAProcessType jobType)
		{
			InitServer();
			// InitServer in this class already calls SetupWorker with false, so this call only
			// reassigns the worker's fields.
			SetupWorker(force: false);

			Orchestrator = CreateOrchestrator(fullParams.SlicingStrategy, Worker);
			var ret = Orchestrator.DoSliceAndEnqueue(context, jobName, processName, fullParams, scheduleTo, rp, jobType);
			// SlicesCount on the caller's parameters records how many slices the orchestrator
			// produced.
			fullParams.SlicesCount = ret.Count();

			return ret;
		}

		public IEnumerable<SOLRITRAParamsProc> DoSliceProc(SOLRITRAParamsProc fullParams)
		{
			InitServer();

			var param = (TParam)fullParams;
			SetupWorker(force: false);
			Orchestrator = CreateOrchestrator(param.SlicingStrategy, Worker);
			var ret = Orchestrator.DoSliceProc(param);
			param.SlicesCount = ret.Count();
			return ret;
		}

		public IEnumerable<TParam> DoSlice(TParam fullParams)
		{
			InitServer();
			SetupWorker(force: false);
			Orchestrator = CreateOrchestrator(fullParams.SlicingStrategy, Worker);
			var ret = Orchestrator.DoSlice(fullParams);
			fullParams.SlicesCount = ret.Count();
			return ret;
		}
	}
}
