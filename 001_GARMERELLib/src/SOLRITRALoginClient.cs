/*
 * Handles client sign-in and sign-out and shares session state through static fields. Each login
 * path ends in CommitLogin: the cached actionLogin authenticates (or a Win32 context is built
 * directly), then CommitLogin runs PrepareContext and copies user, locale and security data from
 * the login server onto the shared principal. Together with Logout, CommitLogin raises
 * AuthenticationChanged. The flags _canEditAlias, _isExecutingLogoff and IsCancelingLogin carry
 * state between calls. Helpers also decide whether the client runs on the configured host and find
 * a public IP address, falling back to a local one.
 */
using GARMEREL.Lib.Client;
using GARMEREL.Lib.ConfigOptions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Net;
using System.Net.Http;

namespace GARMEREL.Lib
{
    public static class SOLRITRALoginClient
    {
        [Localizable(false)]
        private const string CloudValrelinGetMyIpUri = @"https://getmyip.example/";
        [Localizable(false)]
        const string server = "Server";
        [Localizable(false)]
        const string dataSource = "Data Source";
        [Localizable(false)]
        const string initialCatalog = "Initial Catalog";
        /// <summary>
        /// Copied from the login action after each Execute in Login(); the catch blocks there read
        /// the action's own flag instead.
        /// </summary>
        public static bool IsCancelingLogin = false;
        /// <summary>
        /// Created on the first AutoLogin or Login call and reused afterwards, so every later call
        /// runs, and reads the cancel state of, the same action instance.
        /// </summary>
        private static SOLRITRAAction actionLogin = null;

        public static void LoginWin32(string userName, string connectionId, string connectionString, string driverType, string hostName, bool unifiedLogon, bool runService)
        {
            // Clears the user cache before the new context data is created below.
            SOLRITRASecurity.ClearUserCache();
            // Builds a connection id by appending the lowercased Server, Data Source and Initial
            // Catalog values, in that order. For example, "C1" with "Data Source=SRV01;Initial
            // Catalog=Db1" gives "C1_srv01_db1". DbConnectionStringBuilder matches keys
            // case-insensitively and throws ArgumentException on a malformed string.
            string newConnId = connectionId;
            DbConnectionStringBuilder csb = new DbConnectionStringBuilder() { ConnectionString = connectionString };
            if (csb.ContainsKey(server))
                newConnId += "_" + csb[server].ToString().ToLower();
            if (csb.ContainsKey(dataSource))
                newConnId += "_" + csb[dataSource].ToString().ToLower();
            if (csb.ContainsKey(initialCatalog))
                newConnId += "_" + csb[initialCatalog].ToString().ToLower();

            // The context is created before the login server is requested, and CommitLogin later
            // reads the principal it sets up.
            SOLRITRAContextManager.CreateContextData(userName, newConnId, connectionString, driverType, hostName, unifiedLogon, runService);
            using (IRMSLoginServer server = SOLRITRABroker.CreateServer<IRMSLoginServer>("SOLRITRALoginServer"))
            {
                server.NotifyWin32Login();
                // CommitLogin opens its own login server, so two server instances are open until
                // this using block ends.
                CommitLogin();
            }
        }

        public static void AutoLogin(string alias, string userName, string password)
        {
            // Forwards to the full overload with the Fluig flag off.
            AutoLogin(alias, userName, password, false);
        }

        public static void AutoLogin(string alias, string userName, string password, bool requisicaoFluig)
        {
            try
            {
                // The action runs only when no one is authenticated yet. If someone already is,
                // the method goes straight to CommitLogin and reloads that user's info.
                if (!SOLRITRAContextManager.IsAuthenticated())
                {
                    if (actionLogin == null)
                        actionLogin = SOLRITRABroker.CreateAction(SOLRITRABroker.Params.ActionLogin, null);
                    _canEditAlias = true;
                    // The action takes one semicolon-joined string: "alias;user;password", plus a
                    // fourth "isLoginFluig" token when requisicaoFluig is true.
                    if (requisicaoFluig)
                        actionLogin.Execute(string.Format("{0};{1};{2};{3}", alias, userName, password, "isLoginFluig"));
                    else
                        actionLogin.Execute(string.Format("{0};{1};{2}", alias, userName, password));
                }

                // The action can finish without authenticating, and this check turns that case
                // into an exception that the catch below handles.
                if (!SOLRITRAContextManager.IsAuthenticated())
                    throw new ApplicationException(Properties.Resources.SLibValidLoginNaoFoiEfetuado);
                CommitLogin();
            }
            catch (Exception ex)
            {
                // If a Show handler is registered, the error is reported through it and swallowed.
                // Otherwise "throw;" rethrows it with its original stack.
                if (SOLRITRAException.Show != null)
                    SOLRITRAException.Show(ex);
                else
                    throw;
            }
        }

