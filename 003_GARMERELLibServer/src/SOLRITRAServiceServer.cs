/*
 * Abstract base for a background server that keeps one database services object per alias and runs
 * a periodic monitor. NotifyRegister calls StartServer, which hooks domain-unload and process-exit
 * and fills the alias dictionary through an anonymous service login per alias. It then calls
 * DoStartServer, the global load, one load per alias, and finally starts the monitor timer.
 * NotifyLogin adds and loads one more entry for each new connection id. StopServer calls
 * DoStopServer, halts the timer, saves if Modified and unhooks the events. Loading, saving and
 * monitoring all run under the writer side of one shared lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using GARMEREL.Lib.Data;

namespace GARMEREL.Lib.Server
{
	/// <summary>
	/// Descrição resumida de SOLRITRAServiceServer.
	/// </summary>
    [SOLRITRAServerInfo("", "")]
	public abstract class SOLRITRAServiceServer : SOLRITRAServer, IRMSServiceServer, IRMSServerAutoRegister, IRMSServerNotifyLogin, IRMSServerNotifyRegister
	{
        /// <summary>
        /// Null until StartServer creates it; StopServer disables it and sets it back to null.
        /// </summary>
        private Timer _monitor = null;
        /// <summary>
        /// Held in writer mode around every DoLoadData, DoSaveData and DoMonitor call, so those
        /// hooks never run at the same time.
        /// </summary>
        private readonly ReaderWriterLock rwl = new ReaderWriterLock();

        /// <summary>
        /// Gives subclasses the same lock, so their own code can be serialized against the load,
        /// save and monitor hooks.
        /// </summary>
        protected ReaderWriterLock ServerLock
        {
            get { return rwl; }
        }

        /// <summary>
        /// StopServer disables whatever timer this field holds, so a timer assigned here replaces
        /// the one StartServer created.
        /// </summary>
        protected Timer Monitor
        {
            get { return _monitor; }
            set { _monitor = value; }
        }

        /// <summary>
        ///   Indica se um Server foi alterado por uma rotina e necessita ser salvo em disco.
        /// </summary>
        private bool _modified = false;
        /// <summary>
        /// SaveData calls DoSaveData only while this is true and then resets it, so a subclass must
        /// set it after changing state or the save at stop is skipped.
        /// </summary>
        protected bool Modified
        {
            get
            {
                return _modified;
            }
            set
            {
                _modified = value;
            }
        }

        public SOLRITRAServiceServer()
            : base()
		{
		}

		#region IRMSServerAutoRegister Members

		public void NotifyRegister()
		{
			StartServer();
		}

        public void NotifyUnregister()
        {
            StopServer();
        }

        /// <summary>
        /// Keyed by alias name in StartServer and by connection id in NotifyLogin, with default
        /// case-sensitive string keys; StartServer clears it before refilling it.
        /// </summary>
        private Dictionary<string, IDbServices> _dbsList = new Dictionary<string, IDbServices>();
        protected Dictionary<string, IDbServices> DBSList
        {
            get { return _dbsList; }
        }

        public void NotifyLogin(CorporePrincipal principal)
        {
            // A repeated connection id is ignored, so its database services are created and its
            // data loaded only once, and Add never sees a duplicate key.
            if(!this.DBSList.ContainsKey(principal.ConnectionId))
            {
                var lDbs = SOLRITRAFluentFactory.Current.DbServices(principal.DriverType, principal.ConnectionString);
                this.DBSList.Add(principal.ConnectionId, lDbs);
                Trace.WriteLine(GetType().Name + ": Novo Alias adicionado " + principal.ConnectionId);
                LoadData(principal.ConnectionId, lDbs);
            }
        }
        #endregion

        /// <summary>
        ///   Quantidade de milissegundos entre cada execução da rotina monitora do Server.
        /// </summary>
        /// <returns></returns>
        protected virtual int GetMonitorInterval()
        {
            // Period of the monitor timer; the first DoMonitor call still comes 1000 ms after
            // StartServer creates the timer.
            return 2000;
        }

        /// <summary>
        /// Returns null when the server type lacks the anonymous-login attribute, when the login
        /// yields no principal, or when anything throws, which is logged; StartServer skips the
        /// alias on null.
        /// </summary>
        protected IDbServices GetDBS(DbAlias dba)
        {
            try
            {
                SOLRITRALoginAnonimo lAttribute = SOLRITRALoginAnonimo.GetInstanceAttribute(GetType());
                if(lAttribute == null)
                {
                    Trace.WriteLine("Login anônimo não executado porque server NÃO está marcado com ServiceId");
                    return null;
                }

                CorporePrincipal lPrincipal;
                using(GARMEREL.Lib.LoginAsService.IService.IRMSLoginAsServiceModule lModule = SOLRITRABroker.CreateObject<GARMEREL.Lib.LoginAsService.IService.IRMSLoginAsServiceModule>("SOLRITRALoginAsServiceModule"))
                {
                    lPrincipal = lModule.ExecuteService(dba.Alias, lAttribute.ServiceId);
                }

                if(lPrincipal != null)
                {
                    var lDbs = SOLRITRAFluentFactory.Current.DbServices(lPrincipal.DriverType, lPrincipal.ConnectionString);
                    return lDbs;
                }
            }
            catch(Exception e1)
            {
                string exceptionText = SOLRITRAException.GetExceptionText(e1);
                Trace.WriteLine("Erro ao inicializar alias " + dba.Alias + " para server " + GetType().Name + " - " + exceptionText);
            }
            return null;
        }

        public void StartServer()
        {
            Trace.WriteLine("Iniciando Server " + GetType().Name);
            //Registra os eventos que indicam finalização.
            AppDomain.CurrentDomain.DomainUnload += new EventHandler(CurrentDomain_DomainUnload);
            // Both handlers call StopServer, so the server is stopped at shutdown even if
            // NotifyUnregister never runs.
            AppDomain.CurrentDomain.ProcessExit += new EventHandler(CurrentDomain_ProcessExit);

            try
            {
                _dbsList.Clear();

                SOLRITRALoginServer lLoginServer = new SOLRITRALoginServer();
                // On a slave broker only the slave alias is served; otherwise every alias known to
                // the login server is considered.
                DbAlias[] lAliasList = SOLRITRABroker.IsSlave ? new DbAlias[] { lLoginServer.GetDbAlias(SOLRITRABroker.SlaveAlias) } : lLoginServer.GetDbAlias();

                foreach(DbAlias da in lAliasList)
                {
                    if(da.RunService)
                    {
                        var lDbs = GetDBS(da);
                        if (lDbs != null)
                            _dbsList.Add(da.Alias, lDbs);
                    }
                }
            }
            catch(Exception e1)
            {
                // A failure here ends the loop early, but startup still goes on with the aliases
                // already added.
                string exceptionText = SOLRITRAException.GetExceptionText(e1);
                Trace.WriteLine("Erro ao processar lista de Alias para server " + GetType().Name + " - " + exceptionText);
            }

            Trace.WriteLine(" ");
            Trace.WriteLine(String.Format(Properties.Resources.SLibValidSSIniciando, DateTime.Now.ToShortTimeString(), GetType().Name));
            Trace.WriteLine(GetType().Name + ": Iniciando Server");

            // Data is loaded before the timer exists, so the first DoMonitor call always sees
            // loaded data.
            DoStartServer();
            LoadData();

            foreach(KeyValuePair<string, IDbServices> kpAliasDbs in DBSList)
                LoadData(kpAliasDbs.Key, kpAliasDbs.Value);

            // Callbacks run on thread-pool threads; if DoMonitor outlasts the interval, later
            // callbacks wait on the writer lock.
            _monitor = new Timer(new TimerCallback(ExecuteMonitor), null, 1000, GetMonitorInterval());

        }

		public void StopServer()
		{
            DoStopServer();

            Trace.WriteLine(" ");
            Trace.WriteLine(String.Format(Properties.Resources.SLibValidSSParando, DateTime.Now.ToShortTimeString(), GetType().Name));

            if(_monitor != null)
            {
                // Both values are -1, which disables further callbacks; a callback already running
                // finishes, and SaveData's writer lock waits for it.
                _monitor.Change(-1, -1);
                _monitor = null;
            }

            SaveData();

            //Cancela a escuta dos eventos que indicam finalização.
            AppDomain.CurrentDomain.DomainUnload -= new EventHandler(CurrentDomain_DomainUnload);
            // Removal works with new delegate instances because delegates compare equal by target
            // and method.
            AppDomain.CurrentDomain.ProcessExit -= new EventHandler(CurrentDomain_ProcessExit);

		}

        private void CurrentDomain_ProcessExit(object sender, EventArgs e)
        {
            StopServer();
        }
        
        private void CurrentDomain_DomainUnload(object sender, EventArgs e)
        {
            StopServer();
        }

        /// <summary>
        ///   Gerencia as rotinas de alteração ou salvamento de um server.
        /// </summary>
        /// <param name="state"></param>
		private void ExecuteMonitor(object state)
		{
            // A timeout of -1 waits for the lock without limit.
            rwl.AcquireWriterLock(-1);
			try
			{
                DoMonitor(state);
			}
			finally
			{
                rwl.ReleaseWriterLock();
			}
		}

        /// <summary>
        /// Exceptions from DoLoadData are written to the trace and swallowed, so a failed load does
        /// not stop startup or login.
        /// </summary>
        protected void LoadData()
        {
            rwl.AcquireWriterLock(-1);
            try
            {
                DoLoadData();
            }
            catch(Exception e1)
            {
                Trace.WriteLine(SOLRITRAException.GetExceptionText(e1));
            }
            finally
            {
                rwl.ReleaseWriterLock();
            }
        }

        protected void LoadData(string aliasName, IDbServices dbs)
        {
            rwl.AcquireWriterLock(-1);
            try
            {
                DoLoadData(aliasName, dbs);
            }
            catch(Exception e1)
            {
                Trace.WriteLine(SOLRITRAException.GetExceptionText(e1));
            }
            finally
            {
                rwl.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Exceptions from DoSaveData are not caught here; they reach the caller, and the flag
        /// stays true so a later SaveData tries again.
        /// </summary>
        protected void SaveData()
        {
            rwl.AcquireWriterLock(-1);
			try
			{
                if(this._modified)
                {
                    this.DoSaveData();
                    this._modified = false;
                }
			}
			finally
			{
                rwl.ReleaseWriterLock();
			}
        }

        /// <summary>
        ///   Carrega dados para um alias específico.
        /// </summary>
        /// <param name="aliasName"></param>
        /// <param name="dbs"></param>
        protected virtual void DoLoadData(string aliasName, IDbServices dbs)
        {
        }

        /// <summary>
        ///   Carrega os dados.
        /// </summary>
        protected virtual void DoLoadData()
        {
        }

        /// <summary>
        ///   Salva os dados.
        /// </summary>
        protected virtual void DoSaveData()
        {
        }

        /// <summary>
        /// Runs on the timer thread under the writer lock, with a null state.
        /// </summary>
        protected virtual void DoMonitor(object state)
        {
        }

        /// <summary>
        /// Called from StartServer after the alias dictionary is built and before any load, outside
        /// the lock.
        /// </summary>
        protected virtual void DoStartServer()
        {
        }

        protected virtual void DoStopServer()
        {
        }

        protected virtual void DoStopByDbs(IDbServices dbs)
        {
        }
    }
}
