/*
 * Base class for server-side objects that set up their state lazily on first use. InitServer
 * restores the caller's principal from context and checks authentication. It then opens an
 * IDbServices connection when none was injected, resolves locale and currency through a
 * database-isolated cache, and raises the static ServerInitialized event. Last, it validates a
 * login checksum and tags the connection for auditing. Facades, modules and child servers are
 * built by factory helpers that give them this server's DBS and, when server logging is
 * configured, wrap them in Castle interceptor proxies. Dispose releases the connection only if
 * this instance created it, then disposes other disposable fields by reflection; the static locale
 * and audit caches are shared by all instances.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Text;
using System.Threading;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Castle.DynamicProxy;
using GARMEREL.Lib.Server.CrcBase;
using GARMEREL.Lib.Cache;
using GARMEREL.Lib.Utils;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Data.SqlClient;

using System.Security.Claims;

using GARMEREL.Lib.Data;

using GARMEREL.Lib;
using GARMEREL.Lib.Monitoring.Tracklog;

using GARMEREL.Lib.GParams;
using GARMEREL.Lib.Server.Properties;

using GARMEREL.Lib.ConfigOptions;
using GARMEREL.Lib.TargetLog;
using GARMEREL.Lib.LoginAsService.IService;
using GARMEREL.Lib.Update;
using GARMEREL.Lib.Server.FieldLevelSecurity;


namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// The DataMember-marked members below, such as the initialization flags, DBS and
    /// WorkflowModule, form this type's serialized data contract.
    /// </summary>
    [SOLRITRAServerInfo("", "G")]
    [DataContractAttribute(Namespace = "http://www.valrelin.com/")]
    public class SOLRITRAServer : IRMSServer, IDisposable
    {
        /// <summary>
        /// Modo de instância padrão do servidor (ver <see cref="SOLRITRAServerInfoAttribute"/>).
        /// </summary>
        public const int INSTANCEMODE_SINGLESTANDARD = SOLRITRAServerInfoAttribute.INSTANCEMODE_SINGLESTANDARD;

        //#12 Inclusão de propriedade virtual para controle do Isolation level de base
        /// <summary>
        /// Controla o nível de isolaçao da transacao
        /// </summary>
        protected virtual RMSDBIsolationLevel DefaultIsolationLevel
        {
            // Read committed is the baseline; InitServer calls ChangeIsolationLevel only when an
            // override returns ISOLATION_READ_UNCOMMITTED, so any other value leaves the
            // connection's isolation untouched.
            get { return RMSDBIsolationLevel.ISOLATION_READ_COMMITTED; }
        }

        /// <summary>
        /// define se a conexão deverá ser em modo somente leitura - por default retorna false
        /// </summary>
        protected virtual bool ApplicationIntentReadOnly
        {
            // Overriding this to true asks InitDbServices to set ApplicationIntent to ReadOnly for
            // the SQL driver, and only when the OPT_CLIENT_ENABLE_READ_ONLY_CONNECTION option,
            // which defaults to true, also allows it.
            get { return false; }
        }


        /// <summary>
        /// Guards InitServer so its steps run once; it is set only after every step succeeds, so a
        /// throw leaves it false and the next call retries from the start.
        /// </summary>
        [DataMember]
        private bool _initialized = false;
        /// <summary>
        /// True only when InitDbServices built _dbs; the DBS setter clears it, so a connection
        /// handed in from outside is not disposed by CleanUpInstance.
        /// </summary>
        [DataMember]
        private bool _dbsCreated = false;
        /// <summary>
        /// Built once by RegisterServices and read by GetService.
        /// </summary>
        private SOLRITRAServiceFactory _serviceFactory = null;

        private IDbServices _dbs = null;
        /// <summary>
        /// Filled lazily by the AutoInc property and released in CleanUpInstance.
        /// </summary>
        private IRMSAutoInc _autoInc = null;
        private IRMSSecurityUtilsMod _securityUtilsMod = null;
        /// <summary>
        /// Fornece propriedades e métodos que te permitem implementar toda a logica por tras da segurança em
        /// nivel de campo. 
        /// </summary>
        protected IRMSFieldLevelSecurityModule ll = null;
        
        //Armazena a instância de IRMSWorkflowExecModule, a qual realizará a passagem de eventos para AutoSolutions
        [DataMember]
        private IRMSWorkflowExecModule _workflowModule = null;

        /// <summary>
        /// Set before the creation attempt in WorkflowModule so a failed creation is not retried.
        /// </summary>
        [DataMember]
        private bool _workflowModuleCreated = false;
        //Armazena o nome da classe em uso
        private string _serverName = string.Empty;
        //#16: compartilhar cache de variaveis locais (pais e simbolomoeda) da seção de código GetLogAuditoriaData
        private static IRMSCacheService LogAuditoriaCache = CacheService.CreateTimedCache(typeof(SOLRITRAServer), "LogAuditoriaCache", TimeSpan.FromMinutes(10));
        /// <summary>
        /// Holds one CultureBean per database, keyed by GetDbsId, for 15 minutes; GetLocale locks
        /// it around the lookup-and-fill.
        /// </summary>
        private static IRMSCacheService LocaleCache = CacheService.CreateTimedCache(typeof(SOLRITRALocaleModule), "LocaleCache", new TimeSpan(0, 15, 0), true, CacheIsolation.IsolatedByDataBase, true);
        #region Constructors
        /// <summary>
        /// Does no work; connection, locale and security setup are deferred to InitServer.
        /// </summary>
        public SOLRITRAServer()
        {
        }

        #endregion

        /// <summary>
        /// Método responsável pela verificação de instância entre objetos
        /// </summary>
        /// <param name="type">Tipo a ser comparado</param>
        /// <returns>TRUE -> Igual; FALSE -> Se Contrário</returns>
        public bool Implements(Type type)
        {
            // True when the runtime type equals type or derives from it, or, for an interface,
            // implements one found by its simple name; a proxy subclass therefore still matches
            // its server class.
            return (GetType() == type || GetType().IsSubclassOf(type)) || (type.IsInterface && GetType().GetInterface(type.Name) != null);
        }


        /// <summary>
        /// Verifica se o servidor esta disponivel para os clientes
        /// </summary>
        /// <returns></returns>
        public bool CheckServiceActivity()
        {
            // Returns true whenever the call reaches the server; no other state is checked.
            return true;
        }


        protected T CreateFacade<T>() where T: SOLRITRAFacade
        {
            // Comes from the broker container when interception is enabled, otherwise from the
            // parameterless constructor.
            T result = (SOLRITRABrokerContainer.IsInterceptionEnabled) ? SOLRITRABrokerContainer.CreateObject<T>() : Activator.CreateInstance<T>();

            // DBS is set on the bare instance before any proxy wrapping.
            result.SetDbServices(DBS);

            // Castle Interceptor
            result = SOLRITRALogConfig.ServerConfigurationExists ?
                SOLRITRAInterceptorTypedFactory.CreateClassProxy(result, new SOLRITRABasicServerInterceptor()) : result;

            // Set again on the object actually returned, so callers get DBS assigned whether or
            // not it was wrapped in a proxy.
            result.SetDbServices(DBS);

            return result;
        }

        protected virtual T CreateModule<T>() where T: SOLRITRAModule
        {
            // Unlike CreateFacade, no interceptor proxy is added here; only DBS is assigned, and
            // subclasses may override the whole step.
            T result = (SOLRITRABrokerContainer.IsInterceptionEnabled) ? SOLRITRABrokerContainer.CreateObject<T>() : Activator.CreateInstance<T>();
            ((T)result).SetDbServices(DBS);
            return result;
        }

        protected virtual T CreateServer<T>(string serverID) where T: IRMSServer
        {
            T result = SOLRITRABroker.CreateServer<T>(serverID);
            SOLRITRAServer solritraServer;
            if (((result != null) && ((solritraServer = result as SOLRITRAServer) != null)))
            {
                // Assigning through the DBS property clears the child's _dbsCreated flag, so the
                // child shares this connection without disposing it; results that are not
                // SOLRITRAServer get no connection.
                solritraServer.DBS = DBS;
            }
            return (T)result;
        }

        protected T CreateModule<T>(string typeId) where T: IRMSModule
        {
            // Resolved by broker type id. When server logging is configured, an interface T gets
            // an interface proxy, while a class T is wrapped as a SOLRITRAModule class proxy and
            // cast back.
            var result = SOLRITRABroker.CreateObject<T>(typeId);
            result.SetDbServices(DBS);
            if (SOLRITRALogConfig.ServerConfigurationExists)
            {
                Type actualType = typeof(T);
                if (actualType.IsInterface)
                {
                    result = SOLRITRAInterceptorTypedFactory.CreateIRMSModuleProxy(result, new SOLRITRABasicServerInterceptor());
                }
                else
                {
                    SOLRITRAModule a = (SOLRITRAModule)(object)result;
                    a = SOLRITRAInterceptorTypedFactory.CreateClassProxy<SOLRITRAModule>(a, new SOLRITRABasicServerInterceptor());
                    result = (T)(object)a;
                }

            }

            // Repeated on the possibly proxied result, so the returned object has DBS whichever
            // branch ran.
            result.SetDbServices(DBS);

            return result;
        }

        /// <summary>
        ///     Chave a ser criada: DATABASE+SERVIDOR+GeneratorName
        /// </summary>
        [DataMember] protected internal IRMSAutoInc AutoInc
        {
            get
            {
                // Created on first read from whatever DBS holds at that moment, and reused until
                // CleanUpInstance clears it.
                if (_autoInc == null)
                    _autoInc = SOLRITRAAutoInc.CreateSOLRITRAAutoInc(DBS);
                return _autoInc;
            }
            private set { _autoInc = value; }
        }

        /// <summary>
        /// Static, so handlers hear from every server instance that reaches this point in
        /// InitServer; the sender is the server itself.
        /// </summary>
        public static event EventHandler ServerInitialized;

        #region Implementas a interface IDisposable

        //Implementa a interface IDisposable, evitando declaração de destrutor, mas usando sua implementação
        public virtual void Dispose()
        {
            // Waits up to 5000 ms for the instance lock; if another thread still holds it then,
            // cleanup is skipped and nothing is released.
            if (Monitor.TryEnter(this, 5000))
            {
                try
                {
                    //Necessário verificar a limpeza inclusive de shell.
                    CleanUpInstance();
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }
        }

        //Esse método faz a liberação dos recursos gerenciáveis do server e chamada do ServerDispose,
        //que fará a liberação dos campos do Server, caso estejam declarados corretamente.
        protected void CleanUpInstance()
        {
            // Disposes the connection only when this instance created it, so a DBS shared by a
            // parent server stays open for its owner.
            if (_dbs != null && _dbsCreated)
            {
                _dbs.Dispose();
                _dbs = null;
            }
            // The AutoInc object is disposed through IDisposable and the field cleared, so a later
            // read of AutoInc creates a fresh one.
            if (_autoInc != null)
            {
                ((IDisposable)_autoInc).Dispose();
                _autoInc = null;
            }

            // Runs last, so fields already nulled above are skipped, and it also reaches
            // disposable fields a subclass declares.
            DisposeServerFields(this);
        }

        /// <summary>
        /// Utiliza reflection para procurar os campos do server que tem sua implementação na interface IDisposable
        /// </summary>
        /// <param name="obj">Objeto que está sendo liberado</param>
        public static void DisposeServerFields(object obj)
        {
            try
            {
                // GetFields on the runtime type returns its own fields plus inherited public or
                // protected ones, but not private fields of base classes, so a subclass's call
                // does not see this class's private fields.
                FieldInfo[] fields = obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

                foreach (FieldInfo campo in fields)
                {
                    // Matching is by the field's declared type, so a disposable object held in a
                    // field typed as object is not disposed.
                    if (campo.FieldType.GetInterface("IDisposable") != null)
                    {
                        IDisposable campoDisposable = (IDisposable)campo.GetValue(obj);

                        // Skipping a field that refers to obj itself avoids re-entering the same
                        // Dispose.
                        if (campoDisposable != null && campoDisposable != obj)
                        {
                            campoDisposable.Dispose();
                            // Clearing the field after disposal keeps a second pass from disposing
                            // the same object twice.
                            campo.SetValue(obj, null);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception ends the loop early; the remaining fields are left as they are and
                // only the type name and message are traced.
                Trace.WriteLine("Erro ao tentar liberar os fields do server: " + obj.GetType().Name);
                Trace.WriteLine("Erro: " + e.Message);
            }
        }

        #endregion

        protected void InitDbServices(string driverName, string connectionString)
        {
            var hostname = SOLRITRAContextManager.Principal.HostName;

            // Connection string changes apply only to the SQL driver, matched case-insensitively
            // against its full name.
            if (String.Compare(driverName, "GARMEREL.Lib.Data.SqlDriver", true) == 0)
            {
                SqlConnectionStringBuilder resultCsb = new SqlConnectionStringBuilder(connectionString);

                if (ApplicationIntentReadOnly && GARMEREL.Lib.ConfigOptions.Settings.Default.GetValue<bool>(RMSCONFIGOPTIONSENUM.OPT_CLIENT_ENABLE_READ_ONLY_CONNECTION, true))
                    resultCsb.ApplicationIntent = ApplicationIntent.ReadOnly;

                // When the string names no workstation, the principal's host name is filled in so
                // the database session identifies the client machine.
                if (string.IsNullOrEmpty(resultCsb.WorkstationID))
                {
                    resultCsb.WorkstationID = hostname;
                    connectionString = resultCsb.ConnectionString;
                }
            }

            //#31158 - Sincronização de IDbServices entre Client e Server
            _dbs = SOLRITRAFluentFactory.Current.DbServices(driverName, connectionString, this.GetType().Name, ((ClaimsPrincipal)SOLRITRAContextManager.Principal).Identity.Name);
            // _dbsCreated becomes true only after opening the connection and registering services
            // both succeed.
            _dbs.OpenConnection();
            RegisterServices();
            _dbsCreated = true;
        }

        protected virtual void RegisterServices()
        {
            // Runs once per instance and only from InitDbServices: subclasses add registrations in
            // DoAddServices, the provider is built, then DoLoadServices runs against it.
            if (_serviceFactory == null)
            {
                _serviceFactory = new SOLRITRAServiceFactory();
                SOLRITRAServicesBuilder builder = new SOLRITRAServicesBuilder();
                DoAddServices(builder);
                _serviceFactory.BuildServiceProvider(builder);
                DoLoadServices();
            }
        }

        /// <summary>
        /// Hook for subclasses to add registrations; empty by default.
        /// </summary>
        protected virtual void DoAddServices(IRMSServicesBuilder serviceBuilder)
        {
        }

        /// <summary>
        /// Runs after the provider is built, so resolving services inside it is allowed.
        /// </summary>
        protected virtual void DoLoadServices()
        {
        }

        protected TService GetService<TService>() where TService:class
        {
            // Needs RegisterServices to have run first. A server whose DBS was injected never
            // passes through InitDbServices, so _serviceFactory stays null there unless services
            // are registered some other way.
            return _serviceFactory.GetService<TService>();
        }


        protected virtual void InitServer()
        {
            if (_initialized)
                return;

            // Refuses to initialize while an update is in progress, before touching the context or
            // the database.
            if (SOLRITRAUpdateClient.IsUpdating)
                throw new SOLRITRAValidateException(Resources.SLibErroUpdating);

            //Client e Server separados, busca no CallContext e Thread, verifica se possui dados no contexto na thread atual e 
            //cria o SOLRITRAContextManager.Principal
            //Client e Server juntos, simplesmente pega os dados do separados na hora da consulta
            SOLRITRAContextManager.Principal = SOLRITRAContextManager.GetContextData();

            //Verifica se esta logado
            if (!SOLRITRAContextManager.IsAuthenticated())
                throw new ApplicationException(
                    string.Format(GARMEREL.Lib.Server.Properties.Resources.SLibValidUsuarioNaoEstaAutenticado,
                        GetType().Name));

            // A DBS injected by a parent server or through EligibleTransaction is reused;
            // otherwise the connection comes from the driver type and connection string carried by
            // the principal.
            if (this.DBS == null)
                InitDbServices(SOLRITRAContextManager.Principal.DriverType, SOLRITRAContextManager.Principal.ConnectionString);

            // Locale and currency must be stored on the principal before the next lines read them
            // back for SetCulture.
            UpdateLocale();
            var localeId = SOLRITRAContextManager.Principal.LocaleId;
            var currencySymbol = SOLRITRAContextManager.Principal.CurrencySymbol;
            SOLRITRACulture.SetCulture(localeId, currencySymbol);
            // The event fires before ValidateCRC, so handlers run even when the checksum check
            // then throws.
            CallServerInitialized();
            ValidateCRC();

            SetInfoLogAuditoria();

            //#12 Inclusão de propriedade virtual para controle do Isolation level de base
            if (DefaultIsolationLevel == RMSDBIsolationLevel.ISOLATION_READ_UNCOMMITTED)
                DBS.ChangeIsolationLevel(DefaultIsolationLevel);

            _initialized = true;
        }


        protected SOLRITRAServerLogItem CreateServerLogItem(string serverOperation, object result, bool pushImmediatly)
        {
            // Returns a blank item when server logging is not configured, the filled item when
            // pushImmediatly is false, and null once the item has been pushed.
            if (!SOLRITRALogConfig.ServerConfigurationExists)
                return new SOLRITRAServerLogItem();

            var serverItem = SOLRITRAServerLogItem.Factory(false);

            serverItem.ServerName = GetType().Name;
            serverItem.ServerOperation = serverOperation;
            serverItem.TargetType = GetType().FullName;

            if (DBS != null && DBS.Connection != null)
                serverItem.DatabaseName = DBS.Connection.Database + DBS.Connection.DataSource;

            SetLogContext(serverItem);

            serverItem.ResultData = SOLRITRAServerLogItemHelper.GetResult(result);

            if (pushImmediatly)
            {
                SOLRITRAServerLogItemHelper.PushLog(serverItem);
                return null;
            }

            return serverItem;
        }

        protected SOLRITRAServerLogItem CreateServerLogItem(string serverOperation, TimeSpan elapsed, object result, bool pushImmediatly)
        {
            if (!SOLRITRALogConfig.ServerConfigurationExists)
                return new SOLRITRAServerLogItem();

            // Built through the other overload without pushing, then given the elapsed time;
            // result data and log context are set again on the same item.
            var serverItem = CreateServerLogItem(serverOperation, result, false);
            serverItem.Elapsed = elapsed;
            serverItem.ResultData = SOLRITRAServerLogItemHelper.GetResult(result);

            SetLogContext(serverItem);

            if (pushImmediatly)
            {
                SOLRITRAServerLogItemHelper.PushLog(serverItem);
                return null;
            }

            return serverItem;
        }

        private void SetLogContext(SOLRITRAServerLogItem serverItem)
        {
            // Only data servers with a context, and only when running on the server side, add
            // environment and context text.
            if (this is IRMSDataServer)
            {
                var svr = (IRMSDataServer)this;
                if (svr.Context != null && SOLRITRABroker.InServerSide())
                {
                    serverItem.EnvironmentRM = svr.Context.Environment;
                    serverItem.Context = svr.Context.ToString();
                }
            }
        }

        protected void CallServerInitialized()
        {
            ServerInitialized?.Invoke(this, EventArgs.Empty);
        }

        private void ValidateCRC()
        {
            // só faz sentido verificarmos a integridade em tempo de Execucao, pois uma segunda vez em Compilacao seria algo inutil, haja visto que nesse momento já teria sido feito em Execução
            if (DBS != null && DBS.GetType() != typeof(DbServices))
                return;

            // Skipped when DBS is set and its runtime type is not exactly DbServices, which
            // includes subclasses; a null DBS still goes through the check.
            SOLRITRACalcCRCLogin calcCrcLogin = new SOLRITRACalcCRCLogin();

            // The checked input is the login name followed by the lowercased connection string,
            // compared with the Crc value carried by the principal using seed 7973.
            string inputLogin = SOLRITRAContextManager.Principal.Identity.Name + SOLRITRAContextManager.Principal.ConnectionString.ToLower();

            if (!calcCrcLogin.CheckCRC(inputLogin, SOLRITRAContextManager.Principal.Crc, 7973))
            {
                SOLRITRATracklog.Warning(
                    GARMEREL.Lib.Monitoring.Tracklog.LogOption.ALL,
                    RmLib.Lib.Host,
                    @"Operação ilegal detectada. Os parâmetros de conexão foram corrompidos!
          Ou você pode estar sofrendo algum tipo de ataque.");

                // A mismatch is logged as a warning and then raised as a FATAL exception, which
                // stops InitServer before _initialized is set.
                throw new SOLRITRAApplicationException(GARMEREL.Lib.Server.Properties.Resources.SLibValidCarteirinha,
                    SOLRITRAExceptionLevel.FATAL);
            }
        }


        private void UpdateLocale()
        {
            string localeId, currencySymbol;
            // Uses the obsolete instance GetLocale rather than GetLocaleModule.
            GetLocale(DBS, out localeId, out currencySymbol);

            SOLRITRAContextManager.Principal.LocaleId = localeId;
            SOLRITRAContextManager.Principal.CurrencySymbol = currencySymbol;
        }

        protected static void GetLocaleModule(IDbServices dbs, out string localeId, out string currencySymbol)
        {
            // Delegates to the broker's locale module and disposes the module after the call.
            using (IRMSLocaleModule module = SOLRITRABroker.CreateObject<IRMSLocaleModule>("SOLRITRALocaleModule"))
                module.GetLocale(dbs, out localeId, out currencySymbol);
        }

        [Obsolete(
            @"Método obsoleto. Favor utilizar o método GetLocaleModule(IDbServices dbs, out string localeId, out string currencySymbol)",
            false)]
        public void GetLocale(IDbServices dbs, out string localeId, out string currencySymbol)
        {
            try
            {
                // These defaults survive whenever the parameters leave the country empty.
                localeId = "BRA";
                currencySymbol = "R$";

                CultureBean defaultCultureBean = new CultureBean(currencySymbol, localeId);

                // Opened here and closed in the finally block whether the lookup succeeds or
                // fails.
                dbs.OpenConnection();
                try
                {
                    string cacheKey = GetDbsId(dbs);

                    // The lock makes the contains-then-fill sequence atomic, so concurrent servers
                    // on the same database read the parameters only once per cache period.
                    lock (LocaleCache)
                    {
                        if (LocaleCache.Contains<CultureBean>(cacheKey))
                        {
                            defaultCultureBean = LocaleCache.Get<CultureBean>(cacheKey);
                        }
                        else
                        {
                            using (var infCCusto = new DataSet())
                            {
                                var gParams = SOLRITRABroker.CreateObject<IGParamsModule>("GPARAMSModule");
                                gParams.SetDbServices(dbs);
                                if (!string.IsNullOrEmpty(SOLRITRAConvert.ToString(gParams.CachedGParams.Pais, string.Empty)))
                                {
                                    localeId = gParams.CachedGParams.Pais;
                                }
                                if (!string.IsNullOrEmpty(SOLRITRAConvert.ToString(gParams.CachedGParams.Simbolomoeda,
                                        string.Empty)))
                                {
                                    currencySymbol = gParams.CachedGParams.Simbolomoeda;
                                }
                                else
                                {
                                    // Example: Pais "PTG" with an empty Simbolomoeda yields PTG
                                    // and EUR; an empty Pais with an empty symbol keeps BRA and
                                    // yields R$.
                                    currencySymbol = localeId == "PTG" ? "EUR" : "R$";
                                }
                            }

                            defaultCultureBean = new CultureBean(currencySymbol, localeId);
                            LocaleCache.Put(cacheKey, defaultCultureBean);
                        }
                    }
                }
                finally
                {
                    // The out values are taken from the bean, so a cache hit replaces the defaults
                    // set above.
                    localeId = defaultCultureBean.LocaleID;
                    currencySymbol = defaultCultureBean.CurrencySymbol;
                    dbs.CloseConnection();
                }
            }
            catch (Exception e)
            {
                // Any failure, including connection errors, is traced and rethrown as an
                // ApplicationException wrapping the original.
                string msgError =
                    string.Format(GARMEREL.Lib.Server.Properties.Resources.SLibErroExecGetLocale,
                        SOLRITRAException.GetExceptionText(e));
                Trace.WriteLine(string.Format(msgError));

                throw new ApplicationException(msgError, e);
            }
        }

        private static string GetDbsId(IDbServices dbs)
        {
            // Key is database, "@", data source, e.g. "Sales@srv01"; the connection object must be
            // non-null.
            return dbs.Connection.Database + @"@" + dbs.Connection.DataSource;
        }

        public static String GetLogAuditoriaData(Object obj, out string info2)
        {
            string clazz = obj.GetType().FullName;
            string userLogin = SOLRITRAContextManager.Principal.Identity.Name;
            string AppUser = SOLRITRAContextManager.Principal.NetworkUser;
            string userNode = SOLRITRAContextManager.Principal.ClientName;
            string remoteIp = SOLRITRAContextManager.Principal.Ip;

            // Example: login "user1" on server type "Ns.SomeServer" returns
            // "user1;Ns.SomeServer;", and info2 becomes network user, client name and IP, each
            // followed by ";".
            string info1 = $"{userLogin};{clazz};";
            info2 = $"{AppUser};{userNode};{remoteIp};";

            return info1;
        }

        protected void SetInfoLogAuditoria()
        {
            try
            {
                // Errors are logged rather than thrown, so a failure to tag the connection does
                // not stop InitServer.
                if (ShouldSetInfoLogAuditoria)
                {
                    String clazz = this.GetType().FullName;
                    // The full type name of the running server is passed to the connection as
                    // client info.
                    DBS.SetClientInfo(clazz);
                }
            }
            catch (Exception ex)
            {
                SOLRITRATracklog.Error(LogOption.ALL, RmLib.Lib.Host, SOLRITRAException.GetExceptionText(ex));
            }
        }

        public bool ShouldSetInfoLogAuditoria
        {
            get
            {
                return LogAuditoriaAtivo(DBS);
            }
        }

        public static bool LogAuditoriaAtivo(IDbServices dbs)
        {
            // A null connection counts as inactive without touching the cache.
            if (dbs == null) return false;

            //#16: compartilhar cache de variaveis locais (pais e simbolomoeda) da seção de código GetLogAuditoriaData
            string key = $"{dbs.Connection.DataSource};{dbs.Connection.Database}";
            // Key is data source then database, e.g. "srv01;Sales", the reverse order of GetDbsId;
            // values are stored as "S" or "N" strings for ten minutes.
            string info = LogAuditoriaCache.Get<string>(key);
            if (info != null) return info.Equals("S");

            // On a miss the flag is read from the database once and cached for all instances.
            var logAuditoria = dbs.LogAuditoriaAtivo();
            info = logAuditoria ? "S" : "N";
            LogAuditoriaCache.Put(key, info);

            return logAuditoria.Equals(true);
        }

        #region Security methods
        [DataMember]
        public IDbServices DBS
        {
            get { return _dbs; }
            set
            {
                // Assigning from outside marks the connection as borrowed by clearing _dbsCreated,
                // so Dispose leaves it open.
                _dbs = value;
                _dbsCreated = false;
            }
        }

        [DataMember]
        protected IRMSSecurityUtilsMod SecurityUtilsMod
        {
            get
            {
                // Created on first use through the proxy-aware CreateModule with this server's
                // DBS.
                if (_securityUtilsMod == null)
                    _securityUtilsMod = CreateModule<IRMSSecurityUtilsMod>("SOLRITRASecurityUtilsMod");
                return _securityUtilsMod;
            }
            set { _securityUtilsMod = value; }
        }

        protected IRMSFieldLevelSecurityModule FieldLevelSecurityModule
        {
            // Same lazy pattern, backed by the protected field, which subclasses may also set
            // directly.
            get { return ll ?? (ll = CreateModule<IRMSFieldLevelSecurityModule>("SOLRITRAFieldLevelSecurityModule")); }
        }


        //Cria uma nova instância da classe IRMSWorkflowExecModule
        [DataMember]
        protected IRMSWorkflowExecModule WorkflowModule
        {
            get
            {
                // The flag is set before CreateModule runs, so after a failed creation this
                // returns null on every later read instead of retrying.
                if ((_workflowModule == null) && !_workflowModuleCreated)
                {
                    try
                    {
                        _workflowModuleCreated = true;
                        _workflowModule = CreateModule<IRMSWorkflowExecModule>("GlbWorkflowExecModule");
                    }
                    catch
                    {
                        _workflowModule = null;
                    }
                }
                return _workflowModule;
            }
            private set { _workflowModule = value; }
        }


        protected string GetUsrPefil(int coligada, string usuario)
        {
            return SecurityUtilsMod.GetUsrPefil(coligada, usuario);
        }

        internal bool VerifyPerfis(int coligada, string usuario)
        {
            try
            {
                using (DataSet ds = SecurityUtilsMod.GetPerfisUsuarioNaColigada(coligada, usuario))
                {
                    DataTable dt = ds.Tables["PERFIL"];

                    // A user with no profile rows in the given company passes.
                    if (dt.Rows.Count <= 0)
                        return true;

                    var crc = new SOLRITRACrcSecurity();

                    foreach (DataRow objRow in dt.Rows)
                    {
                        // The first row whose CRC check fails rejects the user.
                        if (!crc.CheckCRCUsrPerfil(objRow))
                            return false;
                    }
                }
            }
            catch
            {
                // Any exception, including a PERFIL table that is absent from the result, yields
                // false.
                return false;
            }
            return true;
        }

        protected void ReadSecurityData(DataTable table, int codColigada, string codUsuario)
        {
            // Passes an empty table name to the full overload.
            ReadSecurityData(table, codColigada, codUsuario, "");
        }

        protected void ReadSecurityData(DataTable table, int codColigada, string codUsuario, string tableName)
        {
            SecurityUtilsMod.ReadSecurityData(table, codColigada, codUsuario, tableName);
        }

        public IRMSEligibleTransaction EligibleTransaction
        {
            get { return DBS; }
            set
            {
                // Only DbServices or a subclass is accepted; the value goes through DBS, so this
                // instance will not dispose it.
                if (value is DbServices)
                {
                    DBS = (IDbServices)value;
                }
                else
                {
                    throw new NotSupportedException(@"Valor deve ser um DbServices");
                }
            }
        }
        #endregion

        protected void CollectSqlConnectionStatistics(DataSet dataSet)
        {
            // Runs only for SQL Server connections with SQL statistics enabled in the broker
            // params; DBS must already be set.
            if (DBS.IsSqlServer && SOLRITRABroker.Params.EnableSqlServerStats)
            {
                System.Collections.IDictionary stats = DBS.GetDatabaseStatistics();
                if (stats != null)
                {
                    foreach (var key in stats.Keys)
                    {
                        // Each statistic becomes an extended property named "[SqlStat]_" plus its
                        // key.
                        DataProps.AddExtendedProperty(dataSet, string.Format(@"[SqlStat]_{0}", key), stats[key]);
                    }
                }
            }
        }

        protected string CollectSqlConnectionStatistics()
        {
            StringBuilder sb = new StringBuilder();

            if (DBS.IsSqlServer && SOLRITRABroker.Params.EnableSqlServerStats)
            {
                System.Collections.IDictionary stats = DBS.GetDatabaseStatistics();
                if (stats != null)
                {
                    foreach (var key in stats.Keys)
                    {
                        // One line per statistic, e.g. key "BytesReceived" with value 2048 gives
                        // "[SqlStat]_BytesReceived:2048".
                        sb.AppendLine(string.Format(@"[SqlStat]_{0}:{1}", key, stats[key]));
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        ///     Mesmo código dos métodos ServerClassName e ProxyClassName, movido para aqui para que na classe SOLRITRAServer estática
        ///     pudéssemos usar a mesma implementação.
        /// </summary>
        /// <returns></returns>
        protected string GetServerName()
        {
            // A Castle class proxy derives from the real server type, so the base type's name is
            // the server's own.
            if (ProxyUtil.IsProxy(this))
                return GetType().BaseType.Name;
            return GetType().Name;
        }

        /// <summary>
        ///     Retorna o nome da classe do server atual em uso.
        /// </summary>
        protected string ServerClassName
        {
            get
            {
                // Computed once and cached; an empty string means it has not been computed yet.
                if (string.IsNullOrEmpty(_serverName))
                    _serverName = GetServerName();
                return _serverName;
            }
        }

        /// <summary>
        /// Cache value for GetLocale, pairing a currency symbol with a locale id.
        /// </summary>
        private class CultureBean
        {
            public string CurrencySymbol;
            public string LocaleID;

            public CultureBean(string currencySymbol, string localeId)
            {
                CurrencySymbol = currencySymbol;
                LocaleID = localeId;
            }
        }
    }

    /// <summary>
    /// Checksum helper that ValidateCRC uses to check the login.
    /// </summary>
    internal class SOLRITRACalcCRCLogin : SOLRITRACrcBase
    {
        internal short CalcCRC(string value, ushort seed)
        {
            ushort crc = seed;
            IncCRC_String(value, ref crc);
            // retirabrancos is set only after this sum is computed, so it affects later calls on
            // the same instance; ValidateCRC uses a fresh instance each time.
            retirabrancos = true;
            // The unsigned sum is reinterpreted as signed, e.g. 65535 becomes -1, to match the
            // short Crc it is compared with.
            return (short)crc;
        }

        internal bool CheckCRC(string value, short crc, ushort seed)
        {
            return CalcCRC(value, seed) == crc;
        }
    }
}
