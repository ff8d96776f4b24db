using System;
using System.Security.Principal;
using System.Threading;
using System.Web.SessionState;

namespace GARMEREL.Lib.Cache.IsolationProviders
{
    /// <summary>
    /// Isolamento de cache por usuário a partir do <see cref="Thread.CurrentPrincipal"/>.
    /// </summary>
    public class UserIsolationProvider : IsolationProvider
    {
        /// <summary>
        /// IUserPropertiesProvider.
        /// </summary>
        /// <returns>Chave para isolamento de cache por usuário.</returns>
        public string GetIsolationKey()
        {
            string result = null;
            IPrincipal principal = Thread.CurrentPrincipal;
            if (principal is CorporePrincipal)
            {
                CorporePrincipal corporePrincipal = (CorporePrincipal)principal;
                if (!String.IsNullOrEmpty(corporePrincipal.Identity.Name))
                    result = corporePrincipal.Identity.Name.ToString();
            }
            return result;
        }
    }
}
