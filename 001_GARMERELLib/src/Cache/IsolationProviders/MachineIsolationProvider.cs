using System;

namespace GARMEREL.Lib.Cache.IsolationProviders
{
    /// <summary>
    /// Isolamento de cache por Máquina.
    /// </summary>
    public class MachineIsolationProvider : IsolationProvider
    {
        
        /// <summary>
        /// Armazena a chave em memória
        /// </summary>
        private string machineIsolation = null;

        /// <summary>
        /// Chave de isolamento de cache por máquina <see cref="Environment.MachineName"/>.
        /// </summary>
        /// <returns></returns>
        public string GetIsolationKey()
        {
            if (machineIsolation == null)
                machineIsolation = Environment.MachineName;
            return machineIsolation;
        }

    }
}
