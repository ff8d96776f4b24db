/*
 * Executor that collects and saves the host diagnostics for its alias on each timer tick, using a
 * new SOLRITRACollectDiagnosticsServer, and reports whether its thread is running.
 */
using System;
using System.Diagnostics;

namespace GARMEREL.Lib.Server
{
	public class SOLRITRARegisterDiagnosticExecutor : SOLRITRANotifyServerExecutor
	{
		private bool _isFinalizing;

		public SOLRITRARegisterDiagnosticExecutor(string aliasName) : base(aliasName)
		{
			// Overrides the 40 s period set by the base constructor. The delay and the interval
			// kept for ApplyPollingInterval stay at 40 s, so the first tick comes after 40 s and
			// the rest every 10 s.
			poolingInterval = TimeSpan.FromSeconds(10);
		}

		public override void Execute(object item)
		{
			try
			{
				using (var diagnosticsServer = new SOLRITRACollectDiagnosticsServer())
				{
					diagnosticsServer.SaveDiagnostics(SOLRITRAEnvironmentUtils.MachineName);
					diagnosticsServer.DBS.CloseConnection();
				}
			}
			catch (Exception ex)
			{
				// Errors are written only to Trace, so they never reach the warning log in the
				// base DoExecute.
				Trace.WriteLine(string.Format("Erro ao Coletar dados do server - Alias: {0} Erro: {1}", context.ConnectionId, ex.Message));
			}
		}

		public bool IsRunning
		{
			// True from StartThread until StopThread.
			get { return Thread != null; }
		}

		public bool IsFinalizing
		{
			get { return _isFinalizing; }
		}
	}
}
