using System.Security.Principal;
using System.Threading;
using System.Web.SessionState;

namespace GARMEREL.Lib.Cache.IsolationProviders
{
    /// <summary>
    /// Isolamento de cache por empresa (coligada) a partir do <see cref="Thread.CurrentPrincipal"/>.
    /// </summary>
    public class ColigadaIsolationProvider : IsolationProvider
    {
        /// <summary>
        /// IUserPropertiesProvider.
        /// </summary>
        /// <returns>Chave para isolamento de cache por empresa (coligada)</returns>
        public string GetIsolationKey()
        {
            string result = null;
            IPrincipal principal = Thread.CurrentPrincipal;
            if (principal is CorporePrincipal)
            {
                CorporePrincipal corporePrincipal = (CorporePrincipal)principal;
                if (corporePrincipal.CodColigada.HasValue)
                {
                    result = corporePrincipal.CodColigada.ToString();
                }
            }
            return result;
        }
    }
}
