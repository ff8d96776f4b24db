using System;
using System.Reflection;

namespace GARMEREL.Lib.Cache.IsolationProviders
{
    /// <summary>
    /// Versão da aplicação
    /// </summary>
    public class VersionIsolationProvider : IsolationProvider
    {
        /// <summary>
        /// versão da aplicação
        /// </summary>
        private string versionIsolation = null;

        /// <summary>
        /// Chave de isolamento de cache por versão.
        /// </summary>
        /// <returns></returns>
        public string GetIsolationKey()
        {
            if (versionIsolation == null)
            {
                Type versionType = Type.GetType("GARMEREL.Lib.Version.SOLRITRAVersion, GARMEREL.Lib.Server");
                if (versionType != null)
                {
                    MethodInfo mi = versionType.GetMethod("GetCompleteVersion", BindingFlags.Public | BindingFlags.Static);
                    if (mi != null)
                        versionIsolation = Convert.ToString(mi.Invoke(null, null));
                }
            }
            return versionIsolation;
        }
    }
}