        public static void Login()
        {
            try
            {
                // The UI culture is refreshed before the action runs.
                SOLRITRACulture.UpdateCurrentUICulture();
                if (!SOLRITRAContextManager.IsAuthenticated())
                {
                    if (actionLogin == null)
                        actionLogin = SOLRITRABroker.CreateAction(SOLRITRABroker.Params.ActionLogin, null);
                    // Passes "isExecutingLogoff" when the flag set by Login(bool, bool) is on, and
                    // null otherwise.
                    actionLogin.Execute(_isExecutingLogoff ? "isExecutingLogoff" : null);
                    // Requires the configured login action to derive from SOLRITRAActionLoginBase.
                    IsCancelingLogin = ((SOLRITRAActionLoginBase)actionLogin).IsCancelingLogin;
                    // A cancelled login returns quietly, with no exception and no CommitLogin.
                    if (IsCancelingLogin)
                        return;
                    bool useSAMLIam = false;
                    // The SAML server is asked only when the SAML integration is valid. Otherwise
                    // useSAMLIam stays false.
                    if (SOLRITRALibSAML.SAMLIntegrationIsValid)
                    {
                        using (IRMSSAMLIntegration samlServer = SOLRITRABroker.CreateServer<IRMSSAMLIntegration>("RMSSAMLIntegration"))
                        {
                            useSAMLIam = samlServer.UseSAMLIntegrationRequired();
                        }
                    }
                    // Outcomes: with SAML not required, a failed authentication throws and a
                    // successful one commits. With SAML required, a successful authentication
                    // commits, and a failed one neither throws nor commits.
                    if (!useSAMLIam && !SOLRITRAContextManager.IsAuthenticated())
                        throw new ApplicationException(Properties.Resources.SLibValidLoginNaoFoiEfetuado);
                    if (!useSAMLIam || useSAMLIam && SOLRITRAContextManager.IsAuthenticated())
                        CommitLogin();
                }
            }
            catch (System.ServiceModel.EndpointNotFoundException enfEx)
            {
                // If the user cancelled, an unreachable endpoint is ignored. Otherwise it is
                // rethrown as a broker exception whose message lists host, port, protocol, the
                // three-tier setting and the inner error text.
                if (((SOLRITRAActionLoginBase)actionLogin).IsCancelingLogin) return;
                throw new SOLRITRABrokerException(
        @"Não foi possível comunicar-se com o Servidor. Provavelmente o Host está parado ou suas configurações não correspondem às configurações do cliente:
  - Servidor: {0}
  - Porta: {1}
  - Protocolo: {2}
  - 3 Camadas: {3}

Detalhes:
{4}",
                    SOLRITRABroker.Params.ServerHost,
                    SOLRITRABroker.Params.Port > 0 ? Convert.ToString(SOLRITRABroker.Params.Port) : string.Empty,
                    SOLRITRABroker.Params.WCFProtocol,
                    Settings.Default.GetValue<bool>(RMSCONFIGOPTIONSENUM.JOBSERVER3CAMADAS, true),
                    SOLRITRAException.GetExceptionText(enfEx));
            }
            catch (SOLRITRAAbortException){ if (((SOLRITRAActionLoginBase)actionLogin).IsCancelingLogin) return;  throw;  }
            catch (Exception ex)
            {
                // Same cancel check as above, then the same report-or-rethrow rule as AutoLogin.
                if (((SOLRITRAActionLoginBase)actionLogin).IsCancelingLogin) return;
                if (SOLRITRAException.Show != null)
                    SOLRITRAException.Show(ex);
                else
                    throw;
            }
        }

        /// <summary>Usar quando chamar o login por código em paralelo com a página
        /// e depois fica verificando se o login foi feito para continuar a execução
        /// de consultas</summary>
        public static void Login(bool canEditAlias, bool isExecutingLogoff = false)
        {
            // These statics are not reset by Login(). After Login(false, true), a later plain
            // Login() still passes "isExecutingLogoff".
            _canEditAlias = canEditAlias;
            _isExecutingLogoff = isExecutingLogoff;
            Login();
        }

