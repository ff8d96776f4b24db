/*
 * Notify server that runs a SOLRITRARegisterDiagnosticExecutor for each alias when the broker
 * parameter EnableHostDiagnostics is on, and lets other code look up that executor.
 */
using GARMEREL.Lib.Server.Properties;
using System;

namespace GARMEREL.Lib.Server
{
	[SOLRITRAServerInfo(typeof(Resources), "SLibSOLRITRARegisterDiagnosticServer", "G")]
	public class SOLRITRARegisterDiagnosticServer : SOLRITRANotifyServer
	{
		protected override Type DoGetExecutorType(string aliasName)
		{
			if (SOLRITRABroker.Params.EnableHostDiagnostics)
				return typeof(SOLRITRARegisterDiagnosticExecutor);
			return null;
		}

		public static SOLRITRARegisterDiagnosticExecutor GetExecutorForAlias(string alias)
		{
			// Looks the executor up under this server's class name. It returns null when nothing
			// runs for the alias or the executor found is of another type.
			SOLRITRANotifyServerExecutor exec = SOLRITRANotifyServer.GetExecutor(alias, nameof(SOLRITRARegisterDiagnosticServer));
			if (exec != null && exec is SOLRITRARegisterDiagnosticExecutor)
			{
				return (SOLRITRARegisterDiagnosticExecutor)exec;
			}
			return null;
		}
	}
}
