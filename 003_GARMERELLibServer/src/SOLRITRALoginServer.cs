/*
 * Exposes the login server. It reads the database aliases, authenticates users from several
 * sources and, when a login is accepted, builds a session principal, signs it and sets it as the
 * thread's context. Password, Fluig, Windows and by-pass logins go through DoLogin into
 * SOLRITRALogin, while Fluig Identity and OAuth2 call SOLRITRALogin directly. All of them then
 * reach CreatePrincipalAfterLogin, which turns an accepted result into the code OK. Members for an
 * already logged-in session use InitServer and DBS, while the others open their own connection on
 * an alias through OpenAliasConnection. Permissions are strings in which '*' at a position means
 * granted; they are merged across profiles and filled in for system supervisors.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel.Web;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.GParams;
using GARMEREL.Lib.Interfaces.ExternalApplication;
using GARMEREL.Lib.Interfaces.Server;
using GARMEREL.Lib.LoginAsService.IService;
using GARMEREL.Lib.Server.ChangePassword;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Server de login ("SOLRITRALoginServer", <see cref="SOLRITRABroker.CreateServerLogin"/>).
    /// Autentica o usuário no alias com <see cref="SOLRITRALogin"/> (senha, situação e datas do usuário,
    /// bloqueio, expiração da senha, acesso ao banco, licença, CRC e versão da base) e, se o login
    /// é aceito, cria o principal da sessão (<see cref="CorporePrincipal"/>).
    /// </summary>
    [SOLRITRAServerInfoAttribute("", "")]
    public class SOLRITRALoginServer : SOLRITRAServer, IRMSLoginServer, IRMSLoginServerByPass, IRMSLoginServerOAuthProviders, IRMSServerAutoRegister
    {
        #region Constantes

        /// <summary>
        /// Serviço usado por <see cref="LoginAsService"/> quando nenhum é informado.
        /// </summary>
        private const string DefaultServiceName = "RMServices";

        #endregion

        #region Alias

        /// <summary>
        /// Todos os aliases de banco do host (alias.dat).
        /// </summary>
        public DbAlias[] GetDbAlias()
        {
            // The helper is disposed once its array is returned; GetAlias, LoadAliasData and,
            // through GetAlias, GetAliasName all work on that array.
            using (var helper = new DbAliasHelper())
                return helper.GetDbAlias();
        }

        /// <summary>
        /// O alias informado; erro se ele não existe.
        /// </summary>
        public DbAlias GetDbAlias(string aliasName)
        {
            return DbAlias.GetDbAlias(aliasName);
        }

        /// <summary>
        /// Verifica se a versão da base é compatível com a da aplicação.
        /// </summary>
        public static void CheckDbVersion(IDbServices dbs)
        {
            SOLRITRALogin.CheckDbVersion(dbs);
        }

        /// <summary>
        /// Alias names come in the order GetDbAlias returns them, and GetAliasName treats the first
        /// one as the default database.
        /// </summary>
        public string[] GetAlias()
        {
            return GetDbAlias().Select(a => a.Alias).ToArray();
        }

        public DataSet LoadAliasData()
        {
            // Each alias becomes one row of a table named ALIAS inside a DataSet named ALIASES.
            // DbType and DbProvider are stored as their enum names, which is the form the string
            // overload of TestAlias parses back with Enum.Parse.
            var table = new DataTable("ALIAS");
            table.Columns.Add("ALIAS", typeof(string));
            table.Columns.Add("DBTYPE", typeof(string));
            table.Columns.Add("DBPROVIDER", typeof(string));
            table.Columns.Add("DBSERVER", typeof(string));
            table.Columns.Add("DBNAME", typeof(string));
            table.Columns.Add("USERNAME", typeof(string));
            table.Columns.Add("RUNSERVICE", typeof(bool));
            foreach (DbAlias alias in GetDbAlias())
                table.Rows.Add(alias.Alias, alias.DbType.ToString(), alias.DbProvider.ToString(), alias.DBServer, alias.DBName, alias.UserName, alias.RunService);

            var ds = new DataSet("ALIASES");
            ds.Tables.Add(table);
            return ds;
        }

        /// <summary>
        /// O alias.dat é mantido no host; o cliente não grava aliases (<see cref="AllowChangeAliasesOnClient"/>).
        /// </summary>
        public void SaveAliasData(DataSet data)
        {
            throw new SOLRITRAApplicationException("Os aliases de banco são mantidos no arquivo " + DbAliasHelper.AliasFileName + " do host e não podem ser alterados pelo cliente.");
        }

        public bool AllowChangeAliasesOnClient()
        {
            return false;
        }

        public string ValidateDuplicatedAlias(DataTable aliasTable)
        {
            // A null or empty table has no duplicates and gives an empty string, not null.
            if (aliasTable == null || aliasTable.Rows.Count == 0) return string.Empty;
            // The name column is found as ALIAS in any case; a table without one is checked on its
            // first column.
            DataColumn column = aliasTable.Columns.Cast<DataColumn>()
                .FirstOrDefault(c => string.Equals(c.ColumnName, "ALIAS", StringComparison.OrdinalIgnoreCase))
                ?? aliasTable.Columns[0];

            // Deleted rows and blank names are ignored, names are trimmed and grouped without
            // regard to case, and each repeated name is reported once. For rows PROD, ' prod' and
            // TEST the result is PROD, because the group key is the first spelling met; two
            // repeated names come out as 'A, B'.
            var duplicated = aliasTable.Rows.Cast<DataRow>()
                .Where(r => r.RowState != DataRowState.Deleted)
                .Select(r => SOLRITRAConvert.ToString(r[column]).Trim())
                .Where(a => a.Length > 0)
                .GroupBy(a => a, StringComparer.OrdinalIgnoreCase)
                .Where(g => g.Count() > 1)
                .Select(g => g.Key)
                .ToArray();
            return string.Join(", ", duplicated);
        }

        public void TestAlias(string alias)
        {
            using (var login = new SOLRITRALogin())
                login.TestConnection(GetDbAlias(alias));
        }

        public void TestAlias(string aliasName, string dbType, string dbProvider, string dbServer, string dbName, string dbUser, string dbPassword, bool dbRunService)
        {
            // The alias is built from loose values for this test only and is never stored.
            // Enum.Parse ignores case but throws for an unknown type or provider name before any
            // connection is tried.
            var alias = new DbAlias
            {
                Alias = aliasName,
                DbType = (DatabaseType)Enum.Parse(typeof(DatabaseType), dbType, true),
                DbProvider = (ProviderType)Enum.Parse(typeof(ProviderType), dbProvider, true),
                DBServer = dbServer,
                DBName = dbName,
                UserName = dbUser,
                Password = dbPassword,
                RunService = dbRunService
            };
            using (var login = new SOLRITRALogin())
                login.TestConnection(alias);
        }

        public string GetConnectionStringFromAlias(string aliasName)
        {
            // The connection string is built for the alias's own database user from
            // GetAliasParams, not for any application user.
            DbAlias alias = GetDbAlias(aliasName);
            string dbUser, dbPassword;
            SOLRITRALogin.GetAliasParams(alias, out dbUser, out dbPassword);
            return SOLRITRALogin.BuildConnectionString(alias, dbUser, dbPassword);
        }

        public string RebuildConnectionString(CorporePrincipal principal)
        {
            // The alias is looked up by the principal's ConnectionId, which
            // CreatePrincipalAfterLogin fills with the alias name.
            if (principal == null) throw new ArgumentNullException(nameof(principal));
            using (var login = new SOLRITRALogin())
                return login.RebuildConnectionString(GetDbAlias(principal.ConnectionId), principal);
        }

        /// <summary>
        /// Alias do endereço: o primeiro rótulo do host (máscara por subdomínio) quando é um alias;
        /// senão o primeiro alias, a menos que <paramref name="ignoreDefaultDb"/>.
        /// </summary>
        public string GetAliasName(string url, bool ignoreDefaultDb = false)
        {
            // Example: with aliases CORPORE and TESTE and a host whose first label is teste, TESTE
            // is returned because the match ignores case. A single-label host or no match gives
            // CORPORE, or null when ignoreDefaultDb is true, and with no aliases at all the result
            // is null.
            string[] aliases = GetAlias();
            string bySubDomain = FindAliasBySubDomain(url, aliases);
            if (bySubDomain != null) return bySubDomain;
            return ignoreDefaultDb ? null : aliases.FirstOrDefault();
        }

        public string GetAliasByRequest()
        {
            // Outside a WCF web request GetRequestUrl gives null, FindAliasBySubDomain gives up on
            // it, and the first alias is returned.
            return GetAliasName(GetRequestUrl());
        }

        public bool IsUsingMaskBySubDomain()
        {
            // This is true only when the current request's host starts with a label equal to an
            // alias name; with no request context it is false.
            return FindAliasBySubDomain(GetRequestUrl(), GetAlias()) != null;
        }

        #endregion

        #region Login

        /// <summary>
        /// The overloads without a separate client address pass one value as both host name and
        /// client IP. The Web, WebService and Fluig logins never ask DoLogin to check the database
        /// version, while the Windows logins do unless the caller passes false. An empty network
        /// user makes the session non-unified.
        /// </summary>
        public CorporePrincipal ExecuteWeb(string alias, string username, string password, string ip, out SOLRITRALoginErrorCode errorCode, out string errorMessage)
        {
            return DoLogin(alias, username, password, SOLRITRALoginSource.Web, ip, string.Empty, ip, false, out errorCode, out errorMessage);
        }

        public CorporePrincipal ExecuteWeb(string alias, string username, string password, string ip, string clientIp, out SOLRITRALoginErrorCode errorCode, out string errorMessage)
        {
            return DoLogin(alias, username, password, SOLRITRALoginSource.Web, ip, string.Empty, clientIp, false, out errorCode, out errorMessage);
        }

        public CorporePrincipal ExecuteFluigIdentity(string alias, string username, string password, string ip, out SOLRITRALoginErrorCode errorCode, out string errorMessage)
        {
            DbAlias dbAlias;
            // An unknown alias ends here with ErroConexaoBaseDados and a null principal, before
            // any connection is opened.
            if (!TryGetDbAlias(alias, out dbAlias, out errorCode, out errorMessage)) return null;

            string codAcesso, userMail, userFullName, connStr;
            // The Fluig Identity check runs on an alias connection that is closed before the
            // principal is built, and only the returned connStr is carried into the session.
            // username is passed by reference and may come back changed; that value is the one
            // that names the principal.
            using (var dbs = OpenAliasConnection(dbAlias))
            using (var login = new SOLRITRALogin(dbs))
            {
                connStr = login.ExecuteFluigIdentity(dbs, dbAlias, password, ref username, SOLRITRALoginSource.FluigIdentity,
                    out errorCode, out errorMessage, out codAcesso, out userMail, out userFullName);
            }
            return CreatePrincipalAfterLogin(dbAlias, username, connStr, ip, string.Empty, ip, codAcesso, userMail, userFullName, ref errorCode);
        }

        public CorporePrincipal ExecuteWebService(string alias, string username, string password, string ip, out SOLRITRALoginErrorCode errorCode, out string errorMessage)
        {
            return DoLogin(alias, username, password, SOLRITRALoginSource.WebService, ip, string.Empty, ip, false, out errorCode, out errorMessage);
        }

        public CorporePrincipal ExecuteWebService(string alias, string username, string password, string hostname, string clientIPAddress, out SOLRITRALoginErrorCode errorCode, out string errorMessage)
        {
            return DoLogin(alias, username, password, SOLRITRALoginSource.WebService, hostname, string.Empty, clientIPAddress, false, out errorCode, out errorMessage);
        }

        public CorporePrincipal ExecuteWindows(string alias, string username, string password, string ip, out SOLRITRALoginErrorCode errorCode, out string errorMessage)
        {
            return DoLogin(alias, username, password, SOLRITRALoginSource.Windows, ip, string.Empty, ip, true, out errorCode, out errorMessage);
        }

        public CorporePrincipal ExecuteWindows(string alias, string userName, string password, string hostName, string networkUser, bool checkDbVersion, out SOLRITRALoginErrorCode errorCode, out string errorMessage)
        {
            return DoLogin(alias, userName, password, SOLRITRALoginSource.Windows, hostName, networkUser, hostName, checkDbVersion, out errorCode, out errorMessage);
        }

        public CorporePrincipal ExecuteWindows(string alias, string username, string password, string ip, string networkUser, out SOLRITRALoginErrorCode errorCode, out string errorMessage)
        {
            return DoLogin(alias, username, password, SOLRITRALoginSource.Windows, ip, networkUser, ip, true, out errorCode, out errorMessage);
        }

        public CorporePrincipal ExecuteWindows(string alias, string userName, string password, string hostName, string networkUser, string clientIPAddress, out SOLRITRALoginErrorCode errorCode, out string errorMessage)
        {
            return DoLogin(alias, userName, password, SOLRITRALoginSource.Windows, hostName, networkUser, clientIPAddress, true, out errorCode, out errorMessage);
        }

        public CorporePrincipal ExecuteFluig(string alias, string userName, string password, string ip, out SOLRITRALoginErrorCode errorCode, out string errorMessage)
        {
            return DoLogin(alias, userName, password, SOLRITRALoginSource.Fluig, ip, string.Empty, ip, false, out errorCode, out errorMessage);
        }

        public CorporePrincipal ExecuteFluig(string alias, string userName, string password, string hostname, string clientIPAddress, out SOLRITRALoginErrorCode errorCode, out string errorMessage)
        {
            return DoLogin(alias, userName, password, SOLRITRALoginSource.Fluig, hostname, string.Empty, clientIPAddress, false, out errorCode, out errorMessage);
        }

        /// <summary>
        /// Login de usuário já autenticado por outro meio (token do servidor): sem senha, mas com
        /// as verificações do usuário (situação, datas, bloqueio) e do acesso ao banco.
        /// </summary>
        CorporePrincipal IRMSLoginServerByPass.ExecuteByPass(string alias, string userName, out SOLRITRALoginErrorCode errorCode, out string errorMessage)
        {
            // By-pass login sends an empty password and an empty client IP, so
            // CreatePrincipalAfterLogin stores this machine's name as the principal's Ip.
            return DoLogin(alias, userName, string.Empty, SOLRITRALoginSource.ByPass, Environment.MachineName, string.Empty, string.Empty, false, out errorCode, out errorMessage);
        }

        /// <summary>
        /// Abre a sessão do serviço no alias (usuário interno do serviço) e a define como contexto corrente.
        /// </summary>
        public void LoginAsService(string aliasName, string serviceName)
        {
            // The module is disposed once the principal is in place; the principal it returned
            // stays as this thread's context and replaces any session that was there.
            using (IRMSLoginAsServiceModule module = SOLRITRABroker.CreateObject<IRMSLoginAsServiceModule>("SOLRITRALoginAsServiceModule"))
            {
                // A null or empty serviceName falls back to DefaultServiceName.
                CorporePrincipal principal = module.ExecuteService(aliasName, string.IsNullOrEmpty(serviceName) ? DefaultServiceName : serviceName);
                SOLRITRAContextManager.SetContextData(principal);
            }
        }

        #endregion

        #region Login por provedor OAuth2

        public CorporePrincipal ExecuteOAuthProvider(string alias, string accessToken, int providerId, out SOLRITRALoginErrorCode errorCode, out string errorMessage)
        {
            // In this overload no client IP is given, so the principal's Ip falls back to this
            // machine's name.
            return ExecuteOAuthProvider(alias, accessToken, providerId, string.Empty, out errorCode, out errorMessage);
        }

        public CorporePrincipal ExecuteOAuthProvider(string alias, string accessToken, int providerId, string clientIpAddress, out SOLRITRALoginErrorCode errorCode, out string errorMessage)
        {
            DbAlias dbAlias;
            if (!TryGetDbAlias(alias, out dbAlias, out errorCode, out errorMessage)) return null;

            // username starts empty and ExecuteForOAuthProvider fills it through ref with the user
            // linked to the token; that user names the principal.
            string username = string.Empty;
            string codAcesso, userMail, userFullName, connStr;
            try
            {
                using (var dbs = OpenAliasConnection(dbAlias))
                using (var login = new SOLRITRALogin(dbs))
                {
                    connStr = login.ExecuteForOAuthProvider(dbs, dbAlias, accessToken, providerId, ref username, SOLRITRALoginSource.OAuthProvider,
                        out errorCode, out errorMessage, out codAcesso, out userMail, out userFullName);
                }
            }
            catch (SOLRITRALoginException e)
            {
                // Only login exceptions become an error code and message here; any other exception
                // raised while connecting or checking the token goes on to the caller.
                errorCode = e.Error;
                errorMessage = SOLRITRAException.GetExceptionText(e);
                return null;
            }
            // The principal's host name is this server's machine name, and an empty
            // clientIpAddress also falls back to it.
            return CreatePrincipalAfterLogin(dbAlias, username, connStr, Environment.MachineName, string.Empty, clientIpAddress, codAcesso, userMail, userFullName, ref errorCode);
        }

        public CorporePrincipal MatchUserAndExecuteOAuthProvider(string user, string password, string alias, string accessToken, int providerId, out SOLRITRALoginErrorCode errorCode, out string errorMessage)
        {
            return MatchUserAndExecuteOAuthProvider(user, password, alias, accessToken, providerId, string.Empty, out errorCode, out errorMessage);
        }

        /// <summary>
        /// Autentica o usuário com a senha do RM, associa a ele o usuário do provedor dono do token
        /// (GUSUARIOOAUTHLOGINS) e faz o login pelo provedor.
        /// </summary>
        public CorporePrincipal MatchUserAndExecuteOAuthProvider(string user, string password, string alias, string accessToken, int providerId, string clientIpAddress, out SOLRITRALoginErrorCode errorCode, out string errorMessage)
        {
            // The first step is an ordinary password login with Web source. On success it has
            // already created the principal and set it as the thread's context; on failure null is
            // returned with DoLogin's code and message.
            CorporePrincipal principal = DoLogin(alias, user, password, SOLRITRALoginSource.Web, Environment.MachineName, string.Empty, clientIpAddress, false, out errorCode, out errorMessage);
            if (principal == null) return null;

            try
            {
                OAuth2ProviderEntity provider;
                // The provider configuration is fetched by alias and id, and a missing one stops
                // with ProvedorOAuthInvalido before the token is used.
                using (IRMSOAuth2ProvidersConfigServer cfg = SOLRITRABroker.CreateServer<IRMSOAuth2ProvidersConfigServer>("RMSOAuth2ProviderConfigServer"))
                    provider = cfg.GetOAuthProvider(alias, providerId);
                if (provider == null)
                {
                    errorCode = SOLRITRALoginErrorCode.ProvedorOAuthInvalido;
                    errorMessage = Properties.Resources.SLibValidNaoFoiPossivelEncontrarProvedorExterno;
                    return null;
                }

                using (var dbs = OpenAliasConnection(GetDbAlias(alias)))
                using (var login = new SOLRITRALogin(dbs))
                {
                    // The token is turned into its user at the provider. No user, or an empty
                    // UserId, becomes UsuarioNaoCadastrado through the login-exception handler
                    // below.
                    UserInfo userInfo = login.GetUserInfoFromToken(provider, accessToken);
                    if (userInfo == null || string.IsNullOrEmpty(userInfo.UserId))
                        throw new SOLRITRALoginException(SOLRITRALoginErrorCode.UsuarioNaoCadastrado);
                    // The provider's user id is linked to the RM user that just passed the
                    // password check, which lets the OAuth login below resolve the token to that
                    // user.
                    login.InsertUsuarioOAuthLogin(dbs, provider.Id, userInfo.UserId, principal.Identity.Name);
                }
            }
            catch (SOLRITRALoginException e)
            {
                errorCode = e.Error;
                errorMessage = SOLRITRAException.GetExceptionText(e);
                return null;
            }
            catch (Exception e)
            {
                // Any other failure, such as a connection or provider error, is reported as
                // ErroDesconhecido with the exception text.
                errorCode = SOLRITRALoginErrorCode.ErroDesconhecido;
                errorMessage = SOLRITRAException.GetExceptionText(e);
                return null;
            }

            // The real OAuth login runs only after the link is stored. It builds a new principal,
            // which replaces the one from the password login as the current context.
            return ExecuteOAuthProvider(alias, accessToken, providerId, clientIpAddress, out errorCode, out errorMessage);
        }

        #endregion

        #region Principal

        [Obsolete("Obsoleto")]
        public CorporePrincipal CreateCorporePrincipal(string userName, string connectionId, string connectionString, string driverType, string hostName, bool unifiedLogon, bool runService, int? codColigada, int? codFilial, string codSistema, string codAcesso)
        {
            // This older overload has no mail and full name, so both are stored as empty strings.
            return CreateCorporePrincipal(userName, connectionId, connectionString, driverType, hostName, unifiedLogon, runService, codColigada, codFilial, codSistema, codAcesso, string.Empty, string.Empty);
        }

        public CorporePrincipal CreateCorporePrincipal(string userName, string connectionId, string connectionString, string driverType, string hostName, bool unifiedLogon, bool runService, int? codColigada, int? codFilial, string codSistema, string codAcesso, string userMail, string userFullName)
        {
            // CreateContextData gives the base principal. Company, branch and system are applied
            // only when given, while access code, mail and full name are always overwritten, even
            // with null.
            CorporePrincipal principal = SOLRITRAContextManager.CreateContextData(userName, connectionId, connectionString, driverType, hostName, unifiedLogon, runService);
            if (codColigada.HasValue) principal.CodColigada = codColigada.Value;
            if (codFilial.HasValue) principal.CodFilial = codFilial.Value;
            if (!string.IsNullOrEmpty(codSistema)) principal.CodSistema = codSistema;
            principal.CodAcesso = codAcesso;
            principal.UserMail = userMail;
            principal.UserFullName = userFullName;
            // Signing happens after the fields are set and before the principal becomes the thread
            // context, so the stored context already carries its CRC. The CRC covers only the user
            // name and the connection string, so changing other fields later does not change it.
            SignPrincipal(principal);
            SOLRITRAContextManager.SetContextData(principal);
            return principal;
        }

        /// <summary>
        /// CRC do login (usuário + conexão) que <see cref="SOLRITRAServer"/> confere a cada InitServer.
        /// </summary>
        internal static void SignPrincipal(CorporePrincipal principal)
        {
            // The connection string is lowercased before hashing, so its letter case does not
            // change the CRC. SOLRITRAJobServer.SetJobPrincipal computes the CRC with the same
            // expression and seed for job threads.
            principal.Crc = new SOLRITRACalcCRCLogin().CalcCRC(principal.Identity.Name + principal.ConnectionString.ToLower(), 7973);
        }

        /// <summary>
        /// Nome do driver do DbServices (DriverType do principal) para o provedor do alias.
        /// </summary>
        internal static string GetDriverType(DbAlias alias)
        {
            // A provider with no case of its own returns the enum member's name as the driver.
            switch (alias.DbProvider)
            {
                case ProviderType.SqlClient: return "GARMEREL.Lib.Data.SqlDriver";
                case ProviderType.OracleClient: return "GARMEREL.Lib.Data.OracleDriver";
                case ProviderType.OracleDataAccess: return "GARMEREL.Lib.Data.OracleDataAccessDriver";
                case ProviderType.DB2: return "GARMEREL.Lib.Data.DB2Driver";
                case ProviderType.MysqlClient: return "MySql.Data.MySqlClient";
                default: return alias.DbProvider.ToString();
            }
        }

        public CorporePrincipal CreateCorporePrincipalJob(string userName, string connectionId, string connectionString, string driverType, string hostName, bool unifiedLogon, bool runService, int? codColigada, int? codFilial, string codSistema, string ipAddress)
        {
            // A job principal has no access code, mail or full name. Ip and RunningAtService are
            // set after the principal was signed and made current, and the CRC does not cover
            // them.
            CorporePrincipal principal = CreateCorporePrincipal(userName, connectionId, connectionString, driverType, hostName, unifiedLogon, runService, codColigada, codFilial, codSistema, string.Empty, string.Empty, string.Empty);
            principal.Ip = ipAddress;
            principal.RunningAtService = true;
            return principal;
        }

        #endregion

        #region Dados do usuário logado

        public string GetUsrPerfil(int coligada, string usuario)
        {
            // InitServer binds DBS to the session's connection, and every method here that queries
            // through DBS calls it first.
            InitServer();
            DataTable perfis = DBS.QuerySelect("GUSRPERFIL",
                "SELECT DISTINCT CODPERFIL FROM GUSRPERFIL (NOLOCK) WHERE CODCOLIGADA = :CODCOLIGADA AND CODUSUARIO = :CODUSUARIO ORDER BY CODPERFIL",
                coligada, usuario);
            // The result is the distinct profile codes in ascending order joined by commas without
            // spaces, such as ADM,FIN, or an empty string when the user has no profile in that
            // company.
            return string.Join(",", perfis.Rows.Cast<DataRow>().Select(r => SOLRITRAConvert.ToString(r["CODPERFIL"])));
        }

        /// <summary>
        /// Permissões do usuário na funcionalidade (GAUTZMENU.TAGMENU) pelos seus perfis ativos na coligada.
        /// </summary>
        public string GetSecurityInfo(int codColigada, string codUsuario, int SecurityID)
        {
            string permissions;
            // A functionality with no entry gives an empty string, which InstantPermission treats
            // as no permission at any position.
            return GetSecurityInfos(codColigada, codUsuario).TryGetValue(SecurityID, out permissions) ? permissions : string.Empty;
        }

        /// <summary>
        /// Permissões do usuário por funcionalidade (TAGMENU → PERMISSOES), juntando os seus perfis ativos na coligada:
        /// em cada posição vale a permissão concedida por qualquer perfil. O supervisor tem todas nos seus sistemas.
        /// </summary>
        public Dictionary<int, string> GetSecurityInfos(int codColigada, string codUsuario)
        {
            InitServer();
            // The query returns one row per pair of the user's profile in the company and a
            // functionality of it; profiles whose GPERFIL.STATUS is not 1 are left out.
            DataTable dt = DBS.QuerySelect("GAUTZMENU",
                @"SELECT GAUTZMENU.TAGMENU, GAUTZMENU.PERMISSOES
                    FROM GAUTZMENU (NOLOCK), GUSRPERFIL (NOLOCK), GPERFIL (NOLOCK)
                   WHERE GUSRPERFIL.CODCOLIGADA = :CODCOLIGADA
                     AND GUSRPERFIL.CODUSUARIO = :CODUSUARIO
                     AND GAUTZMENU.CODSISTEMA = GUSRPERFIL.CODSISTEMA
                     AND GAUTZMENU.CODPERFIL = GUSRPERFIL.CODPERFIL
                     AND GPERFIL.CODSISTEMA = GUSRPERFIL.CODSISTEMA
                     AND GPERFIL.CODPERFIL = GUSRPERFIL.CODPERFIL
                     AND GPERFIL.STATUS = 1", codColigada, codUsuario);

            var result = new Dictionary<int, string>();
            foreach (DataRow row in dt.Rows)
            {
                int tag = SOLRITRAConvert.ToInt32(row["TAGMENU"]);
                string permissions = SOLRITRAConvert.ToString(row["PERMISSOES"]);
                string current;
                // The first row of a tag is stored as it is. Later rows of the same tag are merged
                // position by position, so a permission granted by any profile is kept.
                result[tag] = result.TryGetValue(tag, out current) ? MergePermissions(current, permissions) : permissions;
            }

            // Supervisor do sistema na coligada tem todas as permissões (como em SOLRITRASecurity): todas as funcionalidades
            // do menu dos sistemas em que é supervisor, mesmo sem perfil
            var sistemas = new HashSet<string>(DBS.QuerySelect("GPERMIS",
                "SELECT CODSISTEMA FROM GPERMIS (NOLOCK) WHERE CODCOLIGADA = :CODCOLIGADA AND CODUSUARIO = :CODUSUARIO AND SUPERVISOR = 1",
                codColigada, codUsuario).Rows.Cast<DataRow>().Select(r => SOLRITRAConvert.ToString(r["CODSISTEMA"]).Trim()));
            // The menu server is created only when the user supervises at least one system. The
            // system codes were trimmed before the Contains check against each functionality's
            // CodSistema.
            if (sistemas.Count > 0)
                using (IRMSMenuServer menu = SOLRITRABroker.CreateServer<IRMSMenuServer>("SOLRITRAMenuServer"))
                    AddSupervisorPermissions(menu.GetAllFunctionalities().Where(f => sistemas.Contains(f.CodSistema)), result);
            return result;
        }

        private static void AddSupervisorPermissions(IEnumerable<SystemFunctionality> functionalities, Dictionary<int, string> result)
        {
            foreach (SystemFunctionality functionality in functionalities)
            {
                int tag;
                string current;
                // Tags that do not parse as integers get no entry, but their child items are still
                // visited. Each supervised tag is merged with '****', so its first four positions
                // become granted and a longer string keeps the rest: 'N*NNN*' becomes '****N*'.
                if (int.TryParse(functionality.TagMenu, out tag))
                    result[tag] = MergePermissions(result.TryGetValue(tag, out current) ? current : null, new string('*', 4));
                // This recurses into sub-items, so nested functionalities of a supervised system
                // are granted too.
                AddSupervisorPermissions(functionality.Itens, result);
            }
        }

        public void GetLocaleInfo(out string localeId, out string currencySymbol)
        {
            InitServer();
            GetLocaleModule(DBS, out localeId, out currencySymbol);
        }

        public void GetUserInfo(out string userMail, out string userFullName, out string userGroup, out string idFluigIdentity)
        {
            InitServer();
            CorporePrincipal principal = SOLRITRAContextManager.Principal;
            // Mail and name come from GUSUARIO when the row exists; with no row, the values saved
            // on the principal at login are used.
            DataTable dt = DBS.QuerySelect("GUSUARIO", "SELECT EMAIL, NOME FROM GUSUARIO (NOLOCK) WHERE CODUSUARIO = :CODUSUARIO", principal.Identity.Name);
            userMail = dt.Rows.Count > 0 ? SOLRITRAConvert.ToString(dt.Rows[0]["EMAIL"]) : principal.UserMail;
            userFullName = dt.Rows.Count > 0 ? SOLRITRAConvert.ToString(dt.Rows[0]["NOME"]) : principal.UserFullName;
            // A principal without a company uses company 0 for the profile lookup.
            userGroup = GetUsrPerfil(principal.CodColigada.GetValueOrDefault(), principal.Identity.Name);
            idFluigIdentity = principal.IdFluigIdentity;
        }

        public void GetParams(out bool useFilialSec, out bool useCCustoSec)
        {
            InitServer();
            using (IGParamsModule gparams = SOLRITRABroker.CreateObject<IGParamsModule>("GPARAMSModule"))
            {
                gparams.SetDbServices(DBS);
                // Each flag is true only when the cached parameter is exactly 'T'; a null value
                // reads as 'F'.
                useFilialSec = SOLRITRAConvert.ToString(gparams.CachedGParams.Usasegurancafilial, "F") == "T";
                useCCustoSec = SOLRITRAConvert.ToString(gparams.CachedGParams.Usasegurancaccusto, "F") == "T";
            }
        }

        public Dictionary<string, object> GetUserLoginAndContextInfo()
        {
            string localeId, currencySymbol, userMail, userFullName, userGroupName, idFluigIdentity;
            bool useFilialSec, useCCustoSec;
            // Each of these three calls runs InitServer and lets its own exceptions through; only
            // the localization lookup below may fail quietly, leaving an empty language.
            GetLocaleInfo(out localeId, out currencySymbol);
            GetUserInfo(out userMail, out userFullName, out userGroupName, out idFluigIdentity);
            GetParams(out useFilialSec, out useCCustoSec);

            string localizationLanguage = string.Empty;
            try
            {
                using (IRMSLocalization loc = SOLRITRABroker.CreateServer<IRMSLocalization>("SOLRITRALocalizationServer"))
                    localizationLanguage = loc.GetLocalizationLanguage();
            }
            catch (Exception e)
            {
                // Sem o server de localização, o cliente fica no idioma padrão
                Trace.WriteLine("SOLRITRALoginServer: localização indisponível - " + SOLRITRAException.GetExceptionText(e));
            }

            return new Dictionary<string, object>
            {
                { "localeId", localeId },
                { "currencySymbol", currencySymbol },
                { "userMail", userMail },
                { "userFullName", userFullName },
                { "userGroupName", userGroupName },
                { "idFluigIdentity", idFluigIdentity },
                { "useFilialSec", useFilialSec },
                { "useCCustoSec", useCCustoSec },
                { "localizationLanguage", localizationLanguage }
            };
        }

        public string GetURLPortalParam()
        {
            InitServer();
            using (IGParamsModule gparams = SOLRITRABroker.CreateObject<IGParamsModule>("GPARAMSModule"))
            {
                gparams.SetDbServices(DBS);
                // This reads the cached parameters of the session's database; the overload below
                // reads GPARAMS directly on an alias without a session.
                return SOLRITRAConvert.ToString(gparams.CachedGParams.Urlportal);
            }
        }

        public string GetURLPortalParam(string alias)
        {
            // No session is needed, and an empty string comes back when the query finds no value.
            using (IDbServices dbs = OpenAliasConnection(GetDbAlias(alias)))
                return SOLRITRAConvert.ToString(dbs.QueryValue(string.Empty, "SELECT URLPORTAL FROM GPARAMS"));
        }

        public string GetSystemVersion()
        {
            // The version is that of the assembly that declares IRMSLoginServer.
            return typeof(IRMSLoginServer).Assembly.GetName().Version.ToString();
        }

        public void NotifyWin32Login()
        {
            // This only writes a trace line; without a context it logs '(sem sessão)' and an empty
            // host.
            CorporePrincipal principal = SOLRITRAContextManager.GetContextData();
            Trace.WriteLine(string.Format("SOLRITRALoginServer: login Win32 de {0} em {1}",
                principal == null ? "(sem sessão)" : principal.Identity.Name, principal == null ? string.Empty : principal.HostName));
        }

        public void ExecuteScripts(string codUsuario)
        {
            throw new NotSupportedException("SOLRITRALoginServer.ExecuteScripts: os scripts de login não fazem parte desta versão.");
        }

        #endregion

        #region Verificações pontuais (usuário já logado)

        public bool CheckInstantLoginWindows(string userName, string password, out SOLRITRALoginErrorCode errorCode, out string errorMessage)
        {
            return InstantLogin(userName, password, SOLRITRALoginSource.Windows, out errorCode, out errorMessage);
        }

        public bool CheckInstantLoginFluig(string userName, string password, out SOLRITRALoginErrorCode errorCode, out string errorMessage)
        {
            return InstantLogin(userName, password, SOLRITRALoginSource.Fluig, out errorCode, out errorMessage);
        }

        public bool CheckInstantLoginWeb(string userName, string password, out SOLRITRALoginErrorCode errorCode, out string errorMessage)
        {
            return InstantLogin(userName, password, SOLRITRALoginSource.Web, out errorCode, out errorMessage);
        }

        public bool CheckInstantLoginWindowsAndCheckDBConnection(string alias, string userName, string password, bool checkIsSupervisor, out SOLRITRALoginErrorCode errorCode, out string errorMessage)
        {
            // The credentials are checked first on the session's connection. Then the user must be
            // able to connect to the given alias and, when asked, must be a supervisor of the
            // session's system.
            if (!InstantLogin(userName, password, SOLRITRALoginSource.Windows, out errorCode, out errorMessage)) return false;

            using (var login = new SOLRITRALogin(DBS))
            {
                if (!login.TestConnection(GetDbAlias(alias), userName, out errorCode, out errorMessage))
                    return false;

                if (checkIsSupervisor && !login.GetCachedIsSupervisor(userName, SOLRITRAContextManager.Principal.CodSistema))
                    return Refuse(SOLRITRALoginErrorCode.PermissaoUsuarioNaoEncontrada, out errorCode, out errorMessage);
            }
            // TestConnection sets its own out values, so success is written as OK explicitly.
            errorCode = SOLRITRALoginErrorCode.OK;
            return true;
        }

        public bool CheckInstantPermissionWindows(string userName, string password, string hostName, int securityId, int executeId, int codColigada, string codSistema, out SOLRITRALoginErrorCode errorCode, out string errorMessage)
        {
            return InstantPermission(userName, password, SOLRITRALoginSource.Windows, securityId, executeId, codColigada, codSistema, out errorCode, out errorMessage);
        }

        public bool CheckInstantPermissionWeb(string userName, string password, string hostName, int securityId, int executeId, int codColigada, string codSistema, out SOLRITRALoginErrorCode errorCode, out string errorMessage)
        {
            return InstantPermission(userName, password, SOLRITRALoginSource.Web, securityId, executeId, codColigada, codSistema, out errorCode, out errorMessage);
        }

        public bool CheckInstantPermissionToUnblockApplication(string alias, string user, string password, int coligada, out SOLRITRALoginErrorCode loginErrorCode, out string message)
        {
            return UnblockApplication(user, password, SOLRITRALoginSource.Windows, out loginErrorCode, out message);
        }

        public bool CheckInstantPermissionToUnblockApplicationFluig(string alias, string user, string password, int coligada, out SOLRITRALoginErrorCode loginErrorCode, out string message)
        {
            return UnblockApplication(user, password, SOLRITRALoginSource.Fluig, out loginErrorCode, out message);
        }

        public bool IsUnifiedLogon(string alias)
        {
            using (var login = new SOLRITRALogin())
                return login.IsUnifiedLogon(GetDbAlias(alias));
        }

        public bool IsUnifiedLogonWithoutException(string alias)
        {
            try
            {
                return IsUnifiedLogon(alias);
            }
            catch (Exception e)
            {
                // Any failure, an unknown alias included, is traced and read as not unified.
                Trace.WriteLine("SOLRITRALoginServer.IsUnifiedLogon: " + SOLRITRAException.GetExceptionText(e));
                return false;
            }
        }

        /// <summary>
        /// Indica se o login é por LDAP sem integração (GPARAMS.LDAPLOGON = 1 e LDAPINTEG = 0) e o usuário
        /// não ignora a autenticação LDAP.
        /// </summary>
        public bool IsLogonLdapWithoutIntegration(string alias, string username, bool useCodusuario)
        {
            using (IDbServices dbs = OpenAliasConnection(GetDbAlias(alias)))
            {
                DataTable gparams = dbs.QuerySelect("GPARAMS", "SELECT LDAPLOGON, LDAPINTEG FROM GPARAMS");
                // A database without a GPARAMS row is treated as not using LDAP.
                if (gparams.Rows.Count == 0) return false;
                bool ldapLogon = SOLRITRAConvert.ToInt32(gparams.Rows[0]["LDAPLOGON"], 0) == 1;
                bool ldapInteg = SOLRITRAConvert.ToInt32(gparams.Rows[0]["LDAPINTEG"], 0) == 1;
                // The check goes on only when LDAPLOGON is 1 and LDAPINTEG is not 1; any other
                // pair returns false.
                if (!ldapLogon || ldapInteg) return false;

                // The user is looked up either by login code or by network user name. The column
                // comes from this fixed pair, and the value is passed as a parameter.
                string field = useCodusuario ? "CODUSUARIO" : "CODUSUARIOREDE";
                string ignora = SOLRITRAConvert.ToString(dbs.QueryValue("F",
                    "SELECT IGNORARAUTENTICACAOLDAP FROM GUSUARIO (NOLOCK) WHERE " + field + " = :USUARIO", username), "F");
                // A user who is not found gets the default 'F', so an unknown name returns true,
                // the same as a user who does not skip LDAP; only 'T' returns false.
                return ignora != "T";
            }
        }

        /// <summary>
        /// Usuário de rede (DOMINIOREDE\CODUSUARIOREDE) do usuário.
        /// </summary>
        public string GetUserParamsRede(string alias, string user)
        {
            using (IDbServices dbs = OpenAliasConnection(GetDbAlias(alias)))
            {
                DataTable dt = dbs.QuerySelect("GUSUARIO", "SELECT CODUSUARIOREDE, DOMINIOREDE FROM GUSUARIO (NOLOCK) WHERE CODUSUARIO = :CODUSUARIO", user);
                if (dt.Rows.Count == 0) return string.Empty;
                string rede = SOLRITRAConvert.ToString(dt.Rows[0]["CODUSUARIOREDE"]);
                string dominio = SOLRITRAConvert.ToString(dt.Rows[0]["DOMINIOREDE"]);
                // Domain and network user are joined with a backslash only when both are set.
                // Otherwise the network user alone is returned, and it may be empty.
                return string.IsNullOrEmpty(dominio) || string.IsNullOrEmpty(rede) ? rede : dominio + "\\" + rede;
            }
        }

        /// <summary>
        /// Erro (<see cref="SOLRITRALoginException"/>) se o usuário não existe, está inativo ou fora das datas de validade.
        /// </summary>
        public void CheckUserIsValid(string userName, string alias)
        {
            using (IDbServices dbs = OpenAliasConnection(GetDbAlias(alias)))
            using (var login = new SOLRITRALogin(dbs))
            {
                login.GetParams(false, SOLRITRALoginSource.Web, false);
                DataRow usuarioRow = login.SelectUsuario(dbs, userName, false);
                // A STATUS other than 1, or null read as 0, means the user is disabled. The
                // validity dates are then checked against the database server's clock.
                if (SOLRITRAConvert.ToInt32(usuarioRow["STATUS"], 0) != 1)
                    throw new SOLRITRALoginException(SOLRITRALoginErrorCode.UsuarioDesabilitado);
                SOLRITRALogin.CheckUserIsOutOfDateInRm(usuarioRow, dbs.ServerDate(), "CODUSUARIO");
            }
        }

        #endregion

        #region Senha

        public bool ChangePassword(string alias, string user, string lastPassword, string password, out string errorMssage)
        {
            using (var login = new SOLRITRALogin())
                return login.ChangePassword(GetDbAlias(alias), user, lastPassword, password, out errorMssage);
        }

        public bool ChangeDatabasePassword(string alias, string user, string dbUser, string dbPassword, out string errorMessage)
        {
            using (var login = new SOLRITRALogin())
                return login.ChangeDatabasePassword(GetDbAlias(alias), user, dbUser, dbPassword, out errorMessage);
        }

        public string ValidatePasswordComplexity(string password)
        {
            InitServer();
            // The password is checked against the complexity rules of the session's database, with
            // an empty user passed.
            return SOLRITRALogin.ValidatePasswordComplexity(DBS, string.Empty, password);
        }

        /// <summary>
        /// Gera o token de "esqueci minha senha" do usuário (válido por um dia, aceito por ChangePassword no lugar da senha atual).
        /// </summary>
        public string GenerateForgotPasswordToken(string alias, string user)
        {
            using (IDbServices dbs = OpenAliasConnection(GetDbAlias(alias)))
            {
                string codUsuario = SOLRITRAConvert.ToString(dbs.QueryValue(string.Empty,
                    "SELECT CODUSUARIO FROM GUSUARIO (NOLOCK) WHERE CODUSUARIO = :CODUSUARIO AND STATUS = 1", user));
                // Only an active user (STATUS = 1) gets a token; unknown and inactive users both
                // get UsuarioNaoCadastrado.
                if (string.IsNullOrEmpty(codUsuario))
                    throw new SOLRITRALoginException(SOLRITRALoginErrorCode.UsuarioNaoCadastrado);
                // The token is made from the user code and the database server's date.
                return SOLRITRAForgotPassword.GenerateToken(codUsuario, dbs.ServerDate());
            }
        }

        /// <summary>
        /// Envia o token de "esqueci minha senha" ao e-mail do usuário (GUSUARIO.EMAIL), pelo remetente do sistema.
        /// </summary>
        public void SendForgotPasswordToken(string alias, string user, string token)
        {
            string email;
            using (IDbServices dbs = OpenAliasConnection(GetDbAlias(alias)))
                email = SOLRITRAConvert.ToString(dbs.QueryValue(string.Empty, "SELECT EMAIL FROM GUSUARIO (NOLOCK) WHERE CODUSUARIO = :CODUSUARIO", user));
            // The address is read on a short-lived alias connection, and a user without e-mail
            // stops here before any change of session.
            if (string.IsNullOrEmpty(email))
                throw new SOLRITRAApplicationException(Properties.Resources.SLibEMailSendTokenEmailNoUser);

            // This replaces the thread's context with the session of the RMEsqueciMinhaSenha
            // service on the alias, so the mail server created next runs under that session; the
            // previous context is not restored here.
            LoginAsService(alias, "RMEsqueciMinhaSenha");
            using (IRMSMailServer mail = SOLRITRABroker.CreateServer<IRMSMailServer>("SOLRITRAMailServer"))
            {
                // The token is sent as system mail to the user's single address, as the body, with
                // the subject taken from the resources.
                mail.Send("G", 0, user, SOLRITRAMailSender.System, email, Properties.Resources.MailRecoverPassKeySubject,
                    token, false);
            }
        }

        #endregion

        #region Atualização de assemblies do cliente

        public string GetCurrentVersionFrom(string name)
        {
            string path = GetAssemblyPath(name);
            // The file version comes from the file's version resource; a name that does not
            // resolve to a file gives an empty string.
            return path == null ? string.Empty : FileVersionInfo.GetVersionInfo(path).FileVersion;
        }

        public byte[] DownloadAssembly(string name)
        {
            string path = GetAssemblyPath(name);
            // The whole file is read into memory, and null means it was not found.
            return path == null ? null : File.ReadAllBytes(path);
        }

        #endregion

        #region Tokens OAuth 1.0 e lista de actions Windows

        public CorporePrincipal ExecuteWebAndAssociateToken(string alias, string token, string user, string password, string hostName, string netWorkUser, string clientIPAddress, out SOLRITRALoginErrorCode loginErrorCode, out string errorMessage)
        {
            throw new NotSupportedException(OAuth1NotSupported);
        }

        public CorporePrincipal ExecuteWebWithToken(string alias, string token, string tokenSecret, string hostName, string netWorkUser, out SOLRITRALoginErrorCode loginErrorCode, out string errorMessage)
        {
            throw new NotSupportedException(OAuth1NotSupported);
        }

        public CorporePrincipal ExecuteWebWithToken(string alias, string token, string tokenSecret, string hostName, string netWorkUser, string clientIp, out SOLRITRALoginErrorCode loginErrorCode, out string errorMessage)
        {
            throw new NotSupportedException(OAuth1NotSupported);
        }

        public SOLRITRAAccessToken GetAccessToken(string alias, string verifier, string token, string nonce, string consumerKey, string signatureMethod, string timestamp, string version, string signature)
        {
            throw new NotSupportedException(OAuth1NotSupported);
        }

        public SOLRITRARequestToken GetRequestToken(string alias, string consumerKey, string callback, string signatureMethod, string timestamp, string version, string signature)
        {
            throw new NotSupportedException(OAuth1NotSupported);
        }

        public CorporePrincipal GetLoginWebAssociateToken(string pUser, string pPassword, string alias, string token, string nonce, string consumerKey, string signatureMethod, string timestamp, string version, string signature, string verifier, out SOLRITRAAccessToken accessToken, out SOLRITRALoginErrorCode errorCode, out string errorMessage)
        {
            throw new NotSupportedException(OAuth1NotSupported);
        }

        public CorporePrincipal GetLoginWebAssociateToken(string pUser, string pPassword, string alias, string token, string nonce, string consumerKey, string signatureMethod, string timestamp, string version, string signature, string verifier, string clientIPAddress, out SOLRITRAAccessToken accessToken, out SOLRITRALoginErrorCode errorCode, out string errorMessage)
        {
            throw new NotSupportedException(OAuth1NotSupported);
        }

        public DataTable GetWindowsActionList(string alias)
        {
            throw new NotSupportedException("SOLRITRALoginServer.GetWindowsActionList: a lista de actions Windows não faz parte desta versão.");
        }

        private const string OAuth1NotSupported = "O login por token OAuth 1.0 não faz parte desta versão; use o login por senha ou por provedor OAuth2.";

        #endregion

        #region Métodos privados

        /// <summary>
        /// Login no alias pela origem informada; cria o principal se o login é aceito.
        /// </summary>
        private CorporePrincipal DoLogin(string aliasName, string userName, string password, SOLRITRALoginSource source,
            string hostName, string networkUser, string clientIp, bool checkDbVersion,
            out SOLRITRALoginErrorCode errorCode, out string errorMessage)
        {
            DbAlias alias;
            // An unknown alias returns null with ErroConexaoBaseDados before SOLRITRALogin is
            // created.
            if (!TryGetDbAlias(aliasName, out alias, out errorCode, out errorMessage)) return null;

            string codAcesso, userMail, userFullName, connStr;
            using (var login = new SOLRITRALogin())
            {
                // Execute returns the session's connection string and may rewrite userName through
                // ref; errorCode decides whether CreatePrincipalAfterLogin builds a principal.
                connStr = login.Execute(alias, ref userName, password, source, networkUser, out errorCode, out errorMessage,
                    checkDbVersion, out codAcesso, out userMail, out userFullName);
            }
            return CreatePrincipalAfterLogin(alias, userName, connStr, hostName, networkUser, clientIp, codAcesso, userMail, userFullName, ref errorCode);
        }

        /// <summary>
        /// Cria o principal se o login foi aceito. Para quem chama o server, login aceito é <see cref="SOLRITRALoginErrorCode.OK"/>.
        /// </summary>
        private CorporePrincipal CreatePrincipalAfterLogin(DbAlias alias, string userName, string connStr, string hostName, string networkUser,
            string clientIp, string codAcesso, string userMail, string userFullName, ref SOLRITRALoginErrorCode errorCode)
        {
            // Both LoginOk and OK count as accepted. Any other code is left as it is and null is
            // returned, with the message the login produced.
            if (errorCode != SOLRITRALoginErrorCode.LoginOk && errorCode != SOLRITRALoginErrorCode.OK)
                return null;

            errorCode = SOLRITRALoginErrorCode.OK;
            // Unified logon is true exactly when a network user was given. Company, branch and
            // system are passed as null, so they stay unset on the new principal.
            CorporePrincipal principal = CreateCorporePrincipal(userName, alias.Alias, connStr, GetDriverType(alias), hostName,
                !string.IsNullOrEmpty(networkUser), alias.RunService, null, null, null, codAcesso, userMail, userFullName);
            principal.NetworkUser = networkUser;
            // Ip falls back to hostName when no client IP was given; ExecuteByPass sends an empty
            // one and so gets the machine name.
            principal.Ip = string.IsNullOrEmpty(clientIp) ? hostName : clientIp;
            return principal;
        }

        private static bool TryGetDbAlias(string aliasName, out DbAlias alias, out SOLRITRALoginErrorCode errorCode, out string errorMessage)
        {
            // The out values start as success, so callers get them unchanged when the alias
            // exists.
            errorCode = SOLRITRALoginErrorCode.OK;
            errorMessage = string.Empty;
            try
            {
                alias = DbAlias.GetDbAlias(aliasName);
                return true;
            }
            catch (Exception e)
            {
                alias = null;
                // Any failure to load the alias, including a missing name, is reported as a
                // database connection error with the exception text.
                errorCode = SOLRITRALoginErrorCode.ErroConexaoBaseDados;
                errorMessage = SOLRITRAException.GetExceptionText(e);
                return false;
            }
        }

        /// <summary>
        /// Conexão aberta com o banco do alias, com o usuário de banco do alias.
        /// </summary>
        private static IDbServices OpenAliasConnection(DbAlias alias)
        {
            string dbUser, dbPassword, connStr = string.Empty;
            // The connection uses the alias's database user from GetAliasParams. connStr is filled
            // by OpenConnection and then dropped, and a failure is raised with
            // ErroConexaoBaseDados.
            SOLRITRALogin.GetAliasParams(alias, out dbUser, out dbPassword);
            return alias.OpenConnection(dbUser, dbPassword, ref connStr, SOLRITRALoginErrorCode.ErroConexaoBaseDados);
        }

        /// <summary>
        /// Confere usuário e senha na conexão da sessão corrente.
        /// </summary>
        private bool InstantLogin(string userName, string password, SOLRITRALoginSource source, out SOLRITRALoginErrorCode errorCode, out string errorMessage)
        {
            // The check runs on the session's own connection, so it needs a logged-in session, and
            // it creates no principal.
            InitServer();
            using (var login = new SOLRITRALogin(DBS))
                login.InstantLogin(DBS, ref userName, password, source, out errorCode, out errorMessage);

            // The accepted codes are turned into OK, the same way as in CreatePrincipalAfterLogin.
            if (errorCode != SOLRITRALoginErrorCode.LoginOk && errorCode != SOLRITRALoginErrorCode.OK)
                return false;
            errorCode = SOLRITRALoginErrorCode.OK;
            return true;
        }

        /// <summary>
        /// Usuário e senha válidos e, salvo supervisor, a permissão <paramref name="executeId"/>
        /// (posição em GAUTZMENU.PERMISSOES, '*' = concedida) da funcionalidade <paramref name="securityId"/>.
        /// </summary>
        private bool InstantPermission(string userName, string password, SOLRITRALoginSource source, int securityId, int executeId,
            int codColigada, string codSistema, out SOLRITRALoginErrorCode errorCode, out string errorMessage)
        {
            if (!InstantLogin(userName, password, source, out errorCode, out errorMessage)) return false;

            // A supervisor of codSistema passes without the permission string being read.
            using (var login = new SOLRITRALogin(DBS))
                if (login.GetCachedIsSupervisor(userName, codSistema)) return true;

            string permissions = GetSecurityInfo(codColigada, userName, securityId);
            // executeId indexes the permission string. With '* *', positions 0 and 2 are granted
            // and position 1 is not; a negative index or one past the end is refused.
            if (executeId >= 0 && executeId < permissions.Length && permissions[executeId] == '*')
                return true;

            return Refuse(SOLRITRALoginErrorCode.PermissaoUsuarioNaoEncontrada, out errorCode, out errorMessage);
        }

        /// <summary>
        /// Desbloqueio da aplicação: usuário e senha válidos de um supervisor do sistema da sessão.
        /// </summary>
        private bool UnblockApplication(string user, string password, SOLRITRALoginSource source, out SOLRITRALoginErrorCode errorCode, out string errorMessage)
        {
            if (!InstantLogin(user, password, source, out errorCode, out errorMessage)) return false;

            // The system checked is the session's CodSistema, not one given by the caller.
            using (var login = new SOLRITRALogin(DBS))
                if (login.GetCachedIsSupervisor(user, SOLRITRAContextManager.Principal.CodSistema)) return true;

            return Refuse(SOLRITRALoginErrorCode.PermissaoUsuarioNaoEncontrada, out errorCode, out errorMessage);
        }

        private static bool Refuse(SOLRITRALoginErrorCode code, out SOLRITRALoginErrorCode errorCode, out string errorMessage)
        {
            errorCode = code;
            // The message is SOLRITRALogin's text for the code. Returning false lets callers write
            // return Refuse(...) directly.
            using (var login = new SOLRITRALogin())
                errorMessage = login.getLoginErrorMessage(code);
            return false;
        }

        /// <summary>
        /// Junta as permissões de dois perfis: em cada posição vale a concedida ('*') por qualquer um deles.
        /// </summary>
        private static string MergePermissions(string a, string b)
        {
            a = a ?? string.Empty;
            b = b ?? string.Empty;
            // The result is as long as the longer input, with the shorter one padded with blanks
            // and null read as empty. At each position a '*' from either wins; otherwise a's
            // non-blank character, else b's. 'N* ' and ' N*' give 'N**'; 'NN' and '*' give '*N'.
            var merged = new char[Math.Max(a.Length, b.Length)];
            for (int i = 0; i < merged.Length; i++)
            {
                char ca = i < a.Length ? a[i] : ' ';
                char cb = i < b.Length ? b[i] : ' ';
                merged[i] = ca == '*' || cb == '*' ? '*' : (ca != ' ' ? ca : cb);
            }
            return new string(merged);
        }

        private static string FindAliasBySubDomain(string url, string[] aliases)
        {
            // An empty URL means no alias by subdomain.
            if (string.IsNullOrEmpty(url)) return null;
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) && !Uri.TryCreate("http://" + url, UriKind.Absolute, out uri))
                return null;
            string[] labels = uri.Host.Split('.');
            // A host with a single label, such as localhost, never selects an alias.
            if (labels.Length < 2) return null;
            return aliases.FirstOrDefault(a => string.Equals(a, labels[0], StringComparison.OrdinalIgnoreCase));
        }

        private static string GetRequestUrl()
        {
            var context = WebOperationContext.Current;
            // The result is null outside a WCF web operation or when the request matched no URI
            // template.
            if (context == null || context.IncomingRequest == null || context.IncomingRequest.UriTemplateMatch == null)
                return null;
            return context.IncomingRequest.UriTemplateMatch.RequestUri.ToString();
        }

        /// <summary>
        /// Caminho de um assembly (.dll/.exe) da pasta do host; null se não existe. Não aceita caminhos.
        /// </summary>
        private static string GetAssemblyPath(string name)
        {
            // The name must be a bare file name. Any invalid file-name character, which includes
            // the directory separators, or any '..' makes the result null.
            if (string.IsNullOrWhiteSpace(name) || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name.Contains(".."))
                return null;
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            // The name is tried as given, then with .dll and then .exe added, and only candidates
            // ending in .dll or .exe are looked for in the host's base directory. 'Foo' finds
            // Foo.dll before Foo.exe; 'Foo.txt' is skipped as it is and then tried as Foo.txt.dll
            // and Foo.txt.exe.
            foreach (string candidate in new[] { name, name + ".dll", name + ".exe" })
            {
                string ext = Path.GetExtension(candidate);
                if (!string.Equals(ext, ".dll", StringComparison.OrdinalIgnoreCase) && !string.Equals(ext, ".exe", StringComparison.OrdinalIgnoreCase))
                    continue;
                string path = Path.Combine(baseDir, candidate);
                if (File.Exists(path)) return path;
            }
            return null;
        }

        #endregion
    }
}
