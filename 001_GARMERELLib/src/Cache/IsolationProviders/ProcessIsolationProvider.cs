namespace GARMEREL.Lib.Cache.IsolationProviders
{
    /// <summary>
    /// Isolamento de cache por processo.
    /// </summary>
    public class ProcessIsolationProvider : IsolationProvider
    {
        /// <summary>
        /// Armazena a chave em memória.
        /// </summary>
        private string processIsolation = null;

        /// <summary>
        /// Chave de isolamento de cache por processo.
        /// Nome do processo + id do processo.
        /// </summary>
        /// <returns></returns>
        public string GetIsolationKey()
        {
            if (processIsolation == null)
            {
                System.Diagnostics.Process p = System.Diagnostics.Process.GetCurrentProcess();
                processIsolation = p.ProcessName + "_" + p.Id;
            }
            return processIsolation;
        }

    }
}
