/*
 * Authenticates users for the token layer through the broker's login server. It logs in either by
 * user and password with the client IP, or by user name alone through the bypass interface.
 * Overloads without an IP forward an empty string. A non-OK login code sets HTTP 401 on the
 * current WCF web response and throws SOLRITRALoginException, so callers receive a principal only
 * on success. A successful password check also records the password under the identity name in the
 * shared SOLRITRABrokerServer.RegisteredUsers.
 */
using System;
using System.Net;
using System.Security.Claims;
using System.ServiceModel.Web;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Interfaces.Server;

namespace GARMEREL.Lib.Server.Tokens
{
    internal static class SOLRITRAUsersManager
    {
        #region Login

        [Obsolete(
            "Este método de login será descontinuado em breve, pois a Lei do Marco Civil da Internet exige que seja informado o endereço IP do usuário para fins de registro. Utilize o novo método de login que atenda a essa exigência.")]
        internal static ClaimsPrincipal ValidateCredentials(String username, String password)
        {
            return ValidateCredentials(username, password, string.Empty);
        }

        internal static ClaimsPrincipal ValidateCredentials(String username, String password, string clientip)
        {
            CorporePrincipal resultValidation =
                CreateCorporePrincipalWithUserAndPassword(username, password, clientip);
            // RegisteredUsers is static and shared, so the write happens under a lock on it.
            lock (SOLRITRABrokerServer.RegisteredUsers)
            {
                // A null principal returned with an OK code is passed back without being recorded.
                if (resultValidation != null)
                    SOLRITRABrokerServer.RegisteredUsers[resultValidation.Identity.Name] = password;
            }

            return resultValidation;
        }

        [Obsolete(
            "Este método de login será descontinuado em breve, pois a Lei do Marco Civil da Internet exige que seja informado o endereço IP do usuário para fins de registro. Utilize o novo método de login que atenda a essa exigência.")]
        internal static CorporePrincipal CreateCorporePrincipalWithUserAndPassword(String usuario, String password)
        {
            return CreateCorporePrincipalWithUserAndPassword(usuario, password, string.Empty);
        }

        internal static CorporePrincipal CreateCorporePrincipalWithUserAndPassword(String usuario, String password,
            string clientip)
        {
            SOLRITRALoginErrorCode errorCode = SOLRITRALoginErrorCode.OK;
            String description = String.Empty;
            String strAliasWP = SOLRITRAUtils.GetCurrentAliasWithoutPrincipal();
            using (IRMSLoginServer svLogin = SOLRITRABroker.CreateServerLogin())
            {

                CorporePrincipal corpPrincipal =
                    svLogin.ExecuteWebService(strAliasWP, usuario, password, string.Empty, clientip, out errorCode,
                            out description);
                ThrowIfErrorCode(errorCode);
                return corpPrincipal;
            }
        }

        internal static CorporePrincipal CreateCorporePrincipalWithUser(String usuario)
        {
            SOLRITRALoginErrorCode errorCode = SOLRITRALoginErrorCode.OK;
            String description = String.Empty;
            String strAliasWP = SOLRITRAUtils.GetCurrentAliasWithoutPrincipal();
            // Needs the object from CreateServerLogin to implement IRMSLoginServerByPass;
            // otherwise the as cast yields null.
            using (IRMSLoginServerByPass svLogin = SOLRITRABroker.CreateServerLogin() as IRMSLoginServerByPass)
            {
                CorporePrincipal corpPrincipal = svLogin.ExecuteByPass(strAliasWP, usuario, out errorCode,
                    out description);
                ThrowIfErrorCode(errorCode);
                return corpPrincipal;
            }
        }

        /// <summary>
        /// Needs a current WCF web operation context, because the status code is set on its
        /// outgoing response before the exception is thrown; the client then sees 401 Unauthorized.
        /// </summary>
        private static void ThrowIfErrorCode(SOLRITRALoginErrorCode errorCode)
        {
            if (errorCode != SOLRITRALoginErrorCode.OK)
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.Unauthorized;
                throw new SOLRITRALoginException(errorCode);
            }
        }

        #endregion
    }
}
