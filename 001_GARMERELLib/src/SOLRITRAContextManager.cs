using System.Runtime.Remoting.Messaging;
using System.Threading;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Guarda o contexto do usuário (o <see cref="CorporePrincipal"/>) da chamada corrente: no principal da thread e no
    /// contexto lógico da chamada, que acompanha as tarefas e threads criadas por ela.
    /// </summary>
    public static class SOLRITRAContextManager
    {
        private const string ContextDataKey = "SOLRITRA$CorporePrincipal";

        #region Principal

        /// <summary>
        /// Principal da thread corrente, ou null se ela não tem um <see cref="CorporePrincipal"/>.
        /// </summary>
        public static CorporePrincipal Principal
        {
            get { return Thread.CurrentPrincipal as CorporePrincipal; }
            set { Thread.CurrentPrincipal = value; }
        }

        /// <summary>
        /// Retorna o principal da thread corrente.
        /// </summary>
        public static CorporePrincipal GetPrincipal()
        {
            return Principal;
        }

        /// <summary>
        /// Indica se há um usuário autenticado no contexto corrente.
        /// </summary>
        public static bool IsAuthenticated()
        {
            CorporePrincipal principal = Principal ?? GetContextData();
            return principal != null && principal.Identity != null && principal.Identity.IsAuthenticated;
        }

        /// <summary>
        /// Com false, retira o usuário do contexto corrente (logout).
        /// </summary>
        public static void SetAuthenticated(bool authenticated)
        {
            if (!authenticated)
                SetContextData(null);
        }

        #endregion

        #region Dados do contexto

        /// <summary>
        /// Retorna o principal do contexto da chamada; sem ele, o da thread corrente.
        /// </summary>
        public static CorporePrincipal GetContextData()
        {
            return CallContext.LogicalGetData(ContextDataKey) as CorporePrincipal ?? Principal;
        }

        /// <summary>
        /// Define o principal do contexto da chamada e da thread corrente.
        /// </summary>
        public static void SetContextData(CorporePrincipal principal)
        {
            if (principal == null)
                CallContext.FreeNamedDataSlot(ContextDataKey);
            else
                CallContext.LogicalSetData(ContextDataKey, principal);
            Principal = principal;
        }

        /// <summary>
        /// Cria o principal de um usuário que fez login e o define como contexto corrente.
        /// </summary>
        public static CorporePrincipal CreateContextData(string userName, string connectionId, string connectionString, string driverType,
            string hostName, bool unifiedLogon, bool runService)
        {
            CorporePrincipal principal = new CorporePrincipal(new CorporeIdentity(userName))
            {
                ConnectionId = connectionId,
                ConnectionString = connectionString,
                DriverType = driverType,
                HostName = hostName,
                UnifiedLogon = unifiedLogon,
                RunService = runService
            };
            SetContextData(principal);
            return principal;
        }

        #endregion
    }
}
