using GARMEREL.Lib.Monitoring.Tracklog;
using System;
using System.Collections.Generic;
using System.Linq;
using GARMEREL.Lib.Cache;
using static GARMEREL.Lib.TargetLog.ApplicationParams;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Classe de gerenciamento do cache em memória e centralizado de parâmetros
    /// </summary>
    internal static class SOLRITRAParamsCacheServer
    {
        /// <summary>
        /// Instância do serviço de cache em memória.
        /// </summary>
        private static readonly IRMSCacheService _memoryCacheServer = CacheService.CreateCache(typeof(SOLRITRAParamsCacheServerItem), "__ParamsCacheIdServer", CacheIsolation.IsolatedByDataBaseColigada, true);

        /// <summary>
        /// Instância do serviço de cache centralizado.
        /// </summary>
        private static IRMSCacheService _kvsCacheServer = CacheService.CreateKVSService(typeof(SOLRITRAParamsCacheServerItem), "__ParamsKvsCacheIdServer", CacheIsolation.IsolatedByDataBaseColigada);

        /// <summary>
        /// Limpa todo o cache de parâmetros em memória.
        /// </summary>
        [Obsolete("Esse método não deve ser mais utilizado. Ele será removido na versão 2602!", true)]
        public static void ClearAllCache()
        {
            lock (_memoryCacheServer)
            {
                //Remove todo a área de cache
                _memoryCacheServer.Clear<SOLRITRAParamsCacheServerItem>();
            }
        }

        /// <summary>
        /// Limpa todo o cache de parâmetros em memória com o nome do tipo informado.
        /// </summary>
        /// <param name="fullNameType">Tipo da classe de parâmetros</param>
        [Obsolete("Esse método não deve ser mais utilizado. Ele será removido na versão 2602!", true)]
        public static void ClearCache(string fullNameType)
        {
            lock (_memoryCacheServer)
            {
                //Recupera á chave da classe de parâmetro
                string key = GetCacheKey(fullNameType, null);

                //Recupera todos os itens do tipo informado pela chave
                IEnumerable<KeyValuePair<String, SOLRITRAParamsCacheServerItem>> list = _memoryCacheServer.GetAll<SOLRITRAParamsCacheServerItem>().Where(cacheitem => cacheitem.Key.StartsWith(key));
                if (list != null && list.Any())
                {
                    foreach (KeyValuePair<String, SOLRITRAParamsCacheServerItem> item in list) _memoryCacheServer.Remove(item.Key);
                }
            }
        }

        /// <summary>
        /// Retornar uma classe de parâmetros do cache em memória
        /// </summary>
        /// <param name="fullNameType">Tipo da classe de parâmetros</param>
        /// <param name="parameters">Lista de parâmetros que compõem a chave da classe de parâmetros</param>
        /// <returns>Instanca de SOLRITRAParamsCacheServerItem ou Nulo caso a classe não esteja disponível no cahce em memória</returns>
        public static SOLRITRAParamsCacheServerItem Get(string fullNameType, object[] parameters)
        {
            //Gera a chave da classe de parâmetros
            string key = GetCacheKey(fullNameType, parameters);

            //Recupera a classe de parâmetros do cache
            var paramItem = _memoryCacheServer.Get<SOLRITRAParamsCacheServerItem>(key);

            //Cria a mensagem de operação do cache
            if (paramItem == null)
                SOLRITRATracklog.Debug(LogOption.OperationTarget, ParamsServer.OperationCache, "Item não recuperado do cache em memória através da chave: " + key + "!");
            else
                SOLRITRATracklog.Debug(LogOption.OperationTarget, ParamsServer.OperationCache, "Classe de parâmetro: " + paramItem.FullNameType + " recuperada do cache em memória através da chave: " + key + "!");

            //Retorna a classe de parâmetros
            return paramItem;
        }

        /// <summary>
        /// Retornar uma classe de parâmetros do cache centralizado
        /// </summary>
        /// <param name="fullNameType">Tipo da classe de parâmetros</param>
        /// <param name="parameters">Lista de parâmetros que compõem a chave da classe de parâmetros</param>
        /// <returns>Instanca de SOLRITRAParamsCacheServerItem ou Nulo caso a classe não esteja disponível no cache centralizado</returns>
        public static SOLRITRAParamsCacheServerItem GetKVS(String fullNameType, Object[] parameters)
        {
            //Gera a chave da classe de parâmetros
            string key = GetCacheKey(fullNameType, parameters);

            //Recupera a classe de parâmetros do cache
            var paramItem = _kvsCacheServer.Get<SOLRITRAParamsCacheServerItem>(key);

            //Cria a mensagem de operação do cache
            if (paramItem == null)
                SOLRITRATracklog.Debug(LogOption.OperationTarget, ParamsServer.OperationCache, "Item não recuperado do cache centralizado através da chave: " + key + "!");
            else
                SOLRITRATracklog.Debug(LogOption.OperationTarget, ParamsServer.OperationCache, "Classe de parâmetro: " + paramItem.FullNameType + " recuperada do cache centralizado através da chave: " + key + "!");

            //Retorna a classe de parâmetros
            return paramItem;
        }

        /// <summary>
        /// Armazena uma classe de parâmetros no cache em memória
        /// </summary>
        /// <param name="fullNameType">Tipo da classe de parâmetros</param>
        /// <param name="parameters">Lista de parâmetros que compõem a chave da classe de parâmetros</param>
        /// <param name="value">Classe de parâmetros</param>
        public static void Put(String fullNameType, Object[] parameters, SOLRITRAApplicationParamsBase value)
        {
            //Gera a chave da classe de parâmetros
            string key = GetCacheKey(fullNameType, parameters);

            //Cria o registro para armazenar em cache
            var cacheItem = new SOLRITRAParamsCacheServerItem(fullNameType, key, value);

            //Armazena a classe de parâmetros em cache em memória
            _memoryCacheServer.Put(key, cacheItem);

            //Cria a mensagem de operação do cache
            SOLRITRATracklog.Debug(LogOption.OperationTarget, ParamsServer.OperationCache, "Classe de parâmetro: " + fullNameType + " incluído no cache em memória." + "Através da chave: " + key + "!");
        }

        /// <summary>
        /// Armazena uma classe de parâmetros no cache centralizado
        /// </summary>
        /// <param name="fullNameType">Tipo da classe de parâmetros</param>
        /// <param name="parameters">Lista de parâmetros que compõem a chave da classe de parâmetros</param>
        /// <param name="value">Classe de parâmetros</param>
        public static void PutKVS(String fullNameType, Object[] parameters, SOLRITRAApplicationParamsBase value)
        {
            //Gera a chave da classe de parâmetros
            string key = GetCacheKey(fullNameType, parameters);

            //Cria o registro para armazenar em cache
            var cacheItem = new SOLRITRAParamsCacheServerItem(fullNameType, key, value);

            //Armazena a classe de parâmetros em cache centralizado
            _kvsCacheServer.Put(key, cacheItem);

            //Cria a mensagem de operação do cache
            SOLRITRATracklog.Debug(LogOption.OperationTarget, ParamsServer.OperationCache, "Classe de parâmetro: " + fullNameType + " incluído no cache cenetralizado." + "Através da chave: " + key + "!");
        }

        /// <summary>
        /// Remove todas as instâncias de uma classe de parâmetros no cache em memória e centralizado
        /// </summary>
        public static void ClearCacheByClassName(String fullNameType, Object[] parameters)
        {
            string key = GetCacheKey(fullNameType, parameters);

            //Caso exista uma instância da classe de parâmetros será removida do cache em memória e centralizado
            _memoryCacheServer.Put(key, (SOLRITRAParamsCacheServerItem)null);
            _kvsCacheServer.Put(key, (SOLRITRAParamsCacheServerItem)null);
        }

        /// <summary>
        /// Remove todas as instâncias de uma classe de parâmetros no cache em memória e centralizado
        /// </summary>
        public static void ClearCacheByClassName(String className, String cacheId)
        {
            string key = className + "-" + cacheId;

            //Caso exista uma instância da classe de parâmetros será removida do cache em memória e centralizado
            _memoryCacheServer.Put(key, (SOLRITRAParamsCacheServerItem)null);
            _kvsCacheServer.Put(key, (SOLRITRAParamsCacheServerItem)null);
        }

        /// <summary>
        /// Retorna a chave da classe de parâmetros formata pelo nome do tipo e IDs que compõem a chave de instância da classe
        /// </summary>
        /// <param name="fullNameType">Tipo da classe de parâmetros</param>
        /// <param name="parameters">Lista de parâmetros que compõem a chave da classe de parâmetros</param>
        /// <returns>Chave da classe de parâmetros</returns>
        public static string GetCacheKey(string fullNameType, Object[] parameters)
        {
            return fullNameType + "-" + String.Join("-", parameters ?? new string[0]);
        }
    }
}
