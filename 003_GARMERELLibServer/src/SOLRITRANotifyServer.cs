/*
 * Abstract base for services that run one executor per database alias through the shared
 * SOLRITRANotifyServerSingleton. A subclass only chooses which executor type to run for each
 * alias. Register and unregister start or stop the service for all aliases, while Start, Stop,
 * ForceStop and Check act on a single alias. Every call is keyed by ServerClassName and is logged
 * at debug level before the singleton handles it.
 */
using System;
using GARMEREL.Lib.Monitoring.Tracklog;
using GARMEREL.Lib.TargetLog;

namespace GARMEREL.Lib.Server
{
	[Singleton]
	[SOLRITRAServerInfo("", "")]
	public abstract class SOLRITRANotifyServer : SOLRITRAServer, IRMSServerNotifyRegister, IRMSHotReload
	{
		/// <summary>
		/// Returns the executor type to run for the given alias; SOLRITRARegisterDiagnosticServer
		/// returns null here when host diagnostics are disabled.
		/// </summary>
		protected abstract Type DoGetExecutorType(string aliasName);

		public void NotifyRegister()
		{
			SOLRITRANotifyServerSingleton.Instance().LoadAlias();  //desta forma força recarregar os alias do web.config
			SOLRITRANotifyServerSingleton.Instance().StartAllAlias(ServerClassName, GetExecutorType);
			SOLRITRATracklog.Debug(LogOption.Database_Query, RmLib.NotifyServer.HotReloadStart, $"Tentando iniciar o serviço '{ServerClassName}' para todos os alias.");
		}

		private Type GetExecutorType(string aliasName)
		{
			return DoGetExecutorType(aliasName);
		}

		public void NotifyUnregister()
		{
			SOLRITRATracklog.Debug(LogOption.Database_Query, RmLib.NotifyServer.HotReloadStop, $"Tentando parar o serviço '{ServerClassName}' para todos os alias.");
			SOLRITRANotifyServerSingleton.Instance().StopAllAlias(ServerClassName);
		}

		public void Start(StartParams parms)
		{
			SOLRITRATracklog.Debug(LogOption.Database_Query, RmLib.NotifyServer.HotReloadStart, $"Tentando iniciar o serviço '{ServerClassName}'.");
			SOLRITRANotifyServerSingleton.Instance().StartByAlias(GetExecutorType(parms.AliasName), parms.AliasName, ServerClassName);
		}

		public virtual void Stop(StopParams parms)
		{
			SOLRITRATracklog.Debug(LogOption.Database_Query, RmLib.NotifyServer.HotReloadStop, $"Tentando parar o serviço '{ServerClassName}'.");
			SOLRITRANotifyServerSingleton.Instance().StopByAlias(parms.AliasName, ServerClassName);
		}
		
		/// <summary>
		/// Has no stronger stop of its own: it builds StopParams for the same alias and calls the
		/// virtual Stop, so an override of Stop also changes what a forced stop does.
		/// </summary>
		public virtual void ForceStop(ForceStopParams parms)
		{
			SOLRITRATracklog.Debug(LogOption.Database_Query, RmLib.NotifyServer.HotReloadForceStop, $"Forçando a parada do serviço '{ServerClassName}'.");
			var stopParams = new StopParams()
			{
				AliasName = parms.AliasName
			};
			Stop(stopParams);
		}

		public CheckResult Check(CheckParams parms)
		{
			SOLRITRATracklog.Debug(LogOption.Database_Query, RmLib.NotifyServer.HotReloadCheck, $"Verificando o status do serviço '{ServerClassName}'.");
			return SOLRITRANotifyServerSingleton.Instance().CheckByAlias(parms.AliasName, ServerClassName);
		}


		/// <summary>
		/// Lets callers reach a running executor by alias and server class name without needing an
		/// instance of the server.
		/// </summary>
		public static SOLRITRANotifyServerExecutor GetExecutor(string aliasName, string serverName)
		{
			return SOLRITRANotifyServerSingleton.Instance().GetExecutor(aliasName, serverName);
		}
	}
}
