/*
 * Runs a subclass's Execute periodically on a timer, under a principal obtained by logging in with
 * the given alias. Constructors set the polling interval and start delay (40 seconds each unless
 * given). StartThread spawns a background thread that creates the timer, and each tick goes
 * through DoExecute, which sets the context, counts runs and calls Execute. StopExecutor stops the
 * thread and timer, disposes the database services, then calls the DoAfterStopExecutor hook.
 * Subclasses can also build a service factory once through RegisterServices and create database
 * services on demand.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using GARMEREL.Lib;
using GARMEREL.Lib.LoginAsService.IService;
using GARMEREL.Lib.Monitoring.Tracklog;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.TargetLog;
using static GARMEREL.Lib.Monitoring.Tracklog.SOLRITRATracklog;

namespace GARMEREL.Lib.Server
{
	public abstract class SOLRITRANotifyServerExecutor
	{
		/// <summary>
		/// Set by StartThread and cleared by StopThread; a non-null value is what prevents a second
		/// start.
		/// </summary>
		public Thread Thread;
		public TimeSpan poolingInterval { get; set; }
		public TimeSpan delay { get; set; }
		public SOLRITRAChartHistoryServer ChartHistoryServer { get; set; }
		/// <summary>
		/// Zero means no limit on runs, as DoExecute checks.
		/// </summary>
		public int NumeroExecucoes { get; private set; }
		/// <summary>
		/// Keeps the constructor's interval so GetPollingInterval can return it after RefreshTime
		/// has changed poolingInterval.
		/// </summary>
		private readonly TimeSpan _originalPollingInterval;
		protected Timer timer;
		protected CorporePrincipal context;
		protected IDbServices Dbs = null;
		protected string AliasName { get; set; }

		private string _className = null;
		protected string ClassName
		{
			get
			{
				if (string.IsNullOrEmpty(_className))
				{
					_className = GetClassName();
				}
				return _className;
			}
		}

		protected readonly string ServerName = string.Format("{0}:{1}", SOLRITRAEnvironmentUtils.MachineName, SOLRITRABroker.Params.Port);
		public abstract void Execute(object item);
		protected int _countExecucoes = 0;

		public SOLRITRANotifyServerExecutor(string aliasName)
		{
			context = GetPrincipal(aliasName);
			// Delay starts equal to the interval, so the first run comes one full interval after
			// start.
			_originalPollingInterval = poolingInterval = delay = TimeSpan.FromSeconds(40);
			AliasName = aliasName;
		}

		public SOLRITRANotifyServerExecutor(string aliasName, int numeroExecucoes) : this(aliasName)
		{
			this.NumeroExecucoes = numeroExecucoes;
		}

		public SOLRITRANotifyServerExecutor(string aliasName, int numeroExecucoes, double interval) : this(aliasName, numeroExecucoes)
		{
			// Replaces the 40-second default set by the chained constructor; the readonly field
			// may be assigned again here.
			_originalPollingInterval = poolingInterval = delay = TimeSpan.FromSeconds(interval);
			SOLRITRATracklog.Information(LogOption.Database_Query, RmLib.Lib.NotifyServer, "{ServerName} - O {TypeName} configurado para executar com pooling de {interval} segundos", ServerName, ClassName, interval);
		}

		public SOLRITRANotifyServerExecutor(string aliasName, int numeroExecucoes, double interval, int? delayBeforeStart, bool addRandomDelayBeforeStart = false) : this(aliasName, numeroExecucoes)
		{
			_originalPollingInterval = poolingInterval = delay = TimeSpan.FromSeconds(interval);
			if (delayBeforeStart.HasValue)
			{
				// Random.Next(n) returns 0 to n-1, so with delayBeforeStart 30 the extra is 0 to
				// 59 and the delay is 30 to 89 seconds.
				int dleayRandom = addRandomDelayBeforeStart ? new Random().Next(delayBeforeStart.Value * 2) : 0;      //RANDOM - Colocado para evitar que os serviços iniciem ao mesmo tempo
				delay = TimeSpan.FromSeconds(delayBeforeStart.Value + dleayRandom);
			}
			SOLRITRATracklog.Information(LogOption.Database_Query, RmLib.Lib.NotifyServer, "{ServerName} - O {TypeName} configurado para executar com um delay de {delay} e o tempo de pooling de {interval} segundos", ServerName, ClassName, delay, interval);
		}


		private CorporePrincipal GetPrincipal(string aliasName)
		{
			using (var module = SOLRITRABroker.CreateObject<IRMSLoginAsServiceModule>("SOLRITRALoginAsServiceModule"))
			{
				return module.ExecuteService(aliasName, "RMServices");
			}
		}

		public TimeSpan RefreshTime
		{
			get { return poolingInterval; }
			set
			{
				if (this.poolingInterval != value)
				{
					// Change reuses delay as the due time, so after a change the next run waits
					// the start delay again, not the new interval.
					timer?.Change(delay, value);
					this.poolingInterval = value;
					SOLRITRATracklog.Information(LogOption.Database_Query, RmLib.Lib.NotifyServer, "{ServerName} - O {TypeName} reconfigurado para executar com um delay de {delay} e o tempo de pooling de {interval} segundos", ServerName, ClassName, delay, value);
				}
			}
		}

		private void Start()
		{
			// The thread only creates the timer and ends; callbacks run on pool threads, and the
			// field keeps the timer referenced.
			timer = new Timer(DoExecute, null, delay, poolingInterval);
		}

		public void StartThread()
		{
			if (Thread == null)
			{
				Thread = new Thread(Start);
				Thread.IsBackground = true;
				Thread.Start();
			}
		}

		public void StopThread()
		{
			if (Thread != null)
			{
				try
				{
					Thread.Abort();
					Thread = null;
					timer?.Dispose();
					timer = null;
				}
				finally
				{
					// In finally so the database services are released even if stopping the thread
					// or timer throws.
					FinalizeDbs();
				}
			}
		}

		public void StopExecutor()
		{
			StopThread();

			DoAfterStopExecutor();
		}
		
		protected virtual void DoAfterStopExecutor()
		{
		}		

		protected virtual void DoExecute(object item)
		{
			try
			{
				// With NumeroExecucoes 3, ticks one to three run Execute and the fourth stops the
				// thread and timer.
				if (NumeroExecucoes == 0 || _countExecucoes < NumeroExecucoes)
				{
					_countExecucoes++;

					// Set on every tick because timer callbacks may run on a different pool thread
					// each time.
					SOLRITRAContextManager.SetContextData(context);
					SOLRITRATracklog.Verbose(LogOption.Database_Query, RmLib.Lib.NotifyServer, "{ServerName} - Iniciando a execução do {GetTypeName}.", ServerName, ClassName);
					Execute(item);
				}
				else
				{
					StopThread();
				}
			}
			catch (Exception ex)
			{
				// Logged without rethrowing, so the timer keeps firing after a failed run.
				SOLRITRATracklog.Warning(LogOption.Database_Query, RmLib.Lib.NotifyServer, "{ServerName} - Não foi possível executar Server Executor: {GetTypeName}.", ex, ServerName, ClassName);
			}
		}

		#region - Dependency Injection

		private SOLRITRAServiceFactory _serviceFactory = null;
		private readonly object _serviceFactoryLock = new object();

		/// <summary>
		/// Waits at most 500 ms for the lock and returns false if it isn't obtained or building
		/// throws. The field is rechecked inside the lock and assigned before DoLoadServices, so
		/// that hook can already call GetService.
		/// </summary>
		protected bool RegisterServices()
		{
			if (_serviceFactory != null)
				return true;

			try
			{
				bool lockTaken = false;

				try
				{
					Monitor.TryEnter(_serviceFactoryLock, 500, ref lockTaken);
					if (lockTaken)
					{
						if (_serviceFactory != null)
							return true;
						var serviceFactory = new SOLRITRAServiceFactory();
						var svcBuilder = new SOLRITRAServicesBuilder();
						DoAddServices(svcBuilder);
						serviceFactory.BuildServiceProvider(svcBuilder);
						_serviceFactory = serviceFactory;
						DoLoadServices();
						return true;
					}

				}
				finally
				{
					if (lockTaken)
						Monitor.Exit(_serviceFactoryLock);
				}
			}
			catch (Exception ex)
			{
				SOLRITRATracklog.Error(LogOption.Database_Query, RmLib.NotifyServer.NotifyServerExecution, "Erro ao registrar serviços! ", ex);
			}

			return false;
		}

		protected virtual void DoAddServices(IRMSServicesBuilder serviceBuilder)
		{
		}

		protected virtual void DoLoadServices()
		{
		}

		protected TService GetService<TService>() where TService: class
		{
			// Requires a successful RegisterServices first; otherwise _serviceFactory is null.
			return _serviceFactory.GetService<TService>();
		}

		#endregion
		
		protected void InitializeDbs()
		{
			// Keeps one instance until FinalizeDbs clears it.
			if (Dbs == null)
			{
				Dbs = DbAliasHelper.CreateDbServices(context);
			}
		}

		protected void FinalizeDbs()
		{
			Dbs?.Dispose();
			Dbs = null;
		}

		private string GetClassName()
		{
			// For a proxy type, the name of the class it wraps is reported instead.
			if (Castle.DynamicProxy.ProxyUtil.IsProxy(this))
				return this.GetType().BaseType.Name;

			return this.GetType().Name;
		}

		protected virtual TimeSpan GetPollingInterval()
		{
			return _originalPollingInterval;
		}

		public void ApplyPollingInterval()
		{
			// Goes through RefreshTime, so the timer is rescheduled only when the interval
			// actually differs.
			RefreshTime = GetPollingInterval();
		}
	}
}
