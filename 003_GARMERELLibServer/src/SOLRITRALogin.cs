/*
 * Authenticates users of a database alias against the GUSUARIO, GACESSO, GSISTEMA and GPERMIS
 * tables, and returns a connection string built from the database credentials of the user's
 * access. Execute opens a connection with the alias credentials and runs CheckLogin, which checks
 * the parameters, the user row, the password or other proof, the access, the system and the
 * permissions. It then closes that connection, reconnects with the access credentials to check the
 * upgrade state, and caches the resulting string. OAuth provider and Fluig Identity logins first
 * resolve the user and then call Execute. The checks read instance state set by GetParams and
 * OpenConnection (the current IDbServices, the parameter flags, the name column and the server
 * time), so GetParams has to run before them. The class also changes the database user,
 * application and LDAP passwords, and three static timed caches hold supervisor flags, upgrade
 * results and connection strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using Castle.DynamicProxy;
using Nemiro.OAuth;
using GARMEREL.Lib.Cache;
using GARMEREL.Lib.Communication.FluigIdentity;
using GARMEREL.Lib.Configuration;
using GARMEREL.Lib.Criptografia;
using GARMEREL.Lib.Data;
using static GARMEREL.Lib.Data.DbServices;
using GARMEREL.Lib.Data.ORM;
using GARMEREL.Lib.GParams;
using GARMEREL.Lib.Interfaces.ExternalApplication;
using GARMEREL.Lib.Login.OAuth2.Clients;
using GARMEREL.Lib.Monitoring.Tracklog;
using GARMEREL.Lib.Server.ChangePassword;
using GARMEREL.Lib.Server.LDAP;
using GARMEREL.Lib.SmartX.Intf;
using GARMEREL.Lib.TargetLog;
using GARMEREL.Lib.Utils;
using GARMEREL.Lib.UpgDB;
using GARMEREL.Lib.Version;
using Devart.Data.Oracle;
using OracleException = System.Data.OracleClient.OracleException;

namespace GARMEREL.Lib.Server
{
    // Login.RmExe/Login.LDAP são os alvos de log de TargetLog: o namespace GARMEREL.Lib.Login (clientes OAuth2) os esconderia
    using Login = GARMEREL.Lib.TargetLog.Login;

    /// <summary>
    /// One instance carries the state of one login or password operation. Dispose disposes the
    /// IDbServices only when OpenConnection created them, and it unbinds the CRC helper.
    /// </summary>
    internal class SOLRITRALogin : IDisposable
    {
        #region Módulos Entendidos Como Services
        /// <summary>
        /// Supervisor flags keyed by user, system and database id, kept for two minutes and filled
        /// by GetCachedIsSupervisor.
        /// </summary>
        internal static readonly IRMSCacheService IsSupervisorCache =
            CacheService.CreateTimedCache(
                typeof(SOLRITRALogin),
                "IsSupervisorCache",
                TimeSpan.FromMinutes(2),
                false,
                CacheIsolation.NoIsolation, true); //The cache must not cross to others contexts, only the SOLRITRALogin

        /// <summary>
        /// Records for two minutes which combinations of database id, base version and
        /// version-check flag passed CheckUpgradeKey. Only successes are stored.
        /// </summary>
        internal static readonly IRMSCacheService CheckUpgradeCache =
            CacheService.CreateTimedCache(
                typeof(SOLRITRALogin),
                "CheckUpgradeCache",
                TimeSpan.FromMinutes(2),
                false,
                CacheIsolation.NoIsolation, true); //The cache must not cross to others contexts, only the SOLRITRALogin

        /// <summary>
        /// Connection strings keyed by alias or connection id joined with the access code, kept for
        /// one day. Execute and RebuildConnectionString write them, and only
        /// RebuildConnectionString reads them.
        /// </summary>
        private static readonly IRMSCacheService ConnectionStringCache =
            CacheService.CreateTimedCache(
                typeof(SOLRITRALogin),
                "ConnectionStringCache",
                TimeSpan.FromDays(1),
                false,
                CacheIsolation.NoIsolation, true);

        /// <summary>
        /// The current database services. OpenConnection replaces them on each successful open, and
        /// InstantLogin, ChangeLdapPassword and ExecuteForOAuthProvider assign them directly.
        /// CloseConnection dereferences them, so they must be set first.
        /// </summary>
        private IDbServices _dbs;
        /// <summary>
        /// CRC checker for the GUSUARIO, GACESSO, GSISTEMA and GPERMIS rows. OpenConnection rebinds
        /// it to the new services and Dispose unbinds it.
        /// </summary>
        private CrcBase.SOLRITRACrcSecurity _crc = new CrcBase.SOLRITRACrcSecurity();
        private SOLRITRACriptografia _crypt = new SOLRITRACriptografia();
        /// <summary>
        /// Set by the RM and LDAP password checks when the password must be changed. Execute turns
        /// it into SenhaExpirada only after the upgrade check, so the access-based string is still
        /// returned with that code but is not cached.
        /// </summary>
        private bool _passwordExpired;
        /// <summary>
        /// True only after OpenConnection created the services, which tells Dispose that they are
        /// owned here.
        /// </summary>
        private bool _dbsCreated;
        /// <summary>
        /// The GUSUARIO column compared with the login name: CODUSUARIO, or CODUSUARIOREDE when
        /// GetParams finds network or LDAP logon with network codes enabled.
        /// </summary>
        private string _userNameField = "CODUSUARIO";

        /// <summary>
        /// Global parameter values copied by GetParams. They keep their defaults (false, null or
        /// zero) until GetParams runs on this instance.
        /// </summary>
        private bool _paramsUnifiedLogon;
        private bool _paramsLdapLogon;
        private string _paramsLdapPathLogon;
        private bool _paramsUsaCodUsuarioRede;
        private bool _paramsUpperCaseLogin;
        /// <summary>
        /// Maximum failed attempts, read by NotifyInvalidLogin, and lockout minutes, read by
        /// CheckStatusInRm. A lockout of zero or less keeps a disabled user out until STATUS is
        /// changed elsewhere.
        /// </summary>
        private int _paramsMaxTentativasLogin;
        private int _paramsTempoBloqueioLogin;

        /// <summary>
        /// LDAP integration settings. They are used to change LDAP passwords and, in
        /// CheckAuthenticateInLdap, to build a provider with admin credentials. The admin password
        /// is held here already decrypted.
        /// </summary>
        private bool _paramLdapIntegration;
        private string _paramsLdapPathIntegration;
        private string _paramsLdapAdminUserName;
        private string _paramsLdapAdminPassword;

        /// <summary>
        /// Network user passed to Execute. For unified Windows logon it is compared with the user's
        /// name column.
        /// </summary>
        private string _networkUser;
        /// <summary>
        /// Server time taken by GetParams. The validity and lockout checks compare against it, not
        /// against the local clock.
        /// </summary>
        private DateTime _agora;
        #endregion

        /// <summary>
        /// Leaves the services unset. The entry points that call OpenConnection set them later.
        /// </summary>
        public SOLRITRALogin()
        {
        }

        /// <summary>
        /// Uses services owned by the caller. _dbsCreated stays false, so Dispose will not dispose
        /// them.
        /// </summary>
        public SOLRITRALogin(IDbServices dbs)
        {
            _dbs = dbs;
        }

        /// <summary>
        /// Maps a login code to its localized resource text. Any code not listed here, including
        /// ErroDesconhecido, gets the unknown-error text.
        /// </summary>
        public string getLoginErrorMessage(SOLRITRALoginErrorCode errorCode)
        {
            switch (errorCode)
            {
                case SOLRITRALoginErrorCode.LoginOk:
                    return Properties.Resources.SLibErrorLoginMessage_LoginOk;

                case SOLRITRALoginErrorCode.UsuarioNaoCadastrado:
                    return Properties.Resources.SLibErrorLoginMessage_UsuarioNaoCadastrado;

                case SOLRITRALoginErrorCode.CRCInvalidoUsuario:
                    return Properties.Resources.SLibErrorLoginMessage_CRCInvalido;

                case SOLRITRALoginErrorCode.UsuarioDesabilitado:
                    return Properties.Resources.SLibErrorLoginMessage_UsuarioDesabilitado;

                case SOLRITRALoginErrorCode.UsuarioSemValidade:
                    return Properties.Resources.SLibErrorLoginMessage_UsuarioSemValidade;

                case SOLRITRALoginErrorCode.SenhaInvalida:
                    return Properties.Resources.SLibErrorLoginMessage_SenhaInvalida;

                case SOLRITRALoginErrorCode.ExcedeuNumeroTentativasLogin:
                    return Properties.Resources.SLibErrorLoginMessage_ExcedeuNumTentativas;

                case SOLRITRALoginErrorCode.SenhaExpirada:
                    return Properties.Resources.SLibErrorLoginMessage_SenhaExpirada;

                case SOLRITRALoginErrorCode.AcessoAoBDNaoEncontrado:
                    return Properties.Resources.SLibErrorLoginMessage_AcessoAoBDNaoEncontrado;

                case SOLRITRALoginErrorCode.CRCInvalidoAcessoBDados:
                    return Properties.Resources.SLibErrorLoginMessage_DBAccessInvalidCRC;

                case SOLRITRALoginErrorCode.SistemaNaoEncontradoParaAcesso:
                    return Properties.Resources.SLibErrorLoginMessage_SistemaNaoEncotnrado;

                case SOLRITRALoginErrorCode.CRCInvalidoSistemaGeral:
                    return Properties.Resources.SLibErrorLoginMessage_SystemInvalidCRC;

                case SOLRITRALoginErrorCode.PermissaoUsuarioNaoEncontrada:
                    return Properties.Resources.SLibErrorLoginMessage_PermissionNotFound;

                case SOLRITRALoginErrorCode.CRCInvalidoParametrosGerais:
                    return Properties.Resources.SLibErrorLoginMessage_ParamsInvalidCRC;

                case SOLRITRALoginErrorCode.ErroConexaoBaseDados:
                    return Properties.Resources.SLibErrorLoginMessage_CannotConnect;

                case SOLRITRALoginErrorCode.ErroAcessoBaseDados:
                    return Properties.Resources.SLibErrorLoginMessage_CannotAccessDB;

                case SOLRITRALoginErrorCode.ErroAcessoTabela:
                    return Properties.Resources.SLibErrorLoginMessage_CannotAccessTable;

                case SOLRITRALoginErrorCode.UsuarioSemAcessoPortal:
                    return Properties.Resources.SLibErrorLoginMessage_UserCannotAccessPortal;

                case SOLRITRALoginErrorCode.DBVersionNaoCompativel:
                    return Properties.Resources.SLibErrorLoginMessage_IncompatibleDbVersion;

                case SOLRITRALoginErrorCode.AppVersionNaoCompativel:
                    return Properties.Resources.SLibErrorLoginMessage_IncompatibleAppVersion;

                case SOLRITRALoginErrorCode.SemLicencaDisponivel:
                    return Properties.Resources.SLibErrorLoginMessage_NoLicenceAvailable;

                case SOLRITRALoginErrorCode.ExisteMaisDeUmUsuarioComMesmoCodigoExterno:
                    return Properties.Resources.MultipleUsers;

                case SOLRITRALoginErrorCode.UsuarioSemPermissaoFluig:
                    return Properties.Resources.SLibErrorLoginMessage_RestrictedUser;

                case SOLRITRALoginErrorCode.PasswordHashCreatedWithSuccess:
                    return Properties.Resources.SLibErrorLoginMessage_NewHashGenerate;

                case SOLRITRALoginErrorCode.ErroDesconhecido:
                default:
                    return Properties.Resources.SLibErrorLoginMessage_ErroDesconhecido;
            }
        }

        /// <summary>
        /// Opens a connection with the alias credentials only to read the Unifiedlogon parameter,
        /// and returns it.
        /// </summary>
        public bool IsUnifiedLogon(DbAlias alias)
        {
            string connStr = "";
            string userPassword;
            string senhaBanco;

            GetAliasParams(alias, out userPassword, out senhaBanco);
            OpenConnection(alias, userPassword, senhaBanco, ref connStr, SOLRITRALoginErrorCode.ErroConexaoBaseDados);

            // With isUnifiedLogonCheck true, GetParams returns before CheckDbVersion when unified
            // logon is off. The version is therefore checked only when unified logon is on.
            GetParams(true, SOLRITRALoginSource.Windows, true);

            CloseConnection();

            return _paramsUnifiedLogon;
        }

        /// <summary>
        /// Delegates with checkDbVersion false, so the per-user LDAP flag, the duplicate-user check
        /// and the database version check are all skipped.
        /// </summary>
        public string Execute(DbAlias alias, ref string username, string password, SOLRITRALoginSource source,
                              string networkUser, out SOLRITRALoginErrorCode errorCode, out string errorMessage,
                              out string codAcesso, out string userMail, out string userFullName)
        {
            return Execute(alias, ref username, password, source, networkUser, out errorCode, out errorMessage, false, out codAcesso, out userMail, out userFullName);
        }

        /// <summary>
        /// Returns the access-based connection string. On failure it returns whatever string the
        /// last OpenConnection built, so callers must read errorCode. username comes back as the
        /// CODUSUARIO found. No exception escapes: login codes pass through unchanged, and other
        /// exceptions become ErroDesconhecido.
        /// </summary>
        public string Execute(DbAlias alias, ref string username, string password, SOLRITRALoginSource source, string networkUser,
                              out SOLRITRALoginErrorCode errorCode, out string errorMessage, bool checkDbVersion, out string codAcesso, out string userMail, out string userFullName)
        {
            errorCode = SOLRITRALoginErrorCode.LoginOk;
            errorMessage = "";
            string connStr = "";

            _networkUser = networkUser;
            codAcesso = string.Empty;
            userMail = string.Empty;
            userFullName = string.Empty;

            try
            {
                //Na criacao da variavel temos a garantia que esse server esta disponivel, pois caso nao esteja... ira disparar uma execeção.
                using (IRMSLocalization locService = SOLRITRABroker.CreateServer<IRMSLocalization>("SOLRITRALocalizationServer"))
                {
                    // An empty language keeps the thread's current UI culture. The resource
                    // messages produced below follow either the chosen culture or the existing
                    // one.
                    string cultureInfo = locService.GetLocalizationLanguage();
                    if (!string.IsNullOrEmpty(cultureInfo))
                        //Passo 1, atribui a cultura escolhida pelo usuário no sistema
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(cultureInfo);
                }
            }
            catch
            {
                //Se o serviço não estiver configurado, executa no padrão da DLL de localização.
            }

            try
            {
                string userPassword;
                string senhaBanco;

                // The first connection uses the alias credentials, or the fallbacks from
                // GetAliasParams, only to read the login tables.
                GetAliasParams(alias, out userPassword, out senhaBanco);
                OpenConnection(alias, userPassword, senhaBanco, ref connStr, SOLRITRALoginErrorCode.ErroConexaoBaseDados);
                try
                {
                    // CheckLogin overwrites userPassword and senhaBanco with the access's
                    // decrypted database credentials, which the second connection uses.
                    CheckLogin(ref username, password, source, out userPassword, out senhaBanco, checkDbVersion, out codAcesso, out userMail, out userFullName);
                }
                finally
                {
                    CloseConnection();
                }

                // Reconnecting with the access credentials proves that they work. A failure here
                // reports ErroAcessoBaseDados instead of ErroConexaoBaseDados, and from here on
                // connStr holds the access-based string.
                OpenConnection(alias, userPassword, senhaBanco, ref connStr, SOLRITRALoginErrorCode.ErroAcessoBaseDados);
                try
                {
                    // ByPass logins skip the upgrade lock check.
                    if (source != SOLRITRALoginSource.ByPass)
                        CheckUpgradeKey(_dbs, checkDbVersion);
                }
                finally
                {
                    CloseConnection();
                }

                // Checked only after the second connection is closed, so an expired password still
                // yields the built string together with the SenhaExpirada code, and the cache
                // write is skipped.
                if (_passwordExpired)
                {
                    throw new SOLRITRALoginException(SOLRITRALoginErrorCode.SenhaExpirada);
                }

                // For example, alias X with access code 7 gives the key X_7, which
                // RebuildConnectionString reads when its connection id matches.
                var key = string.Join("_", alias.Alias, codAcesso);
                ConnectionStringCache.Put(key, connStr);
            }
            catch (SOLRITRALoginException e)
            {
                errorCode = e.Error;
                errorMessage = SOLRITRAException.GetExceptionText(e);
            }
            catch (Exception e)
            {
                errorCode = SOLRITRALoginErrorCode.ErroDesconhecido;
                errorMessage = SOLRITRAException.GetExceptionText(e);
            }

            // connStr is returned on every path, whether the login succeeded or not.
            return connStr;
        }

        /// <summary>
        /// Opens and then closes a connection with the alias credentials. Failures are rethrown as
        /// plain exceptions whose text starts with the code name, as in "ErroConexaoBaseDados -
        /// message".
        /// </summary>
        public void TestConnection(DbAlias alias)
        {
            string connStr = "";
            string userPassword;
            string senhaBanco;

            GetAliasParams(alias, out userPassword, out senhaBanco);
            try
            {
                OpenConnection(alias, userPassword, senhaBanco, ref connStr, SOLRITRALoginErrorCode.ErroConexaoBaseDados);
                CloseConnection();
            }
            catch (SOLRITRALoginException e)
            {
                throw new Exception("{0} - {1}".FormatWith(e.Error, SOLRITRAException.GetExceptionText(e)));
            }
            catch (Exception e)
            {
                throw new Exception("{0} - {1}".FormatWith(SOLRITRALoginErrorCode.ErroDesconhecido, SOLRITRAException.GetExceptionText(e)));
            }
        }

        /// <summary>
        /// Needs _dbs to be set already: it reads the user's CODACESSO through those services,
        /// decrypts the access credentials and opens a connection with them. It returns false with
        /// the code and message instead of throwing.
        /// </summary>
        internal bool TestConnection(DbAlias alias, string userName, out SOLRITRALoginErrorCode errorCode, out string errorMessage)
        {
            errorMessage = string.Empty;
            errorCode = SOLRITRALoginErrorCode.LoginOk;
            try
            {
                string connStr = "";

                // The lock hint comes from the dialect of the current services. An unknown user
                // and an empty access code both end as AcessoAoBDNaoEncontrado.
                string selectCodAcesso = "SELECT CODACESSO FROM GUSUARIO " + _dbs.Dialect.NoLockStatment + " WHERE CODUSUARIO = :CODUSUARIO";
                string codAcesso = SOLRITRAConvert.ToString(_dbs.QueryValue(string.Empty, selectCodAcesso, new object[] { userName }));
                if (string.IsNullOrEmpty(codAcesso))
                    throw new SOLRITRALoginException(SOLRITRALoginErrorCode.AcessoAoBDNaoEncontrado);

                String userPassword;
                string senhaBanco;
                CheckAcesso(codAcesso, out userPassword, out senhaBanco);

                OpenConnection(alias, userPassword, senhaBanco, ref connStr, SOLRITRALoginErrorCode.ErroConexaoBaseDados);
                CloseConnection();

                return true;
            }
            catch (SOLRITRALoginException e)
            {
                errorCode = e.Error;
                errorMessage = SOLRITRAException.GetExceptionText(e);
            }
            catch (Exception e)
            {
                errorCode = SOLRITRALoginErrorCode.ErroDesconhecido;
                errorMessage = SOLRITRAException.GetExceptionText(e);
            }
            return false;
        }

        /// <summary>
        /// Checks a login over services the caller has already opened, with version checks on. It
        /// builds no connection string, and its finally block closes the caller's connection.
        /// </summary>
        internal void InstantLogin(IDbServices dbs, ref string username, string password, SOLRITRALoginSource source,
                                  out SOLRITRALoginErrorCode errorCode, out string errorMessage)
        {
            this._dbs = dbs;
            // The CRC checker must point at the same services before CheckLogin reads any rows.
            _crc.SetDbServices(dbs);

            errorCode = SOLRITRALoginErrorCode.LoginOk;
            errorMessage = "";

            try
            {
                try
                {
                    string userPassword;
                    string senhaBanco;
                    string codAcesso, userMail, userFullName;
                    CheckLogin(ref username, password, source,
                        out userPassword, out senhaBanco, true, out codAcesso, out userMail, out userFullName);
                }
                finally
                {
                    // This close also runs after a failed check, before the error is turned into
                    // output values.
                    CloseConnection();
                }
            }
            catch (SOLRITRALoginException e)
            {
                errorCode = e.Error;
                errorMessage = SOLRITRAException.GetExceptionText(e);
            }
            catch (Exception e)
            {
                errorCode = SOLRITRALoginErrorCode.ErroDesconhecido;
                errorMessage = SOLRITRAException.GetExceptionText(e);
            }
        }

        #region ChangePassword
        /// <summary>
        /// Builds the complexity rule service for the old and new password and returns its error
        /// text. It returns null when there is no error, and an empty string also becomes null.
        /// </summary>
        public static string ValidatePasswordComplexity(IDbServices dbs, string lastPassword, string password)
        {
            // Valida a complexidade da senha
            ChangePassParams changePassParams = new ChangePassParams(dbs, lastPassword, password);
            IRMSComplexityPasswordService service = SOLRITRAChangePasswordFactory.Create<IRMSComplexityPasswordService>(changePassParams);
            string erro = service.ValidatePasswordComplexity();
            return !string.IsNullOrEmpty(erro) ? erro : null;
        }

        /// <summary>
        /// Evento disparado, para fazer validação de complexidade de senha adicional no Rm. Exe.
        /// </summary>
        /// <param name="lastPassword">Senha Antiga</param>
        /// <param name="password">Nova senha</param>
        /// <param name="user">Usuario</param>
        public virtual void OnBeforeValidatePassword(string lastPassword, string password, string user)
        {
            // The arguments carry the uppercase-login flag from the last GetParams, so handlers
            // know whether login passwords are upper-cased.
            var args = new PasswordComplexityArgs(lastPassword, password, user, _paramsUpperCaseLogin);
            if (this.BeforeValidatePassword != null) BeforeValidatePassword(this, args);
        }

        //Evento capaz de realizar ação adicional ao RM.
        internal event ValidatePasswordComplexityEventHandle AfterValidatePassword;
        /// <summary>
        /// ChangePassword raises Before ahead of the built-in complexity check and After once that
        /// check passes. Each event is raised only when a handler is attached.
        /// </summary>
        internal event ValidatePasswordComplexityEventHandle BeforeValidatePassword;

        /// <summary>
        /// Evento disparado, para fazer validação de complexidade de senha adicional no Rm. Exe.
        /// </summary>
        /// <param name="lastPassword">Senha Antiga</param>
        /// <param name="password">Nova senha</param>
        /// <param name="user">Usuario</param>
        public virtual void OnAfterValidatePassword(string lastPassword, string password, string user)
        {
            // Called only after ValidatePasswordComplexity has returned no error.
            var args = new PasswordComplexityArgs(lastPassword, password, user, _paramsUpperCaseLogin);
            if (this.AfterValidatePassword != null) AfterValidatePassword(this, args);
        }

        /// <summary>
        /// Changes a user's RM password, accepting a user code or e-mail. It verifies the old
        /// password or a reset token, checks complexity and history, and writes the new hash,
        /// expiry and CRC to GUSUARIO in a transaction. With LDAP integration it then mirrors the
        /// change in LDAP. Rule failures and login exceptions return false with the text in
        /// ErrorMssage, while validation exceptions are rethrown.
        /// </summary>
        public bool ChangePassword(DbAlias alias, string user, string lastPassword, string password, out string ErrorMssage)
        {
            try
            {
                string connStr = "";
                string userPassword;
                string senhaBanco;

                GetAliasParams(alias, out userPassword, out senhaBanco);
                OpenConnection(alias, userPassword, senhaBanco, ref connStr, SOLRITRALoginErrorCode.ErroConexaoBaseDados);

                // Also runs the database version check, because isUnifiedLogonCheck is false and
                // checkDbVersion is true. A mismatch surfaces as a login exception.
                GetParams(false, SOLRITRALoginSource.Windows, true);
                // The row comes from the alias connection and is edited and reused for the UPDATE,
                // the CRC and the rollback snapshot below.
                DataRow gUsuarioRow = SelectUsuario(_dbs, user, true);
                //Busca o codigo do usuario e da rede caso o parametro esteja usacodUsuariorede.
                bool isEmail = SOLRITRAValidation.ValidEmail(user);
                string codUsuario = user;
                var codUsuarioCorpore = SOLRITRAConvert.ToString(gUsuarioRow["CODUSUARIO"]);
                // The LDAP name is used only when integration is on and the user's
                // IGNORARAUTENTICACAOLDAP is 'F'. In that case an e-mail login maps to the value
                // of the name column chosen by GetParams; otherwise an e-mail maps to CODUSUARIO.
                // A plain code is kept as typed.
                bool getUsuarioRede = _paramLdapIntegration &&
                                      SOLRITRAConvert.ToString(gUsuarioRow["IGNORARAUTENTICACAOLDAP"], string.Empty) == "F";
                if (getUsuarioRede && isEmail)
                    codUsuario = SOLRITRAConvert.ToString(gUsuarioRow[_userNameField]);
                else if (isEmail)
                    codUsuario = codUsuarioCorpore;


                // Handlers receive the RM user code, not the typed e-mail or network name.
                OnBeforeValidatePassword(lastPassword, password, codUsuarioCorpore);

                // Valida a complexidade da senha
                ErrorMssage = ValidatePasswordComplexity(_dbs, lastPassword, password);
                if (!string.IsNullOrEmpty(ErrorMssage)) return false;

                OnAfterValidatePassword(lastPassword, password, codUsuarioCorpore);

                // A reset token replaces the old password. It must be valid for this user at the
                // server date, and the last valid access must not be later than one day before the
                // token date. Example: with a token dated the 10th at 10:00 the limit is the 9th
                // at 10:00, so a last access on the 9th at 08:00 passes, and one at 12:00 gives
                // UsuarioTrocaSenhaNaoEstaLogado.
                if (SOLRITRAForgotPassword.IsToken(lastPassword))
                {
                    try
                    {
                        var dataUltimoLogin = SOLRITRAConvert.ToDateTime(gUsuarioRow["DATAULTIMOACESSOVALIDO"], DateTime.MinValue);
                        DateTime dataToken;

                        if (!SOLRITRAForgotPassword.IsValidToken(user, _dbs.ServerDate(), lastPassword, out dataToken)
                            || dataUltimoLogin > dataToken.AddDays(-1))
                            throw new SOLRITRALoginException(SOLRITRALoginErrorCode.UsuarioTrocaSenhaNaoEstaLogado);
                    }
                    catch
                    {
                        // The connection is closed here because the finally block of the
                        // transaction below is never reached on this path.
                        CloseConnection();
                        throw;
                    }
                }
                else
                {
                    try
                    {
                        string codAcesso, userMail, userFullName;
                        // Checking the old password through the full login path also updates the
                        // lockout counters when it fails. The finally block reconnects with the
                        // access credentials, so the update runs as that database user.
                        CheckLogin(ref user, lastPassword, SOLRITRALoginSource.Windows,
                            out userPassword, out senhaBanco, true, out codAcesso, out userMail, out userFullName);
                    }
                    finally
                    {
                        CloseConnection();
                        OpenConnection(alias, userPassword, senhaBanco, ref connStr,
                            SOLRITRALoginErrorCode.ErroConexaoBaseDados);
                    }
                }

                try
                {
                    _dbs.BeginTransaction();
                    // The new password is upper-cased before hashing when the uppercase-login
                    // parameter is on, which matches how CheckPasswordInRm compares passwords.
                    string senhaMd5 = _paramsUpperCaseLogin ? password.ToUpper() : password;
                    // Example: DIASEXPSENHA of 30 on the 1st gives an expiry on the 31st. A value
                    // of 0 gives today, which CheckPasswordIsExpiredInRm ignores because the day
                    // count is zero.
                    int diasExpiraPs = SOLRITRAConvert.ToInt32(gUsuarioRow["DIASEXPSENHA"], 0); //Validade da senha em dias
                    DateTime dataUltimoLoginPs =
                        DateTime.Today.AddDays(diasExpiraPs); //validade da senha = Hoje + dias de validade da senha
                    var changePassParams = new ChangePassParams(_dbs, lastPassword, senhaMd5, codUsuarioCorpore);
                    IRMSHistoryPasswordService historyService =
                        SOLRITRAChangePasswordFactory.Create<IRMSHistoryPasswordService>(changePassParams);

                    //Verifica se a senha está dentro do período de repetição
                    ErrorMssage = historyService.ValidateLastPasswordHistory();
                    if (!string.IsNullOrEmpty(ErrorMssage))
                    {
                        _dbs.Rollback();
                        return false;
                    }

                    //Atualizaca a hash da senha de acordo com o algoritmo
                    using (IRMSHashModule hashService = SOLRITRABroker.CreateObject<IRMSHashModule>("SOLRITRAHashModule"))
                    {
                        hashService.SetDbServices(_dbs);
                        // The hash replaces senhaMd5, so the UPDATE and the history update below
                        // both work with the hashed value.
                        senhaMd5 = hashService.GeneratePasswordWithDefinedHashAlgorithm(senhaMd5);
                    }

                    // Snapshot of the old values, taken before the row is modified. If the LDAP
                    // change fails after the commit, these values are written back.
                    var rowValues = new
                    {
                        senha = gUsuarioRow["SENHA"],
                        controle = gUsuarioRow["CONTROLE"],
                        DtaExpSenha = gUsuarioRow["DTAEXPSENHA"],
                        ObrigaAlterarSenha = gUsuarioRow["OBRIGAALTERARSENHA"]
                    };

                    gUsuarioRow["SENHA"] = senhaMd5;
                    gUsuarioRow["DTAEXPSENHA"] = dataUltimoLoginPs;
                    gUsuarioRow["OBRIGAALTERARSENHA"] = CorporeConstantes.BooleanConstantes.F;
                    gUsuarioRow.AcceptChanges();
                    // Parameters bind by position, in the order of the array below. RECMODIFIEDBY
                    // and CODUSUARIO both receive the user's RM code, and INTERNO1 is cleared on
                    // each change.
                    const string sql = @"UPDATE GUSUARIO SET  RECMODIFIEDON = $DATE,
                           RECMODIFIEDBY = :RECMODIFIEDBY,
                           SENHA = :SENHA,
                           CONTROLE = :CONTROLE,                          
                           DTAEXPSENHA = :DTAEXPSENHA,
                           OBRIGAALTERARSENHA = :OBRIGAALTERARSENHA, 
                           INTERNO1 = NULL   
                              WHERE  CODUSUARIO = :CODUSUARIO";

                    // The CRC is computed from the row after the new SENHA, DTAEXPSENHA and
                    // OBRIGAALTERARSENHA have been set, so CONTROLE matches the stored values.
                    _dbs.QueryExec(sql, new object[]
                        {
                            codUsuarioCorpore, senhaMd5, _crc.CalcCRCUsuario(gUsuarioRow), dataUltimoLoginPs,
                            CorporeConstantes.BooleanConstantes.F, codUsuarioCorpore
                        });

                    //Atualiza o histórico de senhas
                    ErrorMssage = historyService.UpdateLastPasswordHistory(true);
                    if (!string.IsNullOrEmpty(ErrorMssage))
                    {
                        _dbs.Rollback();
                        return false;
                    }

                    // commit records that the database change is durable, and changed records that
                    // LDAP succeeded. A failure before the commit rolls back. A failure after the
                    // commit, with LDAP unchanged, writes the snapshot back.
                    var commit = false;
                    var changed = false;
                    try
                    {
                        _dbs.Commit();
                        commit = true;

                        //If flag unified login and update password in ldap
                        if (_paramLdapIntegration && getUsuarioRede)
                        {
                            // LDAP receives the old and new passwords exactly as typed, not the
                            // upper-cased or hashed forms.
                            changed = DoChangeLdapPassword(codUsuario, lastPassword, password);
                            if (!changed)
                                throw new SOLRITRAValidateException(String.Format(Properties.Resources.S_LDAPChangePasswordError, codUsuario));
                        }
                    }
                    catch (Exception e)
                    {
                        ErrorMssage = e.Message;
                        if (!commit)
                        {
                            _dbs.Rollback();
                        }

                        if (!changed && commit)
                        {
                            // A fresh connection is opened, and the old SENHA, CONTROLE,
                            // DTAEXPSENHA and OBRIGAALTERARSENHA are written back with the same
                            // UPDATE, outside any transaction.
                            OpenConnection(alias, userPassword, senhaBanco, ref connStr, SOLRITRALoginErrorCode.ErroConexaoBaseDados);
                            _dbs.QueryExec(sql,
                                new object[]
                                    {
                            codUsuarioCorpore, rowValues.senha, rowValues.controle, rowValues.DtaExpSenha, rowValues.ObrigaAlterarSenha, codUsuarioCorpore
                                });
                        }
                        // Every failure in this block, including the LDAP error raised above,
                        // returns false with the exception text.
                        return false;
                    }
                }
                finally
                {
                    CloseConnection();
                }

                ErrorMssage = "";
                return true;
            }
            catch (SOLRITRALoginException e)
            {
                // Login failures, such as a wrong old password or a rejected token, become a false
                // result with the exception message.
                ErrorMssage = e.Message;
                return false;

            }
            catch (SOLRITRAValidateException e)
            {
                throw new SOLRITRAValidateException(e.Message);
            }
        }

        /// <summary>
        /// Stores new encrypted database credentials in the user's GACESSO row after proving that
        /// they connect. The DbAlias passed in is changed to carry the new user and password, and
        /// the caller keeps those values. Any failure, including a failed connection test, returns
        /// false with the invalid-credentials text followed by the error.
        /// </summary>
        public bool ChangeDatabasePassword(DbAlias dbAlias, string user, string dbUser, string dbPassword, out string errorMessage)
        {
            try
            {
                string connStr = null; _userNameField = "CODUSUARIO";
                dbAlias.UserName = dbUser;
                dbAlias.Password = dbPassword;

                // TestConnection throws when the new credentials are rejected, and that exception
                // lands in the catch below.
                TestConnection(dbAlias);

                dbAlias.GetConnection(ref connStr);

                // These services are opened with the new credentials and disposed at the end of
                // the block. This path never touches _dbs.
                using (IDbServices dbs = dbAlias.OpenConnection(dbUser, dbPassword, ref connStr, SOLRITRALoginErrorCode.LoginOk))
                {
                    var encryption = new SOLRITRACriptografia();
                    // The lookup uses whatever parameter fields this instance already holds,
                    // because GetParams is not called here.
                    DataRow gUsuarioRow = SelectUsuario(dbs, user, true);
                    string codAcesso = SOLRITRAConvert.ToString(gUsuarioRow["CODACESSO"]);

                    var crcSecurity = new CrcBase.SOLRITRACrcSecurity();
                    DataTable gAcesso = dbs.QuerySelect("GACESSO", "SELECT GACESSO.* FROM GACESSO WHERE  CODACESSO = :CODACESSO", codAcesso);
                    if (gAcesso.Rows.Count == 0)
                    {
                        errorMessage = Properties.Resources.SLibUsuarioSenhaAcessoBancodadosInvalido;
                        return false;
                    }

                    DataRow gAcessoRow = gAcesso.Rows[0];
                    var encDbUserName = encryption.EncryptCorporeLogin(dbAlias.UserName);
                    var encDbPassword = encryption.EncryptCorporeLogin(dbAlias.Password);
                    // Encrypted values longer than 255 characters are refused before anything is
                    // written.
                    if (encDbUserName.Length > 255 || encDbPassword.Length > 255)
                    {
                        errorMessage = Properties.Resources.InvalidUsernameOrPasswordAfterEncrypt;
                        return false;
                    }

                    gAcessoRow["DBUSERNAME"] = encDbUserName;
                    gAcessoRow["DBPASSWORD"] = encDbPassword;
                    // DONOTABELA is set to 0 and the CRC is recalculated after the new values, so
                    // CheckAcesso accepts the row on later logins.
                    gAcessoRow["DONOTABELA"] = 0;
                    gAcessoRow["CONTROLE"] = crcSecurity.CalcCRCAcesso(gAcessoRow);

                    // Only modified rows are written, with the application user recorded as the
                    // author.
                    dbs.QueryUpdate(gAcesso, DbServices.UpdateMode.smModified, user);
                }

                errorMessage = Properties.Resources.SLibUsuarioSenhaAlteradoComSucesso;
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = "{0}: {1}".FormatWith(Properties.Resources.SLibUsuarioSenhaAcessoBancodadosInvalido, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Binds this instance to the caller's services, recreating the CRC helper if Dispose has
        /// cleared it, and then delegates.
        /// </summary>
        public void ChangeLdapPassword(string user, string lastPassword, string password, IDbServices dbServices)
        {
            _dbs = dbServices;

            if (_crc == null)
                _crc = new CrcBase.SOLRITRACrcSecurity();


            _crc.SetDbServices(dbServices);

            ChangeLdapPassword(user, lastPassword, password);
        }

        /// <summary>
        /// Loads the parameters over _dbs, including the version check, and changes the LDAP
        /// password only when LDAP integration is on. The LDAP result is not reported to the
        /// caller.
        /// </summary>
        public void ChangeLdapPassword(string user, string lastPassword, string password)
        {
            GetParams(false, SOLRITRALoginSource.Windows, true);
            if (_paramLdapIntegration)
                DoChangeLdapPassword(user, lastPassword, password);
        }

        /// <summary>
        /// Uses the integration path and admin credentials loaded by GetParams, so it must follow a
        /// GetParams call. It returns the provider's success flag.
        /// </summary>
        private bool DoChangeLdapPassword(string user, string lastPassword, string password)
        {
            //if flag unified login and update password in ldap
            IRMSLdapProvider ldapProvider = SOLRITRALdapProvider.GetProvider();

            //Change password
            bool changed = ldapProvider.ChangePassword(this._paramsLdapPathIntegration, this._paramsLdapAdminUserName,
                this._paramsLdapAdminPassword, user, lastPassword, password);
            return changed;
        }

        #endregion

        #region private methods
        /// <summary>
        /// Falls back to fixed default values when the alias leaves its user or password empty.
        /// </summary>
        public static void GetAliasParams(DbAlias alias, out string dbUser, out String dbPassword)
        {
            dbUser = string.IsNullOrEmpty(alias.UserName) ? "SYSDBA" : alias.UserName;
            dbPassword = string.IsNullOrEmpty(alias.Password) ? "masterkey" : alias.Password;
        }

        /// <summary>
        /// Builds the connection string, creates services through the fluent factory and opens
        /// them. The string is written to the ref argument before the open, so callers see it even
        /// when opening fails. _dbs, the owned flag and the CRC binding change only after a
        /// successful open.
        /// </summary>
        private void OpenConnection(DbAlias alias, string dbUser, string dbPassword, ref string connectionString, SOLRITRALoginErrorCode raiseCodeOnError)
        {
            if (alias.DbType == DatabaseType.DbUnknown)
                throw new SOLRITRAValidateException(Properties.Resources.SLibValidLoginTipoBancoDeDadosDesconhecido);

            // Monta a string de conexão
            connectionString = BuildConnectionString(alias, dbUser, dbPassword);

            // Cria os serviços
            IDbServices dbs = DbServicesBuilderExtension.DbServices(SOLRITRAFluentFactory.Current, alias.DbProvider, connectionString, false);
            try
            {
                dbs.OpenConnection();
            }
            catch (System.Data.SqlClient.SqlException e)
            {
                // This SQL Server error number, like Oracle code 1017 below, is reported as
                // UsuarioSenhaBancoDadosInvalido instead of the code passed in.
                if (e.Number == 18456)
                {
                    raiseCodeOnError = SOLRITRALoginErrorCode.UsuarioSenhaBancoDadosInvalido;
                }

                throw new SOLRITRALoginException(raiseCodeOnError);
            }
            catch (OracleException e)
            {
                // The same mapping is applied to both Oracle client libraries.
                if (e.Code == 1017)
                {
                    raiseCodeOnError = SOLRITRALoginErrorCode.UsuarioSenhaBancoDadosInvalido;
                }

                throw new SOLRITRALoginException(raiseCodeOnError);
            }
            catch (Devart.Data.Oracle.OracleException e)
            {
                if (e.Code == 1017)
                {
                    raiseCodeOnError = SOLRITRALoginErrorCode.UsuarioSenhaBancoDadosInvalido;
                }

                throw new SOLRITRALoginException(raiseCodeOnError);
            }
            catch
            {
                // Any other failure keeps the caller's code. The original exception is not
                // attached.
                throw new SOLRITRALoginException(raiseCodeOnError);
            }

            // A connection that failed to open never replaces the services currently held.
            this._dbs = dbs;
            this._dbsCreated = true;
            this._crc.SetDbServices(dbs);
        }

        /// <summary>
        /// Example for a native MSSql alias with user u, password p, server S and database D:
        /// "Provider=SQLOLEDB.1;MarsConn=true;Persist Security Info=True;User ID=u;Password=p;Data
        /// Source=S;Initial Catalog=D;MultipleActiveResultSets=true". MySql returns the helper's
        /// string without this prefix, SQLite uses the UserID, Server and Database keys, and Oracle
        /// gets no catalog.
        /// </summary>
        internal static string BuildConnectionString(DbAlias alias, string dbUser, string dbPassword)
        {
            // MySql.Data: servidor, porta e banco em chaves próprias
            if (alias.DbProvider == ProviderType.MySql)
                return DbAliasHelper.GetMySqlConnectionString(alias, dbUser, dbPassword);

            string connectionString = "";
            // Only the native provider gets a Provider= prefix, and only for MSSql and Oracle.
            // Every other case starts directly with Persist Security Info.
            if (alias.DbProvider == ProviderType.ProviderNative)
            {
                switch (alias.DbType)
                {
                    case DatabaseType.DbMSSql: connectionString = "Provider=SQLOLEDB.1;MarsConn=true;"; break;
                    case DatabaseType.DbOracle: connectionString = "Provider=MSDAORA.1;"; break;
                }
            }
            connectionString += "Persist Security Info=True";

            // SQL Lite?
            if (alias.DbType == DatabaseType.DbSQLite)
                connectionString += ";UserID=" + dbUser
                                    + ";Password=" + dbPassword
                                    + ";Server=" + alias.DBServer
                                    + ";Database=" + alias.DBName;
            else
            {
                connectionString += ";User ID=" + dbUser
                                    + ";Password=" + dbPassword
                                    + ";Data Source=" + alias.DBServer;

                // The database name goes into the string only for SQL Server. For Oracle the
                // server value alone identifies the target.
                if (alias.DbType == DatabaseType.DbMSSql)
                    connectionString += ";Initial Catalog=" + alias.DBName + ";MultipleActiveResultSets=true";
            }
            return connectionString;
        }

        /// <summary>
        /// Closes without disposing. Dispose handles disposal when the services were created here.
        /// </summary>
        private void CloseConnection()
        {
            _dbs.CloseConnection();
        }


        /// <summary>
        /// Runs the full check as a Service login with the version check on, and discards the
        /// credentials and user data. _dbs must already be set.
        /// </summary>
        internal void CheckLogin(string username, string password)
        {
            string userPassword;
            string senhaBanco, userMail, userFullName;
            string codAcesso;
            CheckLogin(ref username, password, SOLRITRALoginSource.Service,
                out userPassword, out senhaBanco, true, out codAcesso, out userMail, out userFullName);
        }


        /// <summary>
        /// Order matters here: GetParams sets the name column, the LDAP flags and _agora, which
        /// SelectUsuario and the password checks read. username is replaced with the row's
        /// CODUSUARIO even when an e-mail or network name was typed. dbUser and dbPassword come
        /// back as the access's decrypted database credentials, and ByPass skips the system,
        /// permission and admin checks.
        /// </summary>
        private void CheckLogin(ref string username, string password, SOLRITRALoginSource source, out string dbUser, out string dbPassword,
            bool checkDbVersion, out string codAcesso, out string userMail, out string userFullName)
        {
            if (_crc.GetDbServices() == null)
                _crc.SetDbServices(_dbs);

            //Verifica parâmetros gerais do sistema
            GetParams(false, source, checkDbVersion);

            //Obtem a linha selecionada pelo usuário
            DataRow usuarioRow = SelectUsuario(_dbs, username, checkDbVersion);
            var codUsuario = SOLRITRAConvert.ToString(usuarioRow["CODUSUARIO"]);
            username = codUsuario;
            userMail = SOLRITRAConvert.ToString(usuarioRow["EMAIL"]);
            userFullName = SOLRITRAConvert.ToString(usuarioRow["NOME"]);

            //Checa as informações do usuario
            CheckUsuario(usuarioRow, codUsuario, password, source, checkDbVersion);
            // The access code is read only after the user checks pass, so a rejected user never
            // reaches GACESSO.
            codAcesso = SOLRITRAConvert.ToString(usuarioRow["CODACESSO"]);

            //Checa as informações do acesso do usuario e se existem permissões
            CheckAcesso(codAcesso, out dbUser, out dbPassword);
            if (source != SOLRITRALoginSource.ByPass)
            {
                CheckSistema();
                CheckPermis(codUsuario);
                CheckLoginAdminIsRequired(codUsuario, source);
            }

            // checa se autentica no ldap
            bool autenticaLdap = true;
            // A blank or missing IGNORARAUTENTICACAOLDAP counts like 'F', so LDAP authentication
            // is assumed unless the column holds another value.
            if (usuarioRow.Table.Rows.Count > 0 && usuarioRow.Table.Columns.Contains("IGNORARAUTENTICACAOLDAP"))
            {
                autenticaLdap = SOLRITRAConvert.ToString(usuarioRow["IGNORARAUTENTICACAOLDAP"], string.Empty) == "F" || String.IsNullOrWhiteSpace(SOLRITRAConvert.ToString(usuarioRow["IGNORARAUTENTICACAOLDAP"], string.Empty));
            }

            //Gera o hash da senha
            if (!IsExternalLogin(source) && (!_paramsLdapLogon || (_paramsLdapLogon && (!autenticaLdap))))
            {
                // The stored hash is refreshed only for internal sources whose password was
                // checked locally: LDAP logon is off, or it is on but skipped for this user. When
                // UpdateHash returns false, the login ends with PasswordHashCreatedWithSuccess.
                UpdateHash(usuarioRow, password);
            }
        }

        /// <summary>
        /// Windows, Web, Service and WebService are internal. oAuth, Fluig, ByPass, OAuthProvider
        /// and FluigIdentity are external and never refresh the hash. Any other value throws.
        /// </summary>
        private static bool IsExternalLogin(SOLRITRALoginSource source)
        {
            switch (source)
            {
                case SOLRITRALoginSource.Windows:
                case SOLRITRALoginSource.Web:
                case SOLRITRALoginSource.Service:
                case SOLRITRALoginSource.WebService:
                    return false;

                case SOLRITRALoginSource.oAuth:
                case SOLRITRALoginSource.Fluig:
                case SOLRITRALoginSource.ByPass:
                case SOLRITRALoginSource.OAuthProvider:
                case SOLRITRALoginSource.FluigIdentity:
                    return true;

                default:
                    throw new SOLRITRAValidateException(Properties.Resources.S_buinvalidSource);
            }
        }

        /// <summary>
        /// When Fluigtipointegracao is 0, only Fluig logins or supervisors get in. When
        /// Idoauthproviderautoload is anything but -1, only OAuth provider logins or supervisors
        /// get in. Missing values default to 2 and -1, which leave these gates open. Because of the
        /// short-circuit order, the supervisor lookup runs only when a gate applies.
        /// </summary>
        private void CheckLoginAdminIsRequired(string codUsuario, SOLRITRALoginSource source)
        {
            Func<bool> isSupervisor = () => GetCachedIsSupervisor(codUsuario, "G");

            using (IGParamsModule gparams = SOLRITRABroker.CreateObject<IGParamsModule>("GPARAMSModule"))
            {
                gparams.SetDbServices(_dbs);
                if ((SOLRITRAConvert.ToInt32(gparams.CachedGParams.Fluigtipointegracao, 2) == 0 && source != SOLRITRALoginSource.Fluig)
                    && !isSupervisor())
                {
                    throw new SOLRITRALoginException(SOLRITRALoginErrorCode.UsuarioSemAcessoLoginLocal);
                }

                if (SOLRITRAConvert.ToInt32(gparams.CachedGParams.Idoauthproviderautoload, -1) != -1 && source != SOLRITRALoginSource.OAuthProvider &&
                    !isSupervisor())
                {
                    throw new SOLRITRALoginException(SOLRITRALoginErrorCode.UsuarioSemAcessoLoginLocalProvedorOAuth);
                }
            }
        }

        /// <summary>
        /// Reads SUPERVISOR for the system and user and caches the answer for two minutes per
        /// database. No row gives 0, so the result is false. The SQL Server form limits the result
        /// with TOP 1, and the other form uses rownum.
        /// </summary>
        internal bool GetCachedIsSupervisor(string codUsuario, string codSistema)
        {
            var key = codUsuario + "_" + codSistema + "_isSupervisor|" + _dbs.DatabaseId;
            var result = IsSupervisorCache.Get<bool?>(key);
            if (result.HasValue) return result.Value;

            string sql =
                _dbs.IsSqlServer ?
                @"SELECT TOP 1 SUPERVISOR 
                                              FROM GPERMIS (NOLOCK) 
                                             WHERE CODSISTEMA = :1 AND CODUSUARIO = :2"
                                 :
                                 @"SELECT SUPERVISOR 
                                              FROM GPERMIS (NOLOCK) 
                                             WHERE CODSISTEMA = :1 AND CODUSUARIO = :2 AND rownum = 1";
            result = SOLRITRAConvert.ToInt32(_dbs.QueryValue(0, sql, codSistema, codUsuario)) == 1;
            IsSupervisorCache.Put(key, result);

            return result.Value;
        }


        /// <summary>
        /// ByPass skips all user checks. Every other source first rejects the reserved name and
        /// then verifies the password for that source.
        /// </summary>
        private void CheckUsuario(DataRow usuarioRow, string username, string password, SOLRITRALoginSource source, bool checkDbVersion)
        {
            if (source == SOLRITRALoginSource.ByPass) return;
            CheckRestrictionRm(username);
            CheckPassword(usuarioRow, password, source, checkDbVersion);
        }

        /// <summary>
        /// The name is compared after trimming and upper-casing, so " rm " is rejected too, with
        /// the same code as an unknown user.
        /// </summary>
        private static void CheckRestrictionRm(string username)
        {
            if (!String.IsNullOrEmpty(username) && username.Trim().ToUpper().Equals("RM"))
            {
                throw new SOLRITRALoginException(SOLRITRALoginErrorCode.UsuarioNaoCadastrado);
            }
        }

        /// <summary>
        /// OAuthProvider and FluigIdentity have their identity proven before Execute, so only
        /// status and validity period are checked here. Fluig uses a one-time session, oAuth uses a
        /// stored token, and every other source uses the RM or LDAP password.
        /// </summary>
        private void CheckPassword(DataRow usuarioRow, string password, SOLRITRALoginSource source, bool checkDbVersion)
        {
            switch (source)
            {
                case SOLRITRALoginSource.ByPass:
                case SOLRITRALoginSource.OAuthProvider:
                case SOLRITRALoginSource.FluigIdentity:
                    CheckStatusInRm(usuarioRow);
                    CheckUserIsOutOfDateInRm(usuarioRow, _agora, _userNameField);
                    break;

                case SOLRITRALoginSource.Fluig:
                    CheckPasswordFluigSource(usuarioRow, password);
                    break;

                case SOLRITRALoginSource.oAuth:
                    CheckPasswordOauthSource(usuarioRow, password);
                    break;

                case SOLRITRALoginSource.Windows:
                default:
                    CheckPasswordRmSources(usuarioRow, password, source, checkDbVersion);
                    break;
            }
        }

        /// <summary>
        /// The password argument is the token. A matching row whose CODSERVICO and CODACESSO are
        /// both strings is required, so NULL columns fail as well.
        /// </summary>
        private void CheckPasswordOauthSource(DataRow usuarioRow, string password)
        {
            DataTable commonData = this._dbs.QuerySelect("GOAUTHSERVER",
                @"SELECT CODSERVICO, CODACESSO FROM GOAUTHSERVER (NOLOCK) 
                  WHERE CODUSUARIO = :CODUSUARIO AND TOKEN = :TOKEN", usuarioRow["CODUSUARIO"], password);
            if (commonData == null || commonData.Rows.Count == 0) throw new SOLRITRALoginException(SOLRITRALoginErrorCode.PermissaoUsuarioNaoEncontrada);

            if (!(commonData.Rows[0][0] is string) || !(commonData.Rows[0][1] is string)) throw new SOLRITRALoginException(SOLRITRALoginErrorCode.PermissaoUsuarioNaoEncontrada);
        }

        /// <summary>
        /// Chooses between LDAP, the RM hash and trusted Windows logon. The per-user LDAP flag is
        /// read only with checkDbVersion; without it LDAP is never used here. The RM hash is
        /// checked when unified logon is off, when the network user differs from the name column
        /// (ignoring case), or when the source is Web.
        /// </summary>
        private void CheckPasswordRmSources(DataRow usuarioRow, string password, SOLRITRALoginSource source, bool checkDbVersion)
        {
            bool autenticaLdap = false;
            if (checkDbVersion)
            {
                var ignoraAutenticacaoLdap = SOLRITRAConvert.ToString(usuarioRow["IGNORARAUTENTICACAOLDAP"], string.Empty);
                autenticaLdap = ignoraAutenticacaoLdap == "F" || String.IsNullOrWhiteSpace(ignoraAutenticacaoLdap);
            }

            if (_paramsLdapLogon && autenticaLdap)
            {
                CheckAuthenticateInLdap(usuarioRow, password);
            }
            else if (!_paramsUnifiedLogon || !String.Equals(_networkUser, Convert.ToString(usuarioRow[_userNameField]), StringComparison.InvariantCultureIgnoreCase) || source == SOLRITRALoginSource.Web)
            {
                CheckPasswordInRm(usuarioRow, password);
            }
            else if (source == SOLRITRALoginSource.Windows && _paramsUnifiedLogon)
            {
                // A Windows login with unified logon and a matching network user skips the
                // password. It only needs a non-zero STATUS and a current validity period.
                if (SOLRITRAConvert.ToInt32(usuarioRow["STATUS"], 0) == 0)
                {
                    throw new SOLRITRALoginException(SOLRITRALoginErrorCode.UsuarioNaoCadastrado);
                }
                CheckUserIsOutOfDateInRm(usuarioRow, _agora, _userNameField);
            }
        }

        /// <summary>
        /// On a match the lock counters are reset, and the change-required and expiry flags are
        /// folded into _passwordExpired. A mismatch goes to NotifyInvalidLogin, which always
        /// throws.
        /// </summary>
        private void CheckPasswordInRm(DataRow usuarioRow, string password)
        {
            if (_paramsUpperCaseLogin) password = password.ToUpperInvariant();

            if (_crypt.CheckPassword(SOLRITRAConvert.ToString(usuarioRow["SENHA"]), password))
            {
                ResetInvalidLogin(usuarioRow);
                _passwordExpired = CheckChangePasswordIsRequiredInRm(usuarioRow, _passwordExpired);
                _passwordExpired = CheckPasswordIsExpiredInRm(usuarioRow, _agora, _passwordExpired);
            }
            else
                NotifyInvalidLogin(usuarioRow);
        }

        /// <summary>
        /// Requires an LDAP logon path; without one it throws WarningNotIncludePathLdapLogon. With
        /// integration on, the provider is built with the admin credentials, otherwise with
        /// defaults.
        /// </summary>
        private void CheckAuthenticateInLdap(DataRow usuarioRow, string password)
        {
            var ldapProvider = _paramLdapIntegration ? SOLRITRALdapProvider.GetProvider(_paramsLdapAdminUserName, _paramsLdapAdminPassword) : SOLRITRALdapProvider.GetProvider();

            var userNet = SOLRITRAConvert.ToString(usuarioRow[_userNameField]);
            var useLdapLogon = !String.IsNullOrEmpty(_paramsLdapPathLogon);

            if (useLdapLogon)
            {
                SOLRITRALdapProviderAuthenticateStatus checkResult =
                    ldapProvider.CheckAuthenticateStatus(_paramsLdapPathLogon, userNet, password, _paramLdapIntegration);

                // A successful bind resets the RM counters and also rechecks status and validity
                // through ResetInvalidLogin.
                if (checkResult.IsSucess)
                {
                    ResetInvalidLogin(usuarioRow);
                }
                else
                {
                    // An expired LDAP password with valid credentials marks the login as expired
                    // instead of failing. The login continues and ends as SenhaExpirada, and the
                    // RM change-required flag is synced from the last-set value.
                    if (_paramLdapIntegration && checkResult.UserPasswordIsExpired.HasValue && checkResult.UserPasswordIsExpired.Value)
                    {
                        SOLRITRATracklog.Information(LogOption.None, Login.LDAP.Locked, "A senha do Usuário {User} está expirada no LDAP, é necessário trocar a senha", userNet);
                        if (checkResult.IsValidCredentials.HasValue && checkResult.IsValidCredentials.Value)
                        {
                            _passwordExpired = true;
                        }

                        if (checkResult.UserLastPasswordUpdated.HasValue)
                        {
                            SyncChangePasswordOnNextLoginFromLDAPToRM(usuarioRow, checkResult.UserLastPasswordUpdated.Value);
                        }
                    }

                    // Every other LDAP failure counts as an invalid attempt against the RM
                    // counters.
                    if (!_passwordExpired)
                        NotifyInvalidLogin(usuarioRow);
                }
            }
            else
                throw new SOLRITRALoginException(SOLRITRALoginErrorCode.WarningNotIncludePathLdapLogon);
        }

        /// <summary>
        /// The password argument is a session ID created for the user. The session row is deleted
        /// before any other check, so each session works only once.
        /// </summary>
        private void CheckPasswordFluigSource(DataRow usuarioRow, string password)
        {
            string codUser = SOLRITRAConvert.ToString(usuarioRow["CODUSUARIO"]);
            var returnSession = _dbs.QuerySelect("GSESSAOFLUIG", @"SELECT ID, USERNAME, EMAIL, DATA FROM GSESSAOFLUIG (NOLOCK) 
                  WHERE USERNAME = :USERNAME AND ID = :ID",
                                                 codUser, password);
            if (returnSession == null || returnSession.Rows.Count == 0) throw new SOLRITRALoginException(SOLRITRALoginErrorCode.PermissaoUsuarioNaoEncontrada);
            _dbs.QueryExec("DELETE GSESSAOFLUIG WHERE USERNAME = :P1 AND ID = :P2 ",
                returnSession.Rows[0]["USERNAME"].ToString(),
                returnSession.Rows[0]["ID"].ToString());

            DateTime dataSessao = SOLRITRAConvert.ToDateTime(returnSession.Rows[0]["data"]);
            DateTime dataLimite = _dbs.ServerNow().AddMinutes(-2);

            CheckStatusInRm(usuarioRow);
            CheckUserIsOutOfDateInRm(usuarioRow, _agora, _userNameField);

            //If the interval of time is greater than +2minutes deny
            if (dataLimite.Ticks <= dataSessao.Ticks) return;
            SOLRITRATracklog.Debug(LogOption.None, Login.RmExe.ExternalLoginTimeOut, "A autenticação do usuário {userName} demorou mais que o experado '2 minutos'. -  DataConsumoSessão - 2 minutos: {dataLimite}  <= DataSessãoGerada: {dataSessao} ", codUser, dataLimite, dataSessao);
            throw new SOLRITRALoginException(SOLRITRALoginErrorCode.SessaoExpirada);
        }

        /// <summary>
        /// The hash module may rewrite the stored hash for this password. When it reports no
        /// change, the login ends with the PasswordHashCreatedWithSuccess code.
        /// </summary>
        private void UpdateHash(DataRow usuarioRow, string password)
        {
            using (IRMSHashModule hashService = SOLRITRABroker.CreateObject<IRMSHashModule>("SOLRITRAHashModule"))
            {
                hashService.SetDbServices(_dbs);
                bool pwdChanged = hashService.UpdateHash(usuarioRow, password);
                if (!pwdChanged) throw new SOLRITRALoginException(SOLRITRALoginErrorCode.PasswordHashCreatedWithSuccess);
            }
        }

        /// <summary>
        /// Status and validity are rechecked first, which can re-enable a user whose lock time has
        /// passed. The counters are written only when non-zero or dated, so a clean login causes no
        /// write.
        /// </summary>
        private void ResetInvalidLogin(DataRow usuarioRow)
        {
            CheckStatusInRm(usuarioRow);
            CheckUserIsOutOfDateInRm(usuarioRow, _agora, _userNameField);

            if (SOLRITRAConvert.ToInt32(usuarioRow["NUMLOGININVALIDO"]) > 0 ||
                usuarioRow["DATALOGININVALIDO"] != DBNull.Value)
            {
                UpdateUsuarioInRm(usuarioRow, "NUMLOGININVALIDO;DATALOGININVALIDO", 0, DBNull.Value);
            }
        }

        /// <summary>
        /// Worked example with a maximum of 3: the counter goes from 0 to 1, then from 1 to 2, and
        /// on the next failure 2 &gt;= 2 sets STATUS to 0. DATALOGININVALIDO keeps the time of the
        /// last counted failure, and CheckStatusInRm measures the lock from it. With a maximum of
        /// 0, a counter at zero stays at zero.
        /// </summary>
        private void NotifyInvalidLogin(DataRow usuarioRow)
        {
            int numLogInvalido = SOLRITRAConvert.ToInt32(usuarioRow["NUMLOGININVALIDO"]);
            //Numero de tentativas máxima deve ser no mínimo 1, ou seja, todas as tentativas estão esgotadas e registra a data de inválido para poder desativar o usuario após a 
            //verificação de
            //tempo desejado pelo cliente.
            var username = SOLRITRAConvert.ToString(usuarioRow[_userNameField], string.Empty);
            if (numLogInvalido != 0 && numLogInvalido >= _paramsMaxTentativasLogin - 1)
            {
                SOLRITRATracklog.Debug(LogOption.None, Login.RmExe.InvalidLogin,
                    "O usuário {user} excedeu o número de tentativas de Login, Desativando o usuário.", username);
                UpdateUsuarioInRm(usuarioRow, "STATUS", 0);
            }
            else if (_paramsMaxTentativasLogin != 0)
            {
                int newLogInvalido = numLogInvalido + 1;
                SOLRITRATracklog.Debug(LogOption.None, Login.RmExe.InvalidLogin,
                    "O usuário {user} tentou ingressar no sistema com a a senha inválida. Número de tentativas: {tentativas}", username, newLogInvalido);
                UpdateUsuarioInRm(usuarioRow, "NUMLOGININVALIDO;DATALOGININVALIDO", newLogInvalido,
                    _agora);
            }
            // Every path ends here, so a wrong password looks the same to the caller as an unknown
            // user.
            throw new SOLRITRALoginException(SOLRITRALoginErrorCode.UsuarioNaoCadastrado); //Mantém msm código de usuário não cadastrado
        }

        /// <summary>
        /// Active users (STATUS non-zero) pass. A disabled user stays out when the lock time is
        /// zero or negative, or when no failure date is recorded. Otherwise the lock lasts the
        /// configured minutes from the last failure: with 30 minutes and a failure at 10:00, the
        /// user is still blocked at 10:20, and at 10:31 is re-enabled with the counters cleared.
        /// </summary>
        private void CheckStatusInRm(DataRow usuarioRow)
        {
            if (SOLRITRAConvert.ToInt32(usuarioRow["STATUS"], 0) != 0) return;
            if (_paramsTempoBloqueioLogin <= 0 || usuarioRow["DATALOGININVALIDO"] == DBNull.Value)
            {
                var username = SOLRITRAConvert.ToString(usuarioRow[_userNameField], string.Empty);
                SOLRITRATracklog.Information(LogOption.None, Login.RmExe.InvalidLogin,
                        "Usuário {User} está desativado!", username);

                throw new SOLRITRALoginException(SOLRITRALoginErrorCode.UsuarioNaoCadastrado); //Mantém msm código de usuário não cadastrado
            }

            var dataInvalido = SOLRITRAConvert.ToDateTime(usuarioRow["DATALOGININVALIDO"]);
            if (dataInvalido.AddMinutes(_paramsTempoBloqueioLogin) > _agora)
            {
                var username = SOLRITRAConvert.ToString(usuarioRow[_userNameField], string.Empty);
                SOLRITRATracklog.Information(LogOption.None, Login.RmExe.InvalidLogin, 
                    "Usuário {User} está bloqueado pois excedeu a quantidade máxima de tentativas permitida.", username);
                throw new SOLRITRALoginException(SOLRITRALoginErrorCode.UsuarioNaoCadastrado); //Mantém msm código de usuário não cadastrado
            }

            UpdateUsuarioInRm(usuarioRow, "STATUS;NUMLOGININVALIDO;DATALOGININVALIDO", 1, 0, DBNull.Value);
        }

        /// <summary>
        /// A missing DATAINICIO or DATAEXPIRACAO leaves that end open. Both bounds are inclusive,
        /// and a time outside them fails as an unknown user.
        /// </summary>
        internal static void CheckUserIsOutOfDateInRm(DataRow usuarioRow, DateTime agora, string userNameField)
        {
            if (agora >= SOLRITRAConvert.ToDateTime(usuarioRow["DATAINICIO"], DateTime.MinValue) &&
                agora <= SOLRITRAConvert.ToDateTime(usuarioRow["DATAEXPIRACAO"], DateTime.MaxValue)) return;
            var username = SOLRITRAConvert.ToString(usuarioRow[userNameField], string.Empty);
            SOLRITRATracklog.Information(LogOption.None, Login.RmExe.InvalidLogin,
                "Usuário {User} está fora do período de validade!", username);
            throw new SOLRITRALoginException(SOLRITRALoginErrorCode.UsuarioNaoCadastrado); //Mantém msm código de usuário não cadastrado
        }

        /// <summary>
        /// Only turns false into true, and only when DIASEXPSENHA is non-zero, DTAEXPSENHA is set
        /// and the current time is past it. An earlier true is returned unchanged.
        /// </summary>
        internal static bool CheckPasswordIsExpiredInRm(DataRow usuarioRow, DateTime agora, bool passwordExpired)
        {
            if (!passwordExpired && SOLRITRAConvert.ToInt32(usuarioRow["DIASEXPSENHA"]) != 0
                && usuarioRow["DTAEXPSENHA"] != DBNull.Value && agora > SOLRITRAConvert.ToDateTime(usuarioRow["DTAEXPSENHA"]))
            {
                return true;
            }
            return passwordExpired;
        }

        /// <summary>
        /// OBRIGAALTERARSENHA 'T' forces a change. Like the expiry check, it never clears an
        /// earlier true.
        /// </summary>
        internal static bool CheckChangePasswordIsRequiredInRm(DataRow usuarioRow, bool passwordExpired)
        {
            if (!passwordExpired &&
                SOLRITRAConvert.ToString(usuarioRow["OBRIGAALTERARSENHA"]) == "T")
            {
                return true;
            }
            return passwordExpired;
        }

        /// <summary>
        /// Field names separated by ';' are paired with the values by position, so
        /// "STATUS;NUMLOGININVALIDO" goes with 1, 0. CONTROLE is recomputed after the changes, and
        /// then the row's whole table is saved. Errors are logged and swallowed, so a failed
        /// counter update never changes the login outcome.
        /// </summary>
        private void UpdateUsuarioInRm(DataRow row, string fieldNames, params object[] fieldValues)
        {
            string username = string.Empty;
            try
            {
                username = SOLRITRAConvert.ToString(row[_userNameField], string.Empty);
                string[] fields = fieldNames.Split(';');
                for (int i = 0; i < fields.Length; i++)
                    row[fields[i]] = fieldValues[i];
                row["CONTROLE"] = _crc.CalcCRCUsuario(row);

                _dbs.QueryUpdate(row.Table);
            }
            catch (Exception e)
            {
                SOLRITRATracklog.Error(LogOption.None, Login.RmExe.InvalidLogin, "Ocorreu um erro ao tentar atualizar os dados do usuário: " + username + ".", e);
            }
        }

        /// <summary>
        /// A last-set value of 0 means LDAP demands a change at next logon. OBRIGAALTERARSENHA is
        /// written, as 'T' or 'F', only when it disagrees with LDAP.
        /// </summary>
        private void SyncChangePasswordOnNextLoginFromLDAPToRM(DataRow row, long pwdLastSet)
        {
            var changePwdNextLogin = pwdLastSet == 0;
            var enabledMustChangePwdOnNextLogon =
                SOLRITRAConvert.ToString(row["OBRIGAALTERARSENHA"]) ==
                "T";

            if (changePwdNextLogin != enabledMustChangePwdOnNextLogon)
            {
                UpdateUsuarioInRm(row, "OBRIGAALTERARSENHA", changePwdNextLogin ? "T" : "F");
            }
        }

        /// <summary>
        /// The access row must exist and pass its CRC check. Its stored database user and password
        /// are then decrypted for the second connection.
        /// </summary>
        private void CheckAcesso(string codAcesso, out string dbUser, out string dbPassword)
        {
            using (DataTable gAcesso = _dbs.QuerySelect("GACESSO", @"SELECT CODACESSO, DESCRICAO, DBUSERNAME, DBPASSWORD, CONTROLE, DONOTABELA 
                     FROM GACESSO (NOLOCK) WHERE CODACESSO = :CODACESSO", codAcesso))
            {
                if (gAcesso.Rows.Count == 0)
                    throw new SOLRITRALoginException(SOLRITRALoginErrorCode.AcessoAoBDNaoEncontrado);

                DataRow gAcessoRow = gAcesso.Rows[0];

                if (!_crc.CheckCRCAcesso(gAcesso))
                    throw new SOLRITRALoginException(SOLRITRALoginErrorCode.CRCInvalidoAcessoBDados);

                dbUser = _crypt.DecryptCorporeLogin(SOLRITRAConvert.ToString(gAcessoRow["DBUSERNAME"]));
                dbPassword = _crypt.DecryptCorporeLogin(SOLRITRAConvert.ToString(gAcessoRow["DBPASSWORD"]));
            }
        }

        /// <summary>
        /// GSISTEMA must have rows and a valid CRC, and must not be flagged by CheckTestBase. That
        /// last case raises a plain exception instead of a login code.
        /// </summary>
        private void CheckSistema()
        {
            using (DataTable gSistema = _dbs.QuerySelect("GSISTEMA", @"SELECT CODSISTCOMERCIAL, NOMESISTEMA, CODCOLIGADAMASTER, NUMMAXCOLIGADAS, CONTROLE, CODSISTEMA, 
                     VERSAOEXIGIDA, VERSAOATIVADA, VERSAOMINIMA, VERSAOPAGTO, DESCRICAO, LICENCESERVERSLOT, NUMLICENCASLIGHT 
                     FROM GSISTEMA (NOLOCK)"))
            {
                if (gSistema.Rows.Count == 0)
                    throw new SOLRITRALoginException(SOLRITRALoginErrorCode.SistemaNaoEncontradoParaAcesso);

                if (!_crc.CheckCRCSistema(gSistema))
                    throw new SOLRITRALoginException(SOLRITRALoginErrorCode.CRCInvalidoSistemaGeral);

                if (CheckTestBase(gSistema))
                {
                    throw new Exception(Properties.Resources.SLibErroInvalidBaseTest);
                }
            }
        }

        /// <summary>
        /// Returns true, which blocks the login, only when system G has LICENCESERVERSLOT 4007 and
        /// the active companies are not exactly one row with the three literal values below. Any
        /// error during the check returns false.
        /// </summary>
        private bool CheckTestBase(DataTable sistema)
        {
            try
            {
                var rowSistemaGlobal = sistema.AsEnumerable().
                    Where(dr => dr.Field<string>("CODSISTEMA") == "G");

                if (rowSistemaGlobal.Any() &&
                    SOLRITRAConvert.ToInt32(rowSistemaGlobal.ElementAt(0)["LICENCESERVERSLOT"]) ==
                    4007)
                {
                    DataTable dtColigada = _dbs.QuerySelect("GCOLIGADA",
                       @"SELECT NOME,NOMEFANTASIA,CGC FROM GCOLIGADA (NOLOCK) WHERE CODCOLIGADA > 0 AND ATIVO = 'T'");

                    bool baseTeste = false;

                    if (dtColigada.Rows.Count == 1
                        && dtColigada.Rows[0]["NOME"].Equals("TESTE")
                        && dtColigada.Rows[0]["NOMEFANTASIA"].Equals("TESTE")
                        && dtColigada.Rows[0]["CGC"].Equals("11.111.111/0001-91"))
                    {
                        baseTeste = true;
                    }

                    return !baseTeste;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Requires at least one GPERMIS row for the user and a valid CRC over those rows.
        /// </summary>
        private void CheckPermis(string codUsuario)
        {
            using (DataTable gPermis = _dbs.QuerySelect("GPERMIS", @"SELECT CODCOLIGADA, CODSISTEMA, CODUSUARIO, SUPERVISOR, CONTROLE, CRIARELAT 
                     FROM GPERMIS (NOLOCK) WHERE CODUSUARIO = :CODUSUARIO", codUsuario))
            {
                if (gPermis.Rows.Count == 0)
                    throw new SOLRITRALoginException(SOLRITRALoginErrorCode.PermissaoUsuarioNaoEncontrada);

                if (!_crc.CheckCRCUsrPermis(gPermis))
                    throw new SOLRITRALoginException(SOLRITRALoginErrorCode.CRCInvalidoPermissaoUsuario);
            }
        }

        /// <summary>
        /// Looks the user up by EMAIL when the input is a valid e-mail, otherwise by the name
        /// column from GetParams. With checkDbVersion, LDAP logon and network codes on, the query
        /// gets an extra IGNORARAUTENTICACAOLDAP clause. A missing user, more than one row (checked
        /// only with checkDbVersion) and a bad CRC are logged separately but all end as
        /// UsuarioNaoCadastrado. A query error becomes ErroAcessoBaseDados.
        /// </summary>
        internal DataRow SelectUsuario(IDbServices dbService, string username, bool checkDbVersion)
        {
            DataTable gUsuario = null;

            // Regex de email (Faz parte da validação de Login com Email no RM Protheus)
            bool isEmail = SOLRITRAValidation.ValidEmail(username);
            string campoUsuario = isEmail ? "EMAIL" : _userNameField;
            bool duplicatedEmail = false;
            try
            {
                var sql = "SELECT * FROM GUSUARIO (NOLOCK) WHERE " + campoUsuario + " = :USERNAME";
                if (checkDbVersion && !isEmail && _paramsLdapLogon && _paramsUsaCodUsuarioRede)
                    sql += " AND IGNORARAUTENTICACAOLDAP = 'F' OR (CODUSUARIO = :USERNAME AND IGNORARAUTENTICACAOLDAP = 'T')";
                gUsuario = dbService.QuerySelect("GUSUARIO", sql, username);

                if (checkDbVersion && gUsuario?.Rows.Count > 1)
                    duplicatedEmail = true;
            }
            catch
            {
                throw new SOLRITRALoginException(SOLRITRALoginErrorCode.ErroAcessoBaseDados);
            }

            if (gUsuario == null || (gUsuario != null && gUsuario.Rows.Count == 0))
            {
                SOLRITRATracklog.Information(LogOption.None, Login.RmExe.InvalidLogin, "Usuário {User} não encontrado na base.", username);
                throw new SOLRITRALoginException(SOLRITRALoginErrorCode.UsuarioNaoCadastrado);
            }

            if (duplicatedEmail)
            {
                SOLRITRATracklog.Information(LogOption.None, Login.RmExe.InvalidLogin, "Existe mais de um usuário com o email {User} na base. Favor verificar", username);
                throw new SOLRITRALoginException(SOLRITRALoginErrorCode.UsuarioNaoCadastrado);
            }

            if (_crc.GetDbServices() == null)
                _crc.SetDbServices(dbService);

            if (!_crc.CheckCRCUsuario(gUsuario))
            {
                SOLRITRATracklog.Information(LogOption.None, Login.RmExe.InvalidLogin, "Usuário {User} está com o CRC inválido. Favor verificar.", username);
                throw new SOLRITRALoginException(SOLRITRALoginErrorCode.UsuarioNaoCadastrado);
            }

            // Only the first row is returned, and its Table is what UpdateUsuarioInRm saves back.
            return gUsuario.Rows[0];
        }

        /// <summary>
        /// Loads and CRC-checks the global parameters, sets the name column and takes the server
        /// time, turning any other error into ErroAcessoBaseDados. It then runs CheckDbVersion when
        /// asked, except for ByPass and for a unified-logon probe with unified logon off. Version
        /// failures map to DBVersionNaoCompativel.
        /// </summary>
        internal void GetParams(bool isUnifiedLogonCheck, SOLRITRALoginSource source, bool checkDbVersion)
        {
            try
            {
          
                using (IGParamsModule gParams = SOLRITRABroker.CreateObject<IGParamsModule>("GParamsModule"))
                {
                    ((IRMSBaseObject)gParams).DBS = this._dbs;

                    object instance = gParams;
                    // When the broker returns a Castle proxy, the CRC interface is cast on the
                    // unwrapped instance.
                    if (ProxyUtil.IsProxy(gParams))
                    {
                        instance = ProxyUtil.GetUnproxiedInstance(gParams);
                    }

                    if (!((IGParamsCRCManagement)instance).CheckCRCParams()) 
                        throw new SOLRITRALoginException(SOLRITRALoginErrorCode.CRCInvalidoParametrosGerais);

                    _paramsUnifiedLogon = SOLRITRAConvert.ToInt32(gParams.CachedGParams.Unifiedlogon) == 1;
                    _paramsLdapLogon = SOLRITRAConvert.ToInt32(gParams.CachedGParams.Ldaplogon) == 1;
                    _paramsUsaCodUsuarioRede = SOLRITRAConvert.ToInt32(gParams.CachedGParams.Usacodusuariorede) == 1;
                    _paramsLdapPathLogon = SOLRITRAConvert.ToString(gParams.CachedGParams.Ldappath);
                    _paramsUpperCaseLogin = SOLRITRAConvert.ToString(gParams.CachedGParams.Upcaselogin) == "T";
                    _paramsMaxTentativasLogin = SOLRITRAConvert.ToInt32(gParams.CachedGParams.Numtentlogin);

                    _paramsTempoBloqueioLogin = SOLRITRAConvert.ToInt32(gParams.CachedGParams.Tempousrbloq, 0);
                    _paramLdapIntegration = SOLRITRAConvert.ToInt32(gParams.CachedGParams.Ldapinteg) == 1;
                    _paramsLdapPathIntegration = SOLRITRAConvert.ToString(gParams.CachedGParams.Ldappathinteg);
                    _paramsLdapAdminUserName = SOLRITRAConvert.ToString(gParams.CachedGParams.Ldapadminusername);
                    var ldapEncryption = new SOLRITRACriptografia();
                    // The admin password is stored encrypted with the key name "LDAP" and kept
                    // decrypted here. An empty value stays empty.
                    _paramsLdapAdminPassword = !string.IsNullOrEmpty(gParams.CachedGParams.Ldapadminpassword)
                        ? ldapEncryption.Decrypt(gParams.CachedGParams.Ldapadminpassword, "LDAP")
                        : string.Empty;
                }
                // Reset first so that a reused instance does not keep CODUSUARIOREDE. Network
                // codes apply only with unified or LDAP logon, and not for OAuthProvider or
                // ByPass.
                _userNameField = "CODUSUARIO";
                //Quando usa o login por autenticação de rede ele obtêm qual é o código do usuario na rede, e é a partir desse código que a autenticação será feita.
                if ((_paramsUnifiedLogon || _paramsLdapLogon) &&
                    (_paramsUsaCodUsuarioRede && source != SOLRITRALoginSource.OAuthProvider) &&
                    source != SOLRITRALoginSource.ByPass)
                    _userNameField = "CODUSUARIOREDE";

                _agora = _dbs.ServerTimeStamp();
            }
            catch (Exception e)
            {
                if (e is SOLRITRALoginException) throw;
                throw new SOLRITRALoginException(SOLRITRALoginErrorCode.ErroAcessoBaseDados, e);
            }

            if (source == SOLRITRALoginSource.ByPass) return;  //Sendo By passe não necessita das informações abaixo.      
            // Equivalent to returning when this is a unified-logon probe and unified logon is off.
            // IsUnifiedLogon with Unifiedlogon 0 returns here, while Execute, which passes false,
            // continues.
            if ((!isUnifiedLogonCheck || !_paramsUnifiedLogon) && isUnifiedLogonCheck) return;
            try
            {
                if (checkDbVersion) CheckDbVersion(_dbs);
            }
            catch (Exception e)
            {
                throw new SOLRITRALoginException(SOLRITRALoginErrorCode.DBVersionNaoCompativel, e);
            }
        }

        /// <summary>
        /// Compares the base version with the library version at build level. Equal versions pass,
        /// a newer database raises SLibNewerDbVersion and an older one raises SLibOlderDbVersion,
        /// both as validation exceptions.
        /// </summary>
        public static void CheckDbVersion(IDbServices dbs)
        {
            using (IGParamsModule gParams = SOLRITRABroker.CreateObject<IGParamsModule>("GParamsModule"))
            {
                ((IRMSBaseObject)gParams).DBS = dbs;
                string dbCorporeVersion = gParams.CachedGParams.Versaobase;
                int vCompare = SOLRITRAVersion.CompareVersions(dbCorporeVersion, SOLRITRAVersion.CorporeVersion, SOLRITRAVersion.VersionType.Build);

                if (vCompare == 0) return;
                if (vCompare > 0) throw new SOLRITRAValidateException(Properties.Resources.SLibNewerDbVersion.FormatWith("RM", SOLRITRAVersion.CorporeVersion, dbCorporeVersion));
                throw new SOLRITRAValidateException(Properties.Resources.SLibOlderDbVersion.FormatWith("RM", SOLRITRAVersion.CorporeVersion, dbCorporeVersion));
            }
        }

        /// <summary>
        /// Asks the upgrade lock module whether login is allowed for this base version, passing the
        /// inverse of checkDbVersion. A cached success for the same database id, version and flag
        /// skips the call for two minutes. Failures are not cached and become
        /// DBVersionNaoCompativel.
        /// </summary>
        private static void CheckUpgradeKey(IDbServices dbs, bool checkDbVersion)
        {
            string dbVersion;
            using (IGParamsModule gParams = SOLRITRABroker.CreateObject<IGParamsModule>("GParamsModule"))
            {
                ((IRMSBaseObject)gParams).DBS = dbs;
                dbVersion = gParams.CachedGParams.Versaobase;
            }

            var key = $"{dbs.DatabaseId}|{dbVersion}|{checkDbVersion}";
            var cache = CheckUpgradeCache.Get<bool?>(key);

            if (cache.GetValueOrDefault()) return;

            // The module's DBS is set to the given services for this call, then cleared before the
            // module is disposed.
            var upgDbLockModule = (IUpgDBLockModule)SOLRITRABroker.CreateLocalObject("UpgDBLockModule");
            try
            {
                ((SOLRITRAModule)upgDbLockModule).DBS = dbs;
                try
                {
                    upgDbLockModule.CheckLoginRM(dbVersion, !checkDbVersion);
                    CheckUpgradeCache.Put<bool?>(key, true);
                }
                catch (Exception e)
                {
                    throw new SOLRITRALoginException(SOLRITRALoginErrorCode.DBVersionNaoCompativel, e);
                }
            }
            finally
            {
                ((SOLRITRAModule)upgDbLockModule).DBS = null;
                ((SOLRITRAModule)upgDbLockModule).Dispose();
            }
        }

        /// <summary>
        /// Each GSISTEMA row's VERSAOMINIMA must equal that system's current version at release
        /// level. A difference in either direction throws an exception that names the system.
        /// </summary>
        public static void CheckApplicationVersions(IDbServices dbs)
        {
            using (DataTable gSistema = dbs.QuerySelect("GSISTEMA",
               "SELECT CODSISTEMA, NOMESISTEMA, VERSAOMINIMA FROM GSISTEMA (NOLOCK)"))
            {
                foreach (DataRow dr in gSistema.Rows)
                {

                    string codSistema = SOLRITRAConvert.ToString(dr["CODSISTEMA"]);
                    string nomeSistema = SOLRITRAConvert.ToString(dr["NOMESISTEMA"]);
                    string versaoMinimaExigida = SOLRITRAConvert.ToString(dr["VERSAOMINIMA"]);

                    string currentVersion = SOLRITRAVersion.GetCurrentVersion(codSistema);
                    if (SOLRITRAVersion.CompareVersions(versaoMinimaExigida, currentVersion, SOLRITRAVersion.VersionType.Release) > 0)
                    {
                        throw new Exception(Properties.Resources.SLibNewerDbVersion.FormatWith(nomeSistema, currentVersion, versaoMinimaExigida));
                    }

                    if (SOLRITRAVersion.CompareVersions(versaoMinimaExigida, currentVersion, SOLRITRAVersion.VersionType.Release) < 0)
                    {
                        throw new Exception(Properties.Resources.SLibOlderDbVersion.FormatWith(nomeSistema, currentVersion, versaoMinimaExigida));
                    }
                }
            }
        }

        /// <summary>
        /// Returns the cached string for this connection and access when present. On a miss it
        /// connects with the alias credentials only to read the access's database credentials, then
        /// closes. It builds the string for those credentials without opening it and caches it for
        /// a day; exceptions pass through unchanged.
        /// </summary>
        internal string RebuildConnectionString(DbAlias dbAlias, CorporePrincipal userPrincipal)
        {
            var key = string.Join("_", userPrincipal.ConnectionId, userPrincipal.CodAcesso);
            string connectionString = ConnectionStringCache.Get<string>(key);
            if (!string.IsNullOrWhiteSpace(connectionString)) return connectionString;

            try
            {
                string userPassword;
                string senhaBanco;

                GetAliasParams(dbAlias, out userPassword, out senhaBanco);
                try
                {
                    OpenConnection(dbAlias, userPassword, senhaBanco, ref connectionString, SOLRITRALoginErrorCode.ErroConexaoBaseDados);

                    // Pega SenhaBanco/UsuarioBanco do acesso que será utilizado
                    CheckAcesso(userPrincipal.CodAcesso, out userPassword, out senhaBanco);
                }
                finally
                {
                    CloseConnection();
                }

                // Monta a string de conexão
                connectionString = BuildConnectionString(dbAlias, userPassword, senhaBanco);

                ConnectionStringCache.Put(key, connectionString);
            }
            catch (SOLRITRALoginException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }

            return connectionString;
        }

        /// <summary>
        /// Resolves the provider and the token's user, then maps them to a CODUSUARIO, either
        /// through the stored link or by the provider's match fields. It then runs Execute as an
        /// OAuthProvider login with an empty password. The services passed in serve only the lookup
        /// and the link insert, and errors before Execute return an empty string with the outputs
        /// cleared.
        /// </summary>
        internal string ExecuteForOAuthProvider(IDbServices dbs, DbAlias alias, string accessToken, int providerId, ref string username, SOLRITRALoginSource source, out SOLRITRALoginErrorCode errorCode, out string errorMessage, out string codAcesso, out string userMail, out string userFullName)
        {
            try
            {
                if (String.IsNullOrWhiteSpace(accessToken))
                {
                    errorCode = SOLRITRALoginErrorCode.TokenInvalido;
                    errorMessage = Properties.Resources.SLibValidTokenInformadoEmBranco;
                    codAcesso = string.Empty;
                    userMail = string.Empty;
                    userFullName = string.Empty;
                    return string.Empty;
                }

                _dbs = dbs;
                _crc.SetDbServices(dbs);

                OAuth2ProviderEntity provider;
                using (IRMSOAuth2ProvidersConfigServer oauthProviderCfgServer = SOLRITRABroker.CreateServer<IRMSOAuth2ProvidersConfigServer>("RMSOAuth2ProviderConfigServer"))
                {
                    provider = oauthProviderCfgServer.GetOAuthProvider(alias.Alias, providerId);
                }

                if (provider == null)
                {
                    errorCode = SOLRITRALoginErrorCode.ProvedorOAuthInvalido;
                    errorMessage = Properties.Resources.SLibValidNaoFoiPossivelEncontrarProvedorExterno;
                    codAcesso = string.Empty;
                    userMail = string.Empty;
                    userFullName = string.Empty;
                    return string.Empty;
                }

                UserInfo user = GetUserInfoFromToken(provider, accessToken);

                // A blank provider user ID is refused as an unknown user.
                if (string.IsNullOrEmpty(user.UserId)) throw new SOLRITRALoginException(SOLRITRALoginErrorCode.UsuarioNaoCadastrado);

                // A stored link takes precedence. Matching and inserting a new link happen only
                // when no link exists.
                var codUsuario = FindUserFromProvider(provider.Id, user.UserId);
                if (string.IsNullOrEmpty(codUsuario))
                {
                    codUsuario = MatchUser(provider, user, accessToken);
                }

                username = codUsuario;
            }
            catch (SOLRITRALoginException e)
            {
                errorCode = e.Error;
                errorMessage = SOLRITRAException.GetExceptionText(e);
                codAcesso = string.Empty;
                userMail = string.Empty;
                userFullName = string.Empty;
                return string.Empty;
            }
            catch (Exception e)
            {
                errorCode = SOLRITRALoginErrorCode.ErroDesconhecido;
                errorMessage = SOLRITRAException.GetExceptionText(e);
                codAcesso = string.Empty;
                userMail = string.Empty;
                userFullName = string.Empty;
                return string.Empty;
            }

            // Execute opens its own connections from the alias, replacing _dbs, and recomputes
            // username, the access code and the user data.
            return Execute(alias, ref username, string.Empty, SOLRITRALoginSource.OAuthProvider, string.Empty, out errorCode, out errorMessage, out codAcesso, out userMail, out userFullName);
        }

        /// <summary>
        /// The raw token is wrapped as a Bearer access token without a refresh token, for the
        /// client built for this provider.
        /// </summary>
        internal UserInfo GetUserInfoFromToken(OAuth2ProviderEntity provider, string accessToken)
        {
            var client = OAuth2ClientFactory.CreateClient(provider);
            var oauth2AccessToken = new OAuth2AccessToken(accessToken, string.Empty, "Bearer");
            var user = client.GetUserInfo(oauth2AccessToken);
            return user;
        }

        /// <summary>
        /// Builds an Azure AD client from the provider's endpoints to read the user principal name
        /// that belongs to the token.
        /// </summary>
        private static string FindUpn(OAuth2ProviderEntity provider, string accessToken)
        {
            var client =new AzureAdClient(provider.ClientId,
                provider.ClientSecret,
                provider.AuthorizeEndpoint,
                provider.TokenEndpoint,
                provider.UserInfoEndpoint,
                provider.UPNEndpoint);

            var oauth2AccessToken = new OAuth2AccessToken(accessToken, string.Empty, "Bearer");
            var upn = client.GetUPN(oauth2AccessToken);
            return upn;
        }

        /// <summary>
        /// The link row's CRC over the provider id, the provider user id and the user code must
        /// match, otherwise the login ends as OAuthLoginInvalidCRC. No row returns null.
        /// </summary>
        private string FindUserFromProvider(int providerId, string userId)
        {
            var dt = this._dbs.QuerySelect("GUSUARIOLOGINS", @"SELECT 
                    PROVIDERAPPID, PROVIDERUSERID, CODUSUARIO, CONTROLE
                  FROM GUSUARIOOAUTHLOGINS 
                  WHERE PROVIDERAPPID = :PROVIDERAPPID AND PROVIDERUSERID = :USERID", providerId, userId);
            if (dt.Rows.Count <= 0) return null;
            var codUsuario = SOLRITRAConvert.ToString(dt.Rows[0]["CODUSUARIO"]);
            var crc = SOLRITRAConvert.ToInt16(dt.Rows[0]["CONTROLE"]);
            var crcOK = new CrcBase.SOLRITRACrcSecurity().CheckCRCOAuthLogins(SOLRITRAConvert.ToString(providerId), userId, codUsuario, crc);
            if (!crcOK) throw new SOLRITRALoginException(SOLRITRALoginErrorCode.OAuthLoginInvalidCRC);
            return SOLRITRAConvert.ToString(dt.Rows[0]["CODUSUARIO"]);
        }

        /// <summary>
        /// Errors from FindUser are wrapped as ProvedorOAuthInvalidoDepedenciasInvalidas, and
        /// errors storing the link as ErroDesconhecido. A blank user code returns null without
        /// creating a link.
        /// </summary>
        private string MatchUser(OAuth2ProviderEntity provider, UserInfo user, string accessToken)
        {
            string codUsuario;
            try
            {
                codUsuario = FindUser(user, provider, accessToken);
            }
            catch (SOLRITRALoginException e)
            {
                throw new SOLRITRALoginException(SOLRITRALoginErrorCode.ProvedorOAuthInvalidoDepedenciasInvalidas, e);
            }

            try
            {
                if (!string.IsNullOrWhiteSpace(codUsuario))
                {
                    InsertUsuarioOAuthLogin(_dbs, provider.Id, user.UserId, codUsuario);
                    return codUsuario;
                }
            }
            catch (Exception e)
            {
                throw new SOLRITRALoginException(SOLRITRALoginErrorCode.ErroDesconhecido, e);
            }

            return null;
        }

        /// <summary>
        /// The provider's match settings choose the GUSUARIO column and the token value to compare,
        /// for example Email against Email. Only active users (STATUS 1) count. Exactly one row
        /// with a valid CRC is required; two or more give
        /// ExisteMaisDeUmUsuarioComMesmoCodigoExterno, and unrecognized settings give
        /// WarningNotIncludePathLdapLogon.
        /// </summary>
        private string FindUser(UserInfo user, OAuth2ProviderEntity provider, string accessToken)
        {
            string fieldRm;
            switch (provider.MatchFieldRM)
            {
                case OAuth2MatchFieldsRM.CodUsuario:
                    fieldRm = "CODUSUARIO";
                    break;

                case OAuth2MatchFieldsRM.CodExterno:
                    fieldRm = "CODEXTERNO";
                    break;

                case OAuth2MatchFieldsRM.Email:
                    fieldRm = "EMAIL";
                    break;

                default:
                    throw new SOLRITRALoginException(SOLRITRALoginErrorCode.WarningNotIncludePathLdapLogon);
            }

            string providerValue;
            switch (provider.MatchFieldProvider)
            {
                case OAuth2MatchFieldsProvider.UserId:
                    providerValue = user.UserId;
                    break;

                case OAuth2MatchFieldsProvider.UPN:
                    var upn = FindUpn(provider, accessToken);
                    providerValue = upn;
                    break;

                case OAuth2MatchFieldsProvider.Email:
                    providerValue = user.Email;
                    break;

                default:
                    throw new SOLRITRALoginException(SOLRITRALoginErrorCode.WarningNotIncludePathLdapLogon);
            }

            DataTable gUsuario;
            try
            {
                string sql = @"SELECT CODUSUARIO, NOME, SENHA, STATUS, DATAINICIO, DATAEXPIRACAO, CODACESSO, 
                                         DTAEXPSENHA, DIASEXPSENHA, ACESSONET, CODUSUARIOREDE, DOMINIOREDE, 
                                         USUARIOFACEBOOK, EMAIL, CONTROLE, CODEXTERNO
                                  FROM GUSUARIO (NOLOCK) WHERE STATUS = 1 AND " + fieldRm + " = :VALUE";

                gUsuario = _dbs.QuerySelect("GUSUARIO", sql, providerValue);
            }
            catch
            {
                throw new SOLRITRALoginException(SOLRITRALoginErrorCode.ErroAcessoBaseDados);
            }

            if (gUsuario.Rows.Count == 0)
                throw new SOLRITRALoginException(SOLRITRALoginErrorCode.UsuarioNaoCadastrado);

            if (gUsuario.Rows.Count > 1)
                throw new SOLRITRALoginException(SOLRITRALoginErrorCode.ExisteMaisDeUmUsuarioComMesmoCodigoExterno);

            if (!_crc.CheckCRCUsuario(gUsuario))
                throw new SOLRITRALoginException(SOLRITRALoginErrorCode.CRCInvalidoUsuario);

            return SOLRITRAConvert.ToString(gUsuario.Rows[0]["CODUSUARIO"]);
        }

        /// <summary>
        /// Stores the link with a CRC over the same three values that FindUserFromProvider checks
        /// later, and records SYSTEM as creator and modifier.
        /// </summary>
        internal void InsertUsuarioOAuthLogin(IDbServices dbs, int providerId, string providerUserId, string codUsuario)
        {
            var crc = new CrcBase.SOLRITRACrcSecurity().CalcCRCOAuthLogins(SOLRITRAConvert.ToString(providerId), providerUserId, codUsuario);

            dbs.QueryExec(@"INSERT INTO GUSUARIOOAUTHLOGINS 
                    (PROVIDERAPPID, PROVIDERUSERID, CODUSUARIO, CONTROLE, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON)
                  VALUES (:PROVIDERID, :PROVIDERUSERID, :CODUSUARIO, :CRC, 'SYSTEM', $DATE, 'SYSTEM', $DATE)", providerId, providerUserId, codUsuario, crc);
        }

        /// <summary>
        /// The Fluig Identity server validates the name and password first. On success, Execute
        /// runs as a FluigIdentity login with an empty password, so RM checks only status and
        /// validity. A rejected user gets PermissaoUsuarioNaoEncontrada and its text.
        /// </summary>
        internal string ExecuteFluigIdentity(IDbServices dbs, DbAlias alias, string password, ref string username,
            SOLRITRALoginSource source, out SOLRITRALoginErrorCode errorCode, out string errorMessage, out string codAcesso, out string userMail, out string userFullName)
        {
            using (IRMSFluigIdentityServer fluigIdentityServer = SOLRITRABroker.CreateServer<IRMSFluigIdentityServer>("SOLRITRAFluigIdentityServer"))
            {
                if (fluigIdentityServer.ValidateUser(username, password))
                {
                    return Execute(alias, ref username,
                                                string.Empty, SOLRITRALoginSource.FluigIdentity,
                                                string.Empty, out errorCode, out errorMessage, out codAcesso, out userMail, out userFullName);
                }

                errorCode = SOLRITRALoginErrorCode.PermissaoUsuarioNaoEncontrada;
                errorMessage = getLoginErrorMessage(errorCode);
                codAcesso = string.Empty;
                userMail = string.Empty;
                userFullName = string.Empty;
                return string.Empty;
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposes the services only when OpenConnection created them; services injected by a
        /// caller are only released. The CRC helper is unbound and the helper references are
        /// cleared.
        /// </summary>
        public void Dispose()
        {
            if (_dbs != null && _dbsCreated)
                _dbs.Dispose();

            _dbs = null;

            if (_crc != null)
            {
                _crc.UnSetDbServices();
                _crc = null;
            }
            _crypt = null;
        }

        #endregion
    }
}
