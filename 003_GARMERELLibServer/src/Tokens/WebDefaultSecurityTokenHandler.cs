/*
 * Authenticates web calls by ignoring the token string and wrapping the identity already
 * authenticated on the current HttpContext in a new ClaimsPrincipal. It returns null when the
 * context, user or identity is missing or not authenticated, which the != true comparison covers
 * in one test.
 */
using System;
using System.IdentityModel.Tokens;
using System.Security.Claims;
using System.ServiceModel.Channels;
using System.Web;

namespace GARMEREL.Lib.Server.Tokens
{
    class WebDefaultSecurityTokenHandler : SecurityTokenHandler, IWebSecurityTokenHandler
    {
        
        
        #region SecurityTokenHandler Members

        public ClaimsPrincipal ValidateWebToken(String token)
        {
            if (HttpContext.Current?.User?.Identity?.IsAuthenticated != true)
            {
                return null;
            }

            return new ClaimsPrincipal(HttpContext.Current.User.Identity);
        }

        public override String[] GetTokenTypeIdentifiers()
        {
            return new[] { "*" };
        }

        public override Type TokenType
        {
            get { return null; }
        }

        #endregion
    }
}
