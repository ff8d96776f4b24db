/*
 * Gives sliceable processes a typed parameter object and chooses the orchestrator that splits and
 * runs their work. DoReadParams creates an empty TParam, CreateOrchestrator picks the monitored or
 * the plain orchestrator from the slicing strategy, and DoAbort uses the stored Orchestrator to
 * kill child jobs.
 */
using System;
using GARMEREL.Lib.Server.Properties;

namespace GARMEREL.Lib.Server
{
	[SOLRITRAServerInfo(@"", @"")]
	public abstract class SOLRITRABaseSliceableProcess<TParam> : SOLRITRAProcess where TParam : SOLRITRASliceableParamsProc
	{
		protected T CreateObject<T>() where T : SOLRITRAObject
		{
			// Goes through the broker container only when interception is enabled; otherwise the
			// object is built directly with its parameterless constructor.
			var ret = !SOLRITRABrokerContainer.IsInterceptionEnabled ? Activator.CreateInstance<T>() : SOLRITRABrokerContainer.CreateObject<T>();

			if (ret != null)
			{
				// The new object shares this process's database services and progress reporter.
				ret.DBS = this.DBS;
                ret.ExecProgress = this.ExecProgress;
			}

			return ret;
		}

		protected ISlicingOrchestrator<TParam> Orchestrator { get; set; }

		public virtual TParam TypedParams { get; set; }

		protected override void DoReadParams(out SOLRITRAParamsProc paramsProc, object ownerData)
		{
			paramsProc = Activator.CreateInstance<TParam>();
		}

		protected ISlicingOrchestrator<TParam> CreateOrchestrator(SOLRITRASlicingStrategy strategy, ISlicedJobWorker<TParam> worker)
		{
			// Both monitored strategies map to the monitored orchestrator; any other strategy
			// value gets the plain one.
			if (strategy == SOLRITRASlicingStrategy.MonitoredWithReleasedExecution ||
				strategy == SOLRITRASlicingStrategy.MonitoredWithFinishedExecution)
				return new SOLRITRASlicingMonitoredOrchestrator<TParam>(DBS, ExecProgress, ServerLog, worker);

			return new SOLRITRASlicingOrchestrator<TParam>(DBS, ExecProgress, ServerLog, worker);
		}

		protected override void DoAbort()
		{
			// Only params not marked as sliced lead to child jobs being killed, with one job-data
			// server created and disposed per child. Orchestrator must already have been set by an
			// execute or slice call.
			if (!TypedParams.IsSliced)
			{
				foreach (var item in Orchestrator.ChildJobs)
				{
					using (var jobData = SOLRITRABroker.CreateServer<IRMSJobData>("SOLRITRAJobData"))
					{
						jobData.KillJob(TypedParams.Context, item);
					}
				}
			}
		}
	}
}