        /// <summary>
        /// Raised with a null sender and EventArgs.Empty, at the end of CommitLogin and in Logout.
        /// Handlers must read the new state from the context manager.
        /// </summary>
        public static event EventHandler AuthenticationChanged;

        /// <summary>
        /// Execute client configuration and open user context
        /// </summary>
        public static void CommitLogin()
        {
            // Must run first: PrepareContext sets the session context's coligada and user, and the
            // lines below copy those onto the principal.
            PrepareContext();
            using (IRMSLoginServer server = SOLRITRABroker.CreateServer<IRMSLoginServer>("SOLRITRALoginServer"))
            {
                // Each entry is read by key and cast directly, so a missing key throws
                // KeyNotFoundException and a value of the wrong type throws InvalidCastException.
                Dictionary<string, object> userInfo = server.GetUserLoginAndContextInfo();
                string localeId = (string)userInfo["localeId"];
                string currencySymbol = (string)userInfo["currencySymbol"];
                string userMail = (string)userInfo["userMail"];
                string userFullName = (string)userInfo["userFullName"];
                string userGroupName = (string)userInfo["userGroupName"];
                string idFluigIdentity = (string)userInfo["idFluigIdentity"];
                bool useFilialSec = (bool)userInfo["useFilialSec"];
                bool useCCustoSec = (bool)userInfo["useCCustoSec"];
                string localizationLanguage = (string)userInfo["localizationLanguage"];
                // The principal's locale and currency are replaced only when the locale id differs
                // (culture-sensitive, case-sensitive compare). The culture itself is applied every
                // time.
                if (string.Compare(localeId, SOLRITRAContextManager.Principal.LocaleId) != 0)
                {
                    SOLRITRAContextManager.Principal.LocaleId = localeId;
                    SOLRITRAContextManager.Principal.CurrencySymbol = currencySymbol;
                }
                SOLRITRACulture.SetCulture(localeId, currencySymbol, SOLRITRABroker.Params.LocalizationFormats);
                SOLRITRAContextManager.Principal.UserMail = userMail;
                SOLRITRAContextManager.Principal.UserFullName = userFullName;
                SOLRITRAContextManager.Principal.UserGroupName = userGroupName;
                SOLRITRAContextManager.Principal.IdFluigIdentity = idFluigIdentity;
                // -1 means no coligada was resolved, and an empty CodSistema means none is set. In
                // both cases the principal keeps its previous value.
                if (SOLRITRASession.Context.CodColigada != -1)
                    SOLRITRAContextManager.Principal.CodColigada = SOLRITRASession.Context.CodColigada;
                if (!string.IsNullOrEmpty(SOLRITRASession.Context.CodSistema))
                    SOLRITRAContextManager.Principal.CodSistema = SOLRITRASession.Context.CodSistema;
                SOLRITRAContextManager.Principal.UseFilialSecurity = useFilialSec;
                SOLRITRAContextManager.Principal.UseCCustoSecurity = useCCustoSec;
                // Stores the principal only after every field above is updated.
                SOLRITRAContextManager.SetContextData(SOLRITRAContextManager.Principal);
                SetLocalizationLanguage(localizationLanguage);
                // The event fires last, after the localization language is stored.
                if (AuthenticationChanged != null)
                    AuthenticationChanged(null, EventArgs.Empty);

            }

        }

        /// <summary>
        /// Stores the language that came with the login info. The public overload below fetches it
        /// with its own call to the localization server.
        /// </summary>
        private static void SetLocalizationLanguage(string localizationLanguage)
        {
            SOLRITRABroker.Params.LocalizationLanguage = localizationLanguage;
        }
        public static void SetLocalizationLanguage()
        {
            using (IRMSLocalization server = SOLRITRABroker.CreateServer<IRMSLocalization>("SOLRITRALocalizationServer"))
            {
                SOLRITRABroker.Params.LocalizationLanguage = server.GetLocalizationLanguage();
            }
        }

        private static void PrepareContext()
        {
            // Reads the user name before the session context is replaced, because the user code is
            // written back from it after Assign.
            string userName = SOLRITRAContextManager.Principal.Identity.Name;
            SetColigada(SOLRITRASession.Context);
            // Loads the user's last stored context from the context server into the session
            // context.
            SOLRITRASession.Context.Assign(SOLRITRASession.Context.ContextServer.GetLastContext(userName), false);
            // Set after Assign so that the loaded context cannot change the user code.
            SOLRITRASession.Context.CodUsuario = userName;
            SOLRITRASession.CheckResourcesWS = true;
            SOLRITRASession.AddCurrentContextToCache();
        }

