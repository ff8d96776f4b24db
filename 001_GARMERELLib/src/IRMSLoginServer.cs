/*
 * Declares the login service contract. Its operations authenticate a user against a named alias
 * and return a CorporePrincipal, and it also covers alias maintenance, password and token
 * handling, permission checks, and reads of user, locale and security data. Each operation carries
 * both the WCF operation attribute and, for most, the ASMX web method attribute, so the contract
 * is described for both ways of hosting. Overloads that share a C# name get distinct operation
 * Name values, because WCF needs each operation name in a contract to be unique. Login calls
 * report failure through paired out errorCode and errorMessage parameters rather than only through
 * their return value.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data;
using System.Management;
using System.ServiceModel;
using System.Web;
using System.Web.Services;

namespace GARMEREL.Lib
{
    /// <summary>
    /// The binding attribute claims WS-I Basic Profile 1.1 conformance, and EmitConformanceClaims
    /// set to true writes that claim into the generated service description. The Namespace value
    /// must match across all three attributes and the other contracts here, or the qualified names
    /// seen by clients change.
    /// </summary>
    [System.Web.Services.WebServiceAttribute(Namespace = "http://www.valrelin.com/")]
    [System.Web.Services.WebServiceBindingAttribute(Namespace = "http://www.valrelin.com/", ConformsTo = System.Web.Services.WsiProfiles.BasicProfile1_1, EmitConformanceClaims = true)]
    [global::System.ServiceModel.ServiceContractAttribute(Namespace = "http://www.valrelin.com/")]
    public interface IRMSLoginServer : IRMSServerAutoRegister, IRMSServer, System.IDisposable
    {

        /// <summary>
        /// Older overload, exposed on the wire as CreateCorporePrincipalObsoleto so that the newer
        /// overload below can own the plain name. Obsolete without the error flag gives callers
        /// only a compiler warning. It lacks the userMail and userFullName arguments of the next
        /// overload.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name = "CreateCorporePrincipalObsoleto")]
        [global::System.ObsoleteAttribute("Obsoleto")]
        GARMEREL.Lib.CorporePrincipal CreateCorporePrincipal(string userName, string connectionId, string connectionString, string driverType, string hostName, bool unifiedLogon, bool runService, System.Nullable<int> codColigada, System.Nullable<int> codFilial, string codSistema, string codAcesso);

        /// <summary>
        /// Current form of CreateCorporePrincipal, taking the same arguments plus userMail and
        /// userFullName. codColigada and codFilial are nullable, so a caller may pass null instead
        /// of a company or branch code.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name = "CreateCorporePrincipal")]
        GARMEREL.Lib.CorporePrincipal CreateCorporePrincipal(string userName, string connectionId, string connectionString, string driverType, string hostName, bool unifiedLogon, bool runService, System.Nullable<int> codColigada, System.Nullable<int> codFilial, string codSistema, string codAcesso, string userMail, string userFullName);

        /// <summary>
        /// Same leading arguments as CreateCorporePrincipal, but it takes ipAddress where the other
        /// overloads take codAccess-style data. It has no explicit Name, so its operation name is
        /// the method name.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        GARMEREL.Lib.CorporePrincipal CreateCorporePrincipalJob(string userName, string connectionId, string connectionString, string driverType, string hostName, bool unifiedLogon, bool runService, System.Nullable<int> codColigada, System.Nullable<int> codFilial, string codSistema, string ipAddress);

        /// <summary>
        /// Takes a numeric company code and a user name and returns the profile as a single string.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        string GetUsrPerfil(int coligada, string usuario);

        /// <summary>
        /// Returns nothing, so the only outcome a caller can observe is success or a thrown fault.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        void ExecuteScripts(string codUsuario);

        /// <summary>
        /// Logs in with alias, user name, password and ip. On failure the principal returned is not
        /// the only signal: errorCode and errorMessage are always assigned, as out parameters must
        /// be.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        GARMEREL.Lib.CorporePrincipal ExecuteWeb(string alias, string username, string password, string ip, out GARMEREL.Lib.SOLRITRALoginErrorCode errorCode, out string errorMessage);

        /// <summary>
        /// Same as ExecuteWeb with an extra clientIp argument, published as ExecuteWebAndLogIp
        /// because WCF cannot overload the plain name.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name = "ExecuteWebAndLogIp")]
        GARMEREL.Lib.CorporePrincipal ExecuteWeb(string alias, string username, string password, string ip, string clientIp, out GARMEREL.Lib.SOLRITRALoginErrorCode errorCode, out string errorMessage);

        /// <summary>
        /// Has the same argument and out shape as ExecuteWeb, so callers can switch between the two
        /// login routes without changing how they handle errors.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        GARMEREL.Lib.CorporePrincipal ExecuteFluigIdentity(string alias, string username, string password, string ip, out GARMEREL.Lib.SOLRITRALoginErrorCode errorCode, out string errorMessage);

        /// <summary>
        /// Web service login with the same six-argument shape as ExecuteWeb.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        GARMEREL.Lib.CorporePrincipal ExecuteWebService(string alias, string username, string password, string ip, out GARMEREL.Lib.SOLRITRALoginErrorCode errorCode, out string errorMessage);

        /// <summary>
        /// Replaces ip with hostname and adds clientIPAddress; the wire name
        /// ExecuteWebServiceWithIpClient keeps it apart from the overload above.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name = "ExecuteWebServiceWithIpClient")]
        GARMEREL.Lib.CorporePrincipal ExecuteWebService(string alias, string username, string password, string hostname, string clientIPAddress, out GARMEREL.Lib.SOLRITRALoginErrorCode errorCode, out string errorMessage);

        /// <summary>
        /// Base Windows login. The three overloads below add networkUser and then either a bool or
        /// a second string, and each has its own wire name.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        GARMEREL.Lib.CorporePrincipal ExecuteWindows(string alias, string username, string password, string ip, out GARMEREL.Lib.SOLRITRALoginErrorCode errorCode, out string errorMessage);

        /// <summary>
        /// The sixth argument is the bool checkDbVersion. For C# callers this bool is what tells
        /// this overload apart from the one taking networkUser and clientIPAddress, whose sixth
        /// argument is a string.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name = "ExecuteWidowsWithCheckDbVersion")]
        GARMEREL.Lib.CorporePrincipal ExecuteWindows(string alias, string userName, string password, string hostName, string networkUser, bool checkDbVersion, out GARMEREL.Lib.SOLRITRALoginErrorCode errorCode, out string errorMessage);

        /// <summary>
        /// Adds only networkUser to the base Windows login, published as
        /// ExecuteWidowsWithUnifiedLogin. The Name strings are wire names, and changing any of them
        /// breaks existing clients.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name = "ExecuteWidowsWithUnifiedLogin")]
        GARMEREL.Lib.CorporePrincipal ExecuteWindows(string alias, string username, string password, string ip, string networkUser, out GARMEREL.Lib.SOLRITRALoginErrorCode errorCode, out string errorMessage);

        /// <summary>
        /// Full Windows login form, carrying hostName, networkUser and the client IP address.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name = "ExecuteWidowsLogin")]
        GARMEREL.Lib.CorporePrincipal ExecuteWindows(string alias, string userName, string password, string hostName, string networkUser, string clientIPAddress, out GARMEREL.Lib.SOLRITRALoginErrorCode errorCode, out string errorMessage);

        /// <summary>
        /// Login with the same argument and out shape as ExecuteWeb.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        GARMEREL.Lib.CorporePrincipal ExecuteFluig(string alias, string userName, string password, string ip, out GARMEREL.Lib.SOLRITRALoginErrorCode errorCode, out string errorMessage);

        /// <summary>
        /// Adds clientIPAddress and renames ip to hostname; published as ExecuteFluigLogin.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name = "ExecuteFluigLogin")]
        GARMEREL.Lib.CorporePrincipal ExecuteFluig(string alias, string userName, string password, string hostname, string clientIPAddress, out GARMEREL.Lib.SOLRITRALoginErrorCode errorCode, out string errorMessage);

        /// <summary>
        /// Returns the alias names as a plain string array, with no connection details.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        string[] GetAlias();

        /// <summary>
        /// Returns alias data as a DataSet, in the same shape that SaveAliasData accepts, so a
        /// caller can load, edit and write it back.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        System.Data.DataSet LoadAliasData();

        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        string GetSystemVersion();

        /// <summary>
        /// Takes back a DataSet of alias data, normally the one LoadAliasData produced.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        void SaveAliasData(System.Data.DataSet data);

        /// <summary>
        /// Takes a single DataTable of aliases rather than the whole DataSet, and reports its
        /// result as a string.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        string ValidateDuplicatedAlias(System.Data.DataTable aliasTable);

        /// <summary>
        /// Tests an alias by name only; published as TestAlias1.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name = "TestAlias1")]
        void TestAlias(string alias);

        /// <summary>
        /// Published as TestAlias2. Instead of an alias name, it takes the database type, provider,
        /// server, name, user, password and run-service flag as separate arguments.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name = "TestAlias2")]
        void TestAlias(string aliasName, string dbType, string dbProvider, string dbServer, string dbName, string dbUser, string dbPassword, bool dbRunService);

        /// <summary>
        /// Returns one entry for a given security id. GetSecurityInfos returns every entry for the
        /// same company and user, keyed by int.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name = "GetSecurityInfo")]
        string GetSecurityInfo(int codColigada, string codUsuario, int SecurityID);

        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.Dictionary<int, string> GetSecurityInfos(int codColigada, string codUsuario);

        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        void NotifyWin32Login();

        /// <summary>
        /// Has only out parameters, so the locale and currency symbol it returns come from the
        /// implementation's own context, not from arguments.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        void GetLocaleInfo(out string localeId, out string currencySymbol);

        /// <summary>
        /// Also argument-free: the user whose mail, full name, group and identity id come back is
        /// not passed in.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        void GetUserInfo(out string userMail, out string userFullName, out string userGroup, out string idFluigIdentity);

        /// <summary>
        /// Returns two flags through out parameters and takes no input.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        void GetParams(out bool useFilialSec, out bool useCCustoSec);

        /// <summary>
        /// Each CheckInstant method returns a bool along with the usual errorCode and errorMessage
        /// outs.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        bool CheckInstantLoginWindows(string userName, string password, out GARMEREL.Lib.SOLRITRALoginErrorCode errorCode, out string errorMessage);

        /// <summary>
        /// Unlike CheckInstantLoginWindows, it also takes an alias and a checkIsSupervisor flag.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        bool CheckInstantLoginWindowsAndCheckDBConnection(string alias, string userName, string password, bool checkIsSupervisor, out GARMEREL.Lib.SOLRITRALoginErrorCode errorCode, out string errorMessage);

        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        bool CheckInstantLoginFluig(string userName, string password, out GARMEREL.Lib.SOLRITRALoginErrorCode errorCode, out string errorMessage);

        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        bool CheckInstantLoginWeb(string userName, string password, out GARMEREL.Lib.SOLRITRALoginErrorCode errorCode, out string errorMessage);

        /// <summary>
        /// Permission check that takes credentials plus a security id, execute id, company code and
        /// system code. Its web twin below has exactly the same signature.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        bool CheckInstantPermissionWindows(string userName, string password, string hostName, int securityId, int executeId, int codColigada, string codSistema, out GARMEREL.Lib.SOLRITRALoginErrorCode errorCode, out string errorMessage);

        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        bool CheckInstantPermissionWeb(string userName, string password, string hostName, int securityId, int executeId, int codColigada, string codSistema, out GARMEREL.Lib.SOLRITRALoginErrorCode errorCode, out string errorMessage);

        /// <summary>
        /// Has no web method attribute, so only the WCF operation attribute describes it. The
        /// overload taking an alias is published as GetURLPortalParamWhitAlias.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Name = "GetURLPortalParam")]
        string GetURLPortalParam();

        [global::System.ServiceModel.OperationContractAttribute(Name = "GetURLPortalParamWhitAlias")]
        string GetURLPortalParam(string alias);

        /// <summary>
        /// Takes only an alias. The variant below has the same signature and a different name.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        bool IsUnifiedLogon(string alias);

        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        bool IsUnifiedLogonWithoutException(string alias);

        /// <summary>
        /// The out parameter is spelled errorMssage, and that spelling is part of the declared
        /// signature.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        bool ChangePassword(string alias, string user, string lastPassword, string password, out string errorMssage);

        /// <summary>
        /// Takes the database user and password separately from the application user.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        bool ChangeDatabasePassword(string alias, string user, string dbUser, string dbPassword, out string errorMessage);

        /// <summary>
        /// Both unblock checks take an alias, user, password and company code, and return a bool
        /// with a login error code and message.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        bool CheckInstantPermissionToUnblockApplicationFluig(string alias, string user, string password, int coligada, out GARMEREL.Lib.SOLRITRALoginErrorCode loginErrorCode, out string message);

        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        bool CheckInstantPermissionToUnblockApplication(string alias, string user, string password, int coligada, out GARMEREL.Lib.SOLRITRALoginErrorCode loginErrorCode, out string message);

        /// <summary>
        /// Looks up a version string by name. DownloadAssembly takes the same kind of name and
        /// returns raw bytes.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        string GetCurrentVersionFrom(string name);

        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        byte[] DownloadAssembly(string name);

        /// <summary>
        /// Logs in with user and password and associates the given token; it returns the principal
        /// plus error outs.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        GARMEREL.Lib.CorporePrincipal ExecuteWebAndAssociateToken(string alias, string token, string user, string password, string hostName, string netWorkUser, string clientIPAddress, out GARMEREL.Lib.SOLRITRALoginErrorCode loginErrorCode, out string errorMessage);

        /// <summary>
        /// Logs in with a token and token secret instead of a password.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        GARMEREL.Lib.CorporePrincipal ExecuteWebWithToken(string alias, string token, string tokenSecret, string hostName, string netWorkUser, out GARMEREL.Lib.SOLRITRALoginErrorCode loginErrorCode, out string errorMessage);

        /// <summary>
        /// Adds clientIp to ExecuteWebWithToken, published as ExecuteWebWithTokenAndLogClientIp.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name = "ExecuteWebWithTokenAndLogClientIp")]
        GARMEREL.Lib.CorporePrincipal ExecuteWebWithToken(string alias, string token, string tokenSecret, string hostName, string netWorkUser, string clientIp, out GARMEREL.Lib.SOLRITRALoginErrorCode loginErrorCode, out string errorMessage);

        /// <summary>
        /// The parameters mirror OAuth 1.0 request fields. Unlike GetRequestToken, this takes a
        /// token and verifier and no callback.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        GARMEREL.Lib.SOLRITRAAccessToken GetAccessToken(string alias, string verifier, string token, string nonce, string consumerKey, string signatureMethod, string timestamp, string version, string signature);

        /// <summary>
        /// Takes the consumer key, callback and signature fields and returns a request token
        /// object.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        GARMEREL.Lib.SOLRITRARequestToken GetRequestToken(string alias, string consumerKey, string callback, string signatureMethod, string timestamp, string version, string signature);

        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        System.Data.DataTable GetWindowsActionList(string alias);

        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        bool AllowChangeAliasesOnClient();

        /// <summary>
        /// Sends a token that the caller supplies, which pairs with GenerateForgotPasswordToken
        /// below producing one for an alias and user.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        void SendForgotPasswordToken(string alias, string user, string token);

        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        string GenerateForgotPasswordToken(string alias, string user);

        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        string GetUserParamsRede(string alias, string user);

        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        string GetAliasByRequest();

        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        bool IsUsingMaskBySubDomain();

        /// <summary>
        /// Exposed only through the WCF attribute. It takes a whole principal and returns a
        /// connection string built from it.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute()]
        string RebuildConnectionString(GARMEREL.Lib.CorporePrincipal principal);

        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        string ValidatePasswordComplexity(string password);

        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        string GetConnectionStringFromAlias(string aliasName);

        /// <summary>
        /// ignoreDefaultDb has a C# default of false, so C# callers using this interface who omit
        /// it pass false.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute()]
        string GetAliasName(string url, bool ignoreDefaultDb = false);

        [global::System.ServiceModel.OperationContractAttribute()]
        void LoginAsService(string aliasName, string serviceName);

        /// <summary>
        /// Combines a user and password login with the OAuth-style token fields and verifier. It
        /// returns the principal and also hands back the access token through an out parameter.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute()]
        GARMEREL.Lib.CorporePrincipal GetLoginWebAssociateToken(string pUser, string pPassword, string alias, string token, string nonce, string consumerKey, string signatureMethod, string timestamp, string version, string signature, string verifier, out GARMEREL.Lib.SOLRITRAAccessToken accessToken, out GARMEREL.Lib.SOLRITRALoginErrorCode errorCode, out string errorMessage);

        /// <summary>
        /// Same as the previous overload plus clientIPAddress, published as
        /// GetLoginWebAssociateTokenLogIp.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Name = "GetLoginWebAssociateTokenLogIp")]
        GARMEREL.Lib.CorporePrincipal GetLoginWebAssociateToken(string pUser, string pPassword, string alias, string token, string nonce, string consumerKey, string signatureMethod, string timestamp, string version, string signature, string verifier, string clientIPAddress, out GARMEREL.Lib.SOLRITRAAccessToken accessToken, out GARMEREL.Lib.SOLRITRALoginErrorCode errorCode, out string errorMessage);

        /// <summary>
        /// Returns loosely typed string-keyed values, so callers must know each key and cast its
        /// value.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.Dictionary<string, object> GetUserLoginAndContextInfo();

        [global::System.ServiceModel.OperationContractAttribute()]
        bool IsLogonLdapWithoutIntegration(string alias, string username, bool useCodusuario);

        /// <summary>
        /// Returns nothing and has no out parameter, so any rejection of the user has to surface as
        /// an exception.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute()]
        void CheckUserIsValid(string userName, string alias);
    }
}
