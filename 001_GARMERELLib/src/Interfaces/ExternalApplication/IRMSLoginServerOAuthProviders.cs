/*
 * Defines a contract, exposed through WCF and as ASMX web methods, that logs a user in with an
 * OAuth access token from a configured provider. The result is a CorporePrincipal, and any failure
 * comes back through out parameters holding an error code and a message. There are two login
 * paths: direct token login, or first matching a local user and password to the provider account.
 * Each path has a second overload that also takes the client IP address.
 */
using System.ComponentModel;
using System.ServiceModel;
using System.Web.Services;

namespace GARMEREL.Lib.Interfaces.ExternalApplication
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
	public interface IRMSLoginServerOAuthProviders : IRMSServerAutoRegister
	{
        /// <summary>
        /// EditorBrowsable Advanced hides this member from IntelliSense unless the editor is set to
        /// show advanced members.
        /// </summary>
        [OperationContract]
        [WebMethod]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		CorporePrincipal ExecuteOAuthProvider(string alias, string accessToken, int providerId, out SOLRITRALoginErrorCode errorCode, out string errorMessage);

        /// <summary>
        /// WCF needs every operation name in a contract to be unique, so this overload with the
        /// client IP is published as ExecuteOAuthProviderLogin.
        /// </summary>
        [OperationContract(Name = "ExecuteOAuthProviderLogin")]
        [WebMethod]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        CorporePrincipal ExecuteOAuthProvider(
            string alias, 
            string accessToken, 
            int providerId, 
            string clientIpAddress,
            out SOLRITRALoginErrorCode errorCode, 
            out string errorMessage);

        [OperationContract]
        [WebMethod]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		CorporePrincipal MatchUserAndExecuteOAuthProvider(string user, string password, string alias, string accessToken, int providerId, out SOLRITRALoginErrorCode errorCode, out string errorMessage);

        /// <summary>
        /// This overload gets its own operation name for the same reason: WCF does not allow two
        /// operations with the same name.
        /// </summary>
        [OperationContract(Name = "MatchUserAndExecuteOAuthProviderLogin")]
        [WebMethod]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        CorporePrincipal MatchUserAndExecuteOAuthProvider(
            string user, 
            string password, 
            string alias, 
            string accessToken, 
            int providerId, 
            string clientIpAddress,
            out SOLRITRALoginErrorCode errorCode, 
            out string errorMessage);

        /// <summary>
        /// The locale id and currency symbol come back only through out parameters.
        /// </summary>
        [OperationContract(Name = "GetLocaleInfoOauth")]
        [WebMethod]
        void GetLocaleInfo(out string localeId, out string currencySymbol);
	}
}
