using System;
using System.Data.Common;
using System.Security.Cryptography;
using System.Text;

namespace GARMEREL.Lib.Cache
{
    /// <summary>
    /// Fábrica dos serviços de cache (<see cref="IRMSCacheService"/>).
    /// Cada cache é identificado pelo tipo dono + id e separa as entradas pelo escopo dos provedores
    /// de isolamento (<see cref="CacheIsolation"/>); sem isolamento informado o cache é do processo todo.
    /// </summary>
    /// <remarks>
    /// Os caches são em memória; o cache centralizado (KVS) é criado por <see cref="CreateKVSService"/> e os seus usuários
    /// o consultam quando a configuração do broker o liga (KVSCacheProvider.KVSCacheEnabled).
    /// </remarks>
    public static class CacheService
    {
        #region Caches do processo
        /// <summary>
        /// Cache padrão do processo, sem isolamento.
        /// </summary>
        public static IRMSCacheService Default { get; } = new SOLRITRAMemoryCache(typeof(CacheService), nameof(Default), CacheIsolation.NoIsolation);

        /// <summary>
        /// Cache em memória do processo, sem isolamento.
        /// </summary>
        public static IRMSCacheService MemoryCache { get; } = new SOLRITRAMemoryCache(typeof(CacheService), nameof(MemoryCache), CacheIsolation.NoIsolation);
        #endregion

        #region Criação de caches
        /// <summary>
        /// Cria um cache sem expiração.
        /// </summary>
        /// <param name="ownerType">Tipo dono do cache (compõe a identificação).</param>
        /// <param name="id">Identificação do cache dentro do tipo dono.</param>
        /// <param name="isolation">Provedores de isolamento; nulo = <see cref="CacheIsolation.NoIsolation"/>.</param>
        /// <param name="isEviction">Mantém o cache fora do cache centralizado (sempre em memória local).</param>
        public static IRMSCacheService CreateCache(Type ownerType, string id, IsolationProvider[] isolation = null, bool isEviction = false)
        {
            return new SOLRITRAMemoryCache(ownerType, id, isolation ?? CacheIsolation.NoIsolation);
        }

        /// <summary>
        /// Cria um cache cujas entradas expiram após o tempo informado.
        /// </summary>
        /// <param name="ownerType">Tipo dono do cache (compõe a identificação).</param>
        /// <param name="id">Identificação do cache dentro do tipo dono.</param>
        /// <param name="timeout">Tempo de vida das entradas.</param>
        /// <param name="slidingExpiration">true: o tempo recomeça a cada acesso; false: expiração absoluta.</param>
        /// <param name="isolation">Provedores de isolamento; nulo = <see cref="CacheIsolation.NoIsolation"/>.</param>
        /// <param name="isEviction">Mantém o cache fora do cache centralizado (sempre em memória local).</param>
        /// <param name="compress">Compacta os valores no cache centralizado; sem efeito no cache em memória.</param>
        public static IRMSCacheService CreateTimedCache(Type ownerType, string id, TimeSpan timeout, bool slidingExpiration = false,
            IsolationProvider[] isolation = null, bool isEviction = false, bool compress = false)
        {
            return new SOLRITRATimedCache(ownerType, id, isolation ?? CacheIsolation.NoIsolation, timeout, slidingExpiration);
        }

        /// <summary>
        /// Cria um cache limitado a <paramref name="limitedSize"/> entradas por tipo;
        /// ao passar do limite sai a entrada usada há mais tempo.
        /// </summary>
        /// <param name="ownerType">Tipo dono do cache (compõe a identificação).</param>
        /// <param name="id">Identificação do cache dentro do tipo dono.</param>
        /// <param name="limitedSize">Número máximo de entradas por tipo (0 = sem limite).</param>
        /// <param name="isolation">Provedores de isolamento.</param>
        /// <param name="isEviction">Mantém o cache fora do cache centralizado (sempre em memória local).</param>
        public static IRMSCacheService CreateLimitedSizeCache(Type ownerType, string id, int limitedSize, IsolationProvider[] isolation, bool isEviction)
        {
            return new SOLRITRALimitedSizeCached(ownerType, id, isolation ?? CacheIsolation.NoIsolation, limitedSize, TimeSpan.Zero);
        }

