using System;
using System.Data;
using GARMEREL.Lib.Client;

namespace GARMEREL.Lib.Jobs
{
	/// <summary>
	/// Class with methods to provide access as a client to the Job Server.
	/// </summary>
	public static class SOLRITRAJobClient
	{
		#region Private fields
		private static bool? _isThreeTier = null;
		#endregion

		#region SubmitJob methods

		/// <summary>
		/// Submits a Job to the Job Server.
		/// </summary>
		/// <param name="jobParams">Procedure class to execute.</param>
		/// <param name="scheduleTo">Date and Time to schedule the Job.</param>
		/// <param name="rp">Recurrence Pattern.</param>
		/// <param name="jobType">Job Type.</param>
		/// <returns>A Job ID.</returns>
		public static SOLRITRAJobID SubmitJob(SOLRITRAParamsProc jobParams, DateTime? scheduleTo, RecurrencePattern rp, SOLRITRAProcessType jobType)
		{
			return SubmitJob(jobParams, scheduleTo, rp, jobType, SOLRITRASession.Context);
		}

		/// <summary>
		/// Submits a Job to the Job Server.
		/// </summary>
		/// <param name="jobParams">Procedure class to execute.</param>
		/// <param name="scheduleTo">Date and Time to schedule the Job.</param>
		/// <param name="rp">Recurrence Pattern.</param>
		/// <param name="jobType">Job Type.</param>
		/// <param name="contexto">Context.</param>
		/// <returns>A Job ID.</returns>
		public static SOLRITRAJobID SubmitJob(SOLRITRAParamsProc jobParams, DateTime? scheduleTo, RecurrencePattern rp, SOLRITRAProcessType jobType, SOLRITRAContext contexto)
		{
			string serverName = jobParams.ServerName;
			string procName = jobParams.ProcessName;

			if (!string.IsNullOrEmpty(jobParams.ActionName))
			{
				ActionInfoAttribute atrib = ActionInfoAttribute.GetInstanceAttribute(jobParams.ActionName);
				jobParams.ActionModule = atrib.Module;
			}

			if (!scheduleTo.HasValue || scheduleTo == null)
				scheduleTo = DateTime.MinValue;
			else
			{
				scheduleTo = scheduleTo.Value.ToUniversalTime();

				if (rp != null)
					rp.Hour = scheduleTo.Value.Hour;
			}

			using (IRMSJobData pi = SOLRITRABroker.CreateServer<IRMSJobData>("SOLRITRAJobData"))
			{
				SOLRITRAJobID jobID = pi.SubmitJob(contexto, procName, serverName, jobParams, scheduleTo, rp, jobType);
				return jobID;
			}
		}

		/// <summary>
		/// Submits a Job to the Job Server.
		/// </summary>
		/// <param name="jobParams">Procedure class to execute.</param>
		/// <param name="scheduleTo">Date and Time to schedule the Job.</param>
		/// <param name="rp">Recurrence Pattern.</param>
		/// <returns>A Job ID.</returns>
		public static SOLRITRAJobID SubmitJob(SOLRITRAParamsProc jobParams, DateTime? scheduleTo, RecurrencePattern rp)
		{
			return SubmitJob(jobParams, scheduleTo, rp, SOLRITRAProcessType.Normal);
		}

		#endregion

		#region ExecuteJob methods

		/// <summary>
		/// Execute the proc instantly.
		/// </summary>
		/// <param name="jobParams">Procedure Info.</param>
		/// <param name="showMonitor">Show status monitor?</param>
		/// <returns>A Job ID.</returns>
		public static SOLRITRAJobID ExecuteJob(SOLRITRAParamsProc jobParams, bool showMonitor)
		{
			return ExecuteJobAction(jobParams, showMonitor, null);
		}

		/// <summary>
		/// Execute the proc instantly.
		/// </summary>
		/// <param name="jobParams">Procedure Info.</param>
		/// <param name="showMonitor">Show status monitor?</param>
		/// <param name="parent">Action parent.</param>
		/// <returns>A Job ID.</returns>
		public static SOLRITRAJobID ExecuteJob(SOLRITRAParamsProc jobParams, bool showMonitor, SOLRITRAAction parent)
		{
			return ExecuteJobAction(jobParams, showMonitor, parent);
		}

