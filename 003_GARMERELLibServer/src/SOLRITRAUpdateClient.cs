using System.Threading;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Estado do cliente de atualização do servidor: enquanto uma atualização é aplicada, os servidores
    /// recusam novas inicializações (SOLRITRAServer.InitServer).
    /// </summary>
    public static class SOLRITRAUpdateClient
    {
        #region Campos

        private static int _updating;

        #endregion

        #region Propriedades

        /// <summary>
        /// Indica se há uma atualização em andamento.
        /// </summary>
        public static bool IsUpdating
        {
            get { return Volatile.Read(ref _updating) > 0; }
        }

        #endregion

        #region Métodos

        /// <summary>
        /// Marca o início de uma atualização.
        /// </summary>
        public static void BeginUpdate()
        {
            Interlocked.Increment(ref _updating);
        }

        /// <summary>
        /// Marca o fim de uma atualização iniciada por <see cref="BeginUpdate"/>.
        /// </summary>
        public static void EndUpdate()
        {
            if (Interlocked.Decrement(ref _updating) < 0)
                Interlocked.Exchange(ref _updating, 0);
        }

        #endregion
    }
}