        private static int SetColigada(SOLRITRAContext UserContext)
        {
            // Prefers the last-used coligada. If that is -1, it falls back to the first allowed
            // one and saves it as the new last one.
            int newValue = UserContext.GetLastColigada();
            bool fixResult = false;
            if (newValue == -1)
            {
                newValue = UserContext.GetFirstAllowedCol();
                if (newValue != -1)
                    fixResult = true;
            }
            // For example, last = -1 and first allowed = 3 gives CheckNewCol(3), CodColigada = 3,
            // then SetLastColigada. If both are -1, CodColigada becomes -1 and nothing is checked
            // or saved.
            if (newValue != -1)
                UserContext.CheckNewCol(newValue);
            UserContext.CodColigada = newValue;
            if (fixResult)
                UserContext.SetLastColigada();
            return newValue;
        }

        public static void GetUserInfo()
        {
            // Refreshes the same user and security fields as CommitLogin, using two server calls.
            // It leaves culture, language and the event untouched.
            using (IRMSLoginServer server = SOLRITRABroker.CreateServer<IRMSLoginServer>("SOLRITRALoginServer"))
            {
                server.GetUserInfo(out string userMail, out string userFullName, out string userGroupName, out string idFluigIdentity);
                SOLRITRAContextManager.Principal.UserMail = userMail;
                SOLRITRAContextManager.Principal.UserFullName = userFullName;
                SOLRITRAContextManager.Principal.UserGroupName = userGroupName;
                SOLRITRAContextManager.Principal.IdFluigIdentity = idFluigIdentity;
                server.GetParams(out bool useFilialSecurity, out bool useCCustoSecurity);
                if (SOLRITRASession.Context.CodColigada != -1)
                    SOLRITRAContextManager.Principal.CodColigada = SOLRITRASession.Context.CodColigada;
                if (!string.IsNullOrEmpty(SOLRITRASession.Context.CodSistema))
                    SOLRITRAContextManager.Principal.CodSistema = SOLRITRASession.Context.CodSistema;
                SOLRITRAContextManager.Principal.UseFilialSecurity = useFilialSecurity;
                SOLRITRAContextManager.Principal.UseCCustoSecurity = useCCustoSecurity;
                SOLRITRAContextManager.SetContextData(SOLRITRAContextManager.Principal);
            }
        }
        public static void Logout()
        {
            // Licences are released before the context is marked unauthenticated, and listeners
            // are notified last.
            SOLRITRALicence.ReleaseAllLicences();
            SOLRITRAContextManager.SetAuthenticated(false);
            if (AuthenticationChanged != null)
                AuthenticationChanged(null, EventArgs.Empty);
        }

        public static void CheckAuthentication(SOLRITRAAction action)
        {
            // Skipped when there is no managed entry assembly. Actions derived from
            // SOLRITRAActionLoginBase are exempt, so running the login action does not start
            // another login. The check uses Thread.CurrentPrincipal, not the context manager.
            if (System.Reflection.Assembly.GetEntryAssembly() != null)
                if (!action.GetType().IsSubclassOf(typeof(SOLRITRAActionLoginBase)))
                    if (!System.Threading.Thread.CurrentPrincipal.Identity.IsAuthenticated)
                        Login();
        }

        public static void LoginWeb()
        {

        }

        /// <summary>
        /// Computed on the first RunningFromHost call and kept for the process, so later changes to
        /// the HOST setting are not seen.
        /// </summary>
        private static bool? IsRunningFromHost = null;
        public static bool RunningFromHost()
        {
            if (!IsRunningFromHost.HasValue)
            {
                string hostName = Settings.Default.GetValue<string>(RMSCONFIGOPTIONSENUM.HOST, true);
                if (hostName.Equals("localhost", StringComparison.InvariantCultureIgnoreCase) ||
                    hostName.Equals(Environment.MachineName, StringComparison.InvariantCultureIgnoreCase))
                    IsRunningFromHost = true;
                else
                {
                    IEnumerable<string> hostNames = from ip in Dns.GetHostAddresses(Environment.MachineName) select ip.ToString();
                    IsRunningFromHost = hostNames.Any(ip => ip.Equals(hostName, StringComparison.InvariantCultureIgnoreCase));
                }
            }
            return IsRunningFromHost.Value;
        }