		/// <summary>
		/// Execute the proc instantly.
		/// </summary>
		/// <param name="jobParams">Procedure Info.</param>
		/// <param name="showMonitor">Show status monitor?</param>
		/// <param name="parent">Action parent.</param>
		/// <returns>A Job ID.</returns>
		private static SOLRITRAJobID ExecuteJobAction(SOLRITRAParamsProc jobParams, bool showMonitor, SOLRITRAAction parent)
		{
			SOLRITRAJobID jobID = SubmitJob(jobParams, null, null);
			if (showMonitor)
			{
				IRMSJobMonitorAction action = (IRMSJobMonitorAction)SOLRITRABroker.CreateAction("SOLRITRAActionJobMonitor", parent);

				if (action != null)
					action.Execute(jobID, jobParams.ShowReExecuteButton);
			}

			return jobID;
		}

		#endregion

		#region Kill/Restart/Enable/Disable job methods

		/// <summary>
		/// Kills Job on JobServer.
		/// </summary>
		/// <param name="jobID">Job ID.</param>
		public static void KillJob(SOLRITRAJobID jobID)
		{
			using (IRMSJobData pi = SOLRITRABroker.CreateServer<IRMSJobData>("SOLRITRAJobData"))
			{
				pi.KillJob(SOLRITRASession.Context, jobID);
			}
		}

		/// <summary>
		/// Restart Job on JobServer.
		/// </summary>
		/// <param name="jobID">Job ID.</param>
		public static SOLRITRAJobID RestartJob(SOLRITRAJobID jobID)
		{
			using (IRMSJobData pi = SOLRITRABroker.CreateServer<IRMSJobData>("SOLRITRAJobData"))
			{
				return pi.RestartJob(jobID);
			}
		}

		/// <summary>
		/// Restart Job on JobServer.
		/// </summary>
		/// <param name="jobID">Job ID.</param>
		/// <param name="canNewExec">Can new exec?</param>
		public static SOLRITRAJobID RestartJob(SOLRITRAJobID jobID, bool canNewExec)
		{
			using (IRMSJobData pi = SOLRITRABroker.CreateServer<IRMSJobData>("SOLRITRAJobData"))
			{
				return pi.RestartJob(jobID, canNewExec);
			}
		}

		/// <summary>
		/// Enable a Job on JobServer.
		/// </summary>
		/// <param name="jobID">Job ID.</param>
		public static void EnableJob(SOLRITRAJobID jobID)
		{
			using (IRMSJobData pi = SOLRITRABroker.CreateServer<IRMSJobData>("SOLRITRAJobData"))
			{
				pi.EnableJob(SOLRITRASession.Context, jobID);
			}
		}

		/// <summary>
		/// Disable a Job on JobServer.
		/// </summary>
		/// <param name="jobID">Job ID.</param>
		public static void DisableJob(SOLRITRAJobID jobID)
		{
			using (IRMSJobData pi = SOLRITRABroker.CreateServer<IRMSJobData>("SOLRITRAJobData"))
			{
				pi.DisableJob(SOLRITRASession.Context, jobID);
			}
		}

		#endregion

		#region Methods to retrieve information about the job/steps

		/// <summary>
		/// Get informations about the job and its steps from db.
		/// </summary>
		/// <param name="jobID">Job ID.</param>
		/// <returns>All informations with all steps from database.</returns>
		public static DataTable GetJobInfo(SOLRITRAJobID jobID)
		{
			using (IRMSJobData pi = SOLRITRABroker.CreateServer<IRMSJobData>("SOLRITRAJobData"))
			{
				return pi.GetJobInfo(jobID);
			}
		}

		public static DataTable GetJobInfoResumed(SOLRITRAJobID jobID)
		{
			using (IRMSJobData pi = SOLRITRABroker.CreateServer<IRMSJobData>("SOLRITRAJobData"))
			{
				return pi.GetJobInfoResumed(jobID);
			}
		}

		#endregion

		public static void EnsureJobServerIsRunning()
		{
			using (IRMSJobData pi = SOLRITRABroker.CreateServer<IRMSJobData>("SOLRITRAJobData"))
			{
				pi.EnsureJobServerIsRunning();
			}
		}

		/// <summary>
		/// Verifica se existe pelo menos um Job Server ativo
		/// </summary>
		public static bool HasAtLeastOneActiveJobServer()
		{
			using (IRMSJobData pi = SOLRITRABroker.CreateServer<IRMSJobData>("SOLRITRAJobData"))
			{
				return pi.HasAtLeastOneActiveJobServer();
			}
		}

		public static bool IsThreeTier()
		{
			if (SOLRITRAUtils.DesignMode())
				return false;

			if (!_isThreeTier.HasValue)
			{
				using (IRMSJobData jobData = SOLRITRABroker.CreateServer<IRMSJobData>("SOLRITRAJobData"))
				{
					_isThreeTier = jobData.IsThreeTier();
				}
			}

			return _isThreeTier.Value;
		}
	}
}
