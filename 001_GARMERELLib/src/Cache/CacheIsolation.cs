using GARMEREL.Lib.Cache.IsolationProviders;
using System.Text;

namespace GARMEREL.Lib.Cache
{
    /// <summary>
    /// Conjuntos de provedores de isolamento usados na criação dos caches (<see cref="CacheService"/>).
    /// Cada escopo de isolamento (máquina, banco de dados...) vê somente as suas próprias entradas.
    /// </summary>
    public static class CacheIsolation
    {
        #region Isolamentos
        /// <summary>
        /// Cache compartilhado por todo o processo.
        /// </summary>
        public static readonly IsolationProvider[] NoIsolation = new IsolationProvider[0];

        /// <summary>
        /// Cache isolado por máquina.
        /// </summary>
        public static readonly IsolationProvider[] IsolatedByMachine = new IsolationProvider[] { new MachineIsolationProvider() };

        /// <summary>
        /// Cache isolado por banco de dados (o do usuário do contexto).
        /// </summary>
        public static readonly IsolationProvider[] IsolatedByDataBase = new IsolationProvider[] { new DataBaseIsolationProvider() };

        /// <summary>
        /// Cache isolado por banco de dados e coligada do usuário do contexto.
        /// </summary>
        public static readonly IsolationProvider[] IsolatedByDataBaseColigada = new IsolationProvider[] { new DataBaseIsolationProvider(), new ColigadaIsolationProvider() };

        /// <summary>
        /// Cache isolado por banco de dados e usuário do contexto.
        /// </summary>
        public static readonly IsolationProvider[] IsolatedByDataBaseUser = new IsolationProvider[] { new DataBaseIsolationProvider(), new UserIsolationProvider() };
        #endregion

        #region Métodos Públicos
        /// <summary>
        /// Monta a chave de isolamento do escopo atual: a chave de cada provedor, na ordem, seguida de "/".
        /// Um provedor sem chave (ex.: sem usuário na thread) contribui com o texto vazio.
        /// </summary>
        /// <param name="isolation">Provedores de isolamento do cache.</param>
        /// <returns>Chave de isolamento; vazia quando não há isolamento.</returns>
        public static string GetIsolationKey(IsolationProvider[] isolation)
        {
            if (isolation == null || isolation.Length == 0)
                return string.Empty;

            StringBuilder key = new StringBuilder();
            foreach (IsolationProvider provider in isolation)
            {
                if (provider != null)
                    key.Append(provider.GetIsolationKey());
                key.Append('/');
            }
            return key.ToString();
        }
        #endregion
    }
}