        /// <summary>
        /// Cria um cache limitado a <paramref name="limitedSize"/> entradas por tipo, cujas entradas
        /// também expiram após <paramref name="timeout"/> (expiração absoluta).
        /// </summary>
        /// <param name="ownerType">Tipo dono do cache (compõe a identificação).</param>
        /// <param name="id">Identificação do cache dentro do tipo dono.</param>
        /// <param name="timeout">Tempo de vida das entradas.</param>
        /// <param name="limitedSize">Número máximo de entradas por tipo (0 = sem limite).</param>
        /// <param name="isolation">Provedores de isolamento.</param>
        /// <param name="isEviction">Mantém o cache fora do cache centralizado (sempre em memória local).</param>
        public static IRMSCacheService CreateLimitedSizeWithTimeoutCache(Type ownerType, string id, TimeSpan timeout, int limitedSize,
            IsolationProvider[] isolation, bool isEviction)
        {
            return new SOLRITRALimitedSizeCached(ownerType, id, isolation ?? CacheIsolation.NoIsolation, limitedSize, timeout);
        }

        /// <summary>
        /// Cria um cache centralizado (KVS): as entradas ficam no KVStorage e são vistas por todos os Hosts que o usam.
        /// Se o cache centralizado não puder ser criado (ex.: fora do Host), o cache é em memória do processo.
        /// </summary>
        /// <param name="ownerType">Tipo dono do cache (compõe a identificação).</param>
        /// <param name="id">Identificação do cache dentro do tipo dono.</param>
        /// <param name="isolation">Provedores de isolamento; nulo = <see cref="CacheIsolation.NoIsolation"/>.</param>
        public static IRMSCacheService CreateKVSService(Type ownerType, string id, IsolationProvider[] isolation)
        {
            try
            {
                return new KVSCache.KVSCacheService(ownerType, id, isolation ?? CacheIsolation.NoIsolation, 0, TimeSpan.Zero, false);
            }
            catch (KVSCache.ConnectionKVSException)
            {
                return CreateCache(ownerType, id, isolation, true);
            }
        }
        #endregion

        #region Identificação do banco de dados
        /// <summary>
        /// Retorna o identificador (GUID) do banco de dados do usuário do contexto corrente (string de conexão do principal).
        /// </summary>
        /// <returns>GUID do banco de dados; vazio se não houver principal com string de conexão.</returns>
        public static string GetDataBaseId()
        {
            CorporePrincipal principal = SOLRITRAContextManager.GetContextData();
            return principal == null ? string.Empty : GetDataBaseId(principal.ConnectionString);
        }

        /// <summary>
        /// Retorna o identificador (GUID) do banco de dados da string de conexão: o mesmo para toda string
        /// que aponta para o mesmo servidor e banco, qualquer que seja o usuário ou as demais opções.
        /// Sem banco na string (ex.: Oracle), o schema (usuário) identifica o banco.
        /// </summary>
        /// <param name="connectionString">String de conexão.</param>
        /// <returns>GUID do banco de dados; vazio se a string de conexão for vazia.</returns>
        public static string GetDataBaseId(string connectionString)
        {
            if (string.IsNullOrWhiteSpace(connectionString))
                return string.Empty;

            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;

            string server = GetFirstValue(builder, "Data Source", "Server", "Address", "Addr", "Network Address", "Host");
            string database = GetFirstValue(builder, "Initial Catalog", "Database");
            if (string.IsNullOrEmpty(database))
                database = GetFirstValue(builder, "User Id", "UID", "User");

            string identity = string.IsNullOrEmpty(server) && string.IsNullOrEmpty(database)
                ? connectionString.Trim()
                : server + "|" + database;

            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(identity.ToUpperInvariant()));
                byte[] guid = new byte[16];
                Array.Copy(hash, guid, guid.Length);
                return new Guid(guid).ToString();
            }
        }

        private static string GetFirstValue(DbConnectionStringBuilder builder, params string[] keys)
        {
            foreach (string key in keys)
            {
                object value;
                if (builder.TryGetValue(key, out value) && !string.IsNullOrWhiteSpace(Convert.ToString(value)))
                    return Convert.ToString(value).Trim();
            }
            return string.Empty;
        }
        #endregion
    }
}
