using System;
using System.Threading;
using GARMEREL.Lib.Cache;

namespace GARMEREL.Lib.Client
{
    /// <summary>
    /// Sessão do cliente: o contexto (coligada, filial, sistema...) do usuário logado neste processo.
    /// </summary>
    public static class SOLRITRASession
    {
        private static SOLRITRAContext _context;

        /// <summary>
        /// Contexto da sessão, criado no primeiro acesso.
        /// </summary>
        public static SOLRITRAContext Context
        {
            get
            {
                if (_context == null)
                    Interlocked.CompareExchange(ref _context, new SOLRITRAContext(), null);
                return _context;
            }
        }

        /// <summary>
        /// Indica que os recursos do WebService devem ser conferidos após o login.
        /// </summary>
        public static bool CheckResourcesWS { get; set; }

        /// <summary>
        /// Janela MDI do cliente desktop.
        /// </summary>
        public static IntPtr mdiHandle { get; set; }

        /// <summary>
        /// Guarda o contexto da sessão no cache, pela chave do usuário logado.
        /// </summary>
        public static void AddCurrentContextToCache()
        {
            string userName = SOLRITRAContextManager.Principal?.Identity?.Name;
            if (!string.IsNullOrEmpty(userName))
                CacheService.Default.Put("SOLRITRASession.Context." + userName, Context);
        }
    }
}