        public static bool ShouldBlockAliasManager()
        {
            using (IRMSLoginServer server = SOLRITRABroker.CreateServer<IRMSLoginServer>("SOLRITRALoginServer"))
            {
                // Blocks only when the server forbids alias changes on clients and this machine is
                // not the host.
                return (!server.AllowChangeAliasesOnClient() && !RunningFromHost());
            }
        }


        /// <summary>
        /// Set to true by AutoLogin and to the caller's value by Login(bool, bool). It is exposed
        /// read-only through CanEditAlias.
        /// </summary>
        static bool _canEditAlias = false;
        /// <summary>
        /// Read by Login() to choose the argument passed to the login action.
        /// </summary>
        public static bool _isExecutingLogoff;
        /// <summary>
        /// Propriedade obsoleta
        /// </summary>
        [Obsolete]
        public static bool CanEditAlias
        {
            get { return _canEditAlias; }
        }

        /// <summary>
        /// Obtém o endereço IP por serviço externo, caso não seja possível pega o endereço IP da estação local.
        /// </summary>
        /// <returns></returns>
        public static string GetPublicIpAddress()
        {
            // The external result is used only if IPAddress.TryParse accepts it. The empty string
            // returned on failure does not parse, so it triggers the local fallback.
            string ip = GetExternalIp();
            if (!IsValidIP(ip))
            {
                ip = GetLocalIp();
            }

            // Trim caso tenha espaços
            ip = ip?.Trim();

            // Caso ter mais de 100 caracteres, pega os primeiros 100 caracteres
            return ip.Length > 100 ? ip.Substring(0, 100) : ip;
        }

        /// <summary>
        /// Obtém o endereço IP de serviço externo.
        /// </summary>
        /// <returns></returns>
        private static string GetExternalIp()
        {
            // Stays empty on any failure, including a timeout after 5 seconds or a non-success
            // status, after a warning is logged.
            var result = string.Empty;
            try
            {
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5d) })
                {
                    // Faz a chamada e espera pela resposta.
                    var response = client.GetAsync(CloudValrelinGetMyIpUri);
                    // Blocks on the task, so failures surface as AggregateException and are
                    // handled by the catch below.
                    response.Wait();

                    response.Result.EnsureSuccessStatusCode();

                    // Lê o conteúdo da resposta.
                    var content = response.Result.Content.ReadAsStringAsync();
                    content.Wait();
                    // The body is not validated here. GetPublicIpAddress checks it with IsValidIP.
                    result = content.Result.Trim();
                }
            }
            catch (Exception ex)
            {
                GARMEREL.Lib.Monitoring.Tracklog.SOLRITRATracklog.Warning(GARMEREL.Lib.Monitoring.Tracklog.LogOption.None,
                    GARMEREL.Lib.TargetLog.Login.RmExe.ExecuteLogin, "Ocorreu um erro ao obter o endereço IP da Internet.", ex);
            }

            return result;
        }

        /// <summary>
        /// Obtém o endereço IP Local.
        /// </summary>
        /// <returns></returns>
        private static string GetLocalIp()
        {
            string ipAddress = string.Empty;
            try
            {
                GARMEREL.Lib.Monitoring.Tracklog.SOLRITRATracklog.Warning(GARMEREL.Lib.Monitoring.Tracklog.LogOption.None,
                    GARMEREL.Lib.TargetLog.Login.RmExe.ExecuteLogin, $"Ocorreu um erro ao obter o endereço IP da Internet. Resultado {ipAddress}");

                // Takes the first IPv4 address of the local host. If there is none, it returns the
                // host name itself, which is not an IP. Any exception leaves the result empty.
                ipAddress = Dns.GetHostAddresses(Dns.GetHostName())
                        .FirstOrDefault(ip => ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)?.ToString()
                        ?? Dns.GetHostName();

            }
            catch (Exception ex)
            {
                GARMEREL.Lib.Monitoring.Tracklog.SOLRITRATracklog.Warning(GARMEREL.Lib.Monitoring.Tracklog.LogOption.None,
                    GARMEREL.Lib.TargetLog.Login.RmExe.ExecuteLogin, "Ocorreu um erro ao obter o endereço IP Localmente", ex);
            }

            return ipAddress;
        }

        /// <summary>
        /// Check is ip is valid.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static bool IsValidIP(string input)
        {
            // Accepts IPv4 and IPv6 text and returns false for null or empty input. Digit-only
            // text such as "12" also parses, as 0.0.0.12.
            return IPAddress.TryParse(input, out _);
        }
    }
}
