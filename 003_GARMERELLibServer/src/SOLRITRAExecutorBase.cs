/*
 * Runs a subclass's InternalExecute periodically on a System.Threading.Timer under a service login
 * principal captured at construction. The constructor logs in through LoadContext and keeps the
 * resulting principal, which each timer tick reapplies before running. Start replaces any existing
 * timer with one that fires immediately and then every interval. A failed run is handed to
 * ExecuteOnException and then stops the timer, after which CheckExecutor reports Error until Start
 * is called again.
 */
using System;
using System.Threading;

namespace GARMEREL.Lib.Server
{
	public abstract class SOLRITRAExecutorBase
	{
		private readonly int poolingInterval;
		private readonly string aliasName;
		private Timer timer;
		private bool internalExecution;
		private readonly CorporePrincipal principal;


		protected abstract void ExecuteOnException(Exception exception);
		protected abstract void InternalExecute();

		protected SOLRITRAExecutorBase(string aliasName, int poolingInterval)
		{
			// LoadContext must run first, because the next line reads back the principal that the
			// base LoadContext stores in the context manager.
			LoadContext(aliasName);
			this.principal = SOLRITRAContextManager.GetContextData(); // o login de serviço vale para cada execução do timer (o Mono não leva o contexto à thread dele)
			// The argument is in minutes and the timer needs milliseconds, so 5 becomes 5 * 60 *
			// 1000 = 300000.
			this.poolingInterval = (poolingInterval * 60 * 1000);
			this.aliasName = aliasName;

		}

		protected virtual void LoadContext(string aliasName)
		{
			LoginAsService.IService.IRMSLoginAsServiceModule loginModule = SOLRITRABroker.CreateObject<LoginAsService.IService.IRMSLoginAsServiceModule>("SOLRITRALoginAsServiceModule");
			try
			{
				CorporePrincipal principal = loginModule.ExecuteService(aliasName, @"RMServices");
				SOLRITRAContextManager.SetContextData(principal);
			}
			finally
			{
				if (loginModule != null)
					loginModule.Dispose();
			}
		}

		public virtual void Start()
		{
			// Any running timer is disposed first; errors from Stop are only written to Trace, so
			// Start always goes on to create the new timer.
			if (this.InExecution())
				this.InternalStop();
			//
			//caso existir algum _serviceExecutor anterior, ja o parou na rotina anterior, InternalStop()
			timer = new Timer(TryExecute, null, 0, poolingInterval);
		}

		private void InternalStop()
		{
			try
			{
				this.Stop();
			}
			catch (Exception aException)
			{
				System.Diagnostics.Trace.WriteLine(@"Erro ao parar serviço " + this.GetType().Name + ". Exception: " + aException.Message);
			}
		}

		public virtual void Stop()
		{
			if (this.timer != null)
			{
				this.timer.Dispose();
				this.timer = null;
			}
		}

		private void TryExecute(object callBack)
		{
			// A tick that arrives while the previous run is still flagged as running does nothing.
			if (this.internalExecution)
				return;

			const int MemoryUsed = 90; //90%

			try
			{
				try
				{
					this.internalExecution = true;
					SOLRITRAContextManager.SetContextData(this.principal);
					this.InternalExecute();
				}
				catch (Exception aException)
				{
					try
					{
						this.ExecuteOnException(aException);
					}
					catch (Exception otherException)
					{
						System.Diagnostics.Trace.WriteLine(@"Erro ao tratar exceção " + this.GetType().Name + ". Exception: " + otherException.Message);
					}
					finally
					{
						// After any failure the timer is disposed, so nothing runs again until
						// Start is called.
						InternalStop();
					}
				}
			}
			finally
			{
				this.internalExecution = false;
				// Runs after every tick that passed the guard, whether it succeeded or failed,
				// with a 90 percent memory threshold.
				SOLRITRAMemoryManager.ReleaseUnusedMemory(shrinkWorkingSet: false, maxMemoryUsed: MemoryUsed);
			}

		}

		public virtual CheckResult CheckExecutor()
		{
			CheckResult lRetorno = new CheckResult();
			lRetorno.Status = ServiceStatus.Started;

			// The timer exists only between Start and Stop or a failed run, so its absence means
			// the executor is no longer scheduled.
			if( !InExecution())
				lRetorno.Status = ServiceStatus.Error;
			return lRetorno;
		}
		
		private bool InExecution()
		{
			return this.timer != null;
		}
	}
}
