using GARMEREL.Lib.Monitoring.Tracklog;
using RmLibLib = GARMEREL.Lib.TargetLog.RmLib.Lib;

namespace GARMEREL.Lib.Cache.IsolationProviders
{
    /// <summary>
    /// PROVEDOR DE ISOLAMENTO DE CHAVES DE CACHE DO CORPORE POR BANCO DE DADOS.
    /// </summary>
    public class DataBaseIsolationProvider : IsolationProviderBase, IsolationProvider
    {
        /// <summary>
        /// Retorna a chave de isolamento para uma instância do Corpore, por BANCO DE DADOS.
        /// </summary>
        /// <returns>GUID do banco de dados</returns>
        public string GetIsolationKey()
        {
            var databaseId = CacheService.GetDataBaseId();
            if(string.IsNullOrEmpty(databaseId))
                SOLRITRATracklog.Warning(RmLibLib.CacheService, "Inconsistência de cache isolado por banco de dados sem DataBaseID. Método: {method}", method: GetMethodCallerBeforeRmLibCache());

            return databaseId;
        }
    }
}
