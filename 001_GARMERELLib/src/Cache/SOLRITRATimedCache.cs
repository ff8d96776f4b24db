/*
 * Keeps values in System.Runtime.Caching MemoryCache instances, one for each combination of owner
 * type name, id and current isolation key. Each entry expires after a fixed timeout, counted
 * either from insertion or from last access. GetCache looks up or creates the instance on every
 * call, so the isolation in effect at call time decides which store is read or written. Values of
 * all types share one store, and type-specific operations filter by type test. Entries that
 * implement IDisposable are disposed whenever the cache removes them.
 */
#nullable enable
namespace GARMEREL.Lib.Cache
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Caching;
    using GARMEREL.Lib.Monitoring.Tracklog;

    /// <summary>
    /// Serviço de Cache temporizado.
    /// Todas as posições são removidas logo após o tempo determinado.
    /// Pode ser relativo ou absoluto
    /// </summary>
    /// <show-type>interface</show-type>
    /// <show-type-sumary>serviços de Cache</show-type-sumary>
    /// <show-group>RM.Lib - Ambiente Distribuído</show-group>
    /// <show-order>310</show-order>
    internal sealed class SOLRITRATimedCache : IRMSCacheService
    {
        private string Id;
        private IsolationProvider[] Isolation;
        private readonly TimeSpan Timeout;
        private readonly bool SlidingExpiration;

        [System.ComponentModel.Localizable(false)]
        private const string CacheRegistrationFailureMessage = "Falha ao registrar o cache:{0}; Cache Key: {1}";

        /// <summary>
        /// Maps each composed key to its MemoryCache; an entry stays here until Clear&lt;T&gt;()
        /// removes and disposes it.
        /// </summary>
        private readonly ConcurrentDictionary<string, MemoryCache> Caches = new();

        public SOLRITRATimedCache(Type ownerType, string id, IsolationProvider[] isolation, TimeSpan timeout, bool slidingExpiration)
        {
            Id = ownerType.Name + "_" + id;
            Isolation = isolation;
            Timeout = timeout;
            SlidingExpiration = slidingExpiration;
        }

        private MemoryCache GetCache()
        {
            // Composed on every call; an Id of "Owner_x" and an isolation key of "k" give
            // "Owner_x|k".
            string key = $"{Id}|{CacheIsolation.GetIsolationKey(Isolation)}";

            // On a miss TryGetValue sets existingCache to null, so if the constructor throws, null
            // is returned; most callers below test for it.
            if (!Caches.TryGetValue(key, out MemoryCache existingCache))
            {
                try
                {
                    existingCache = new MemoryCache(key);
                    // If another thread has already added this key, TryAdd fails and this call
                    // returns its own instance rather than the stored one.
                    Caches.TryAdd(key, existingCache);
                }
                catch (Exception ex)
                {
                    string exceptionMessage = string.Format(CacheRegistrationFailureMessage, ex.Message, key);
                    SOLRITRATracklog.Warning(LogOption.FileLog, TargetLog.RmLib.Lib.CacheService, exceptionMessage, ex);
                    GARMEREL.Lib.Log.SOLRITRASnowden.Write(exceptionMessage);
                }
            }

            return existingCache;
        }

        public void Clear<T>()
        {
            var cache = GetCache();
            // Drops the whole store for the current isolation, with entries of every type and not
            // only T; the next GetCache builds a new empty store.
            if (Caches.TryRemove(cache.Name, out MemoryCache removed))
                removed.Dispose();
        }

        public void Clear<T>(Func<string, T, bool> predicate)
        {
            var memoryCache = GetCache();
            if (memoryCache != null)
            {
                // Takes a snapshot first, so removing entries inside the loop does not alter the
                // enumeration.
                IDictionary<string, object> keyValuePairs = memoryCache.ToDictionary(kv => kv.Key, kv => kv.Value);
                foreach (KeyValuePair<string, object> item in keyValuePairs)
                {
                    // Only values of type T reach the predicate; all other entries stay.
                    if (item.Value is T && predicate(item.Key, (T)item.Value))
                        memoryCache.Remove(item.Key);
                }
            }
        }

        public void ClearKey<K, T>(Func<K, bool> predicate)
        {
            var memoryCache = GetCache();
            if (memoryCache != null)
            {
                IDictionary<string, object> keyValuePairs = memoryCache.ToDictionary(kv => kv.Key, kv => kv.Value);
                foreach (KeyValuePair<string, object> item in keyValuePairs)
                {
                    // The key string is cast to K through object, so the cast succeeds only when K
                    // is string or a base type or interface of string.
                    if (predicate((K)(object)item.Key))
                        memoryCache.Remove(item.Key);
                }
            }
        }

        public bool Contains<T>(string key)
        {
            var memoryCache = GetCache();
            // T is not used: a key holding a value of any type counts as present.
            if (memoryCache != null)
                return memoryCache.Contains(key);
            return false;
        }

        void IRMSCacheService.Flush<T>()
        {
        }

        public bool TryGet<T>(string key, out T value)
        {
            if (Contains<T>(key))
            {
                value = Get<T>(key);
                return true;
            }

            value = default;
            return false;
        }

        public T Get<T>(string key)
        {
            var memoryCache = GetCache();
            if (memoryCache != null && memoryCache.Contains(key))
                return (T)memoryCache.Get(key);
            return default;
        }

        public void Put<T>(string key, T value)
        {
            var policy = new CacheItemPolicy
            {
                RemovedCallback = OnItemRemoved
            };

            // With absolute expiry the entry ends Timeout after this Put whatever reads happen;
            // with sliding expiry each access restarts the period. With 5 minutes and a read at
            // minute 4, absolute expiry falls at minute 5 and sliding expiry at minute 9.
            if (!SlidingExpiration)
                policy.AbsoluteExpiration = DateTimeOffset.UtcNow.Add(Timeout);
            else
                policy.SlidingExpiration = Timeout;

            var memoryCache = GetCache();
            if (memoryCache != null)
            {
                // Storing null removes the key, since MemoryCache.Set rejects null values.
                if (value == null)
                    memoryCache.Remove(key);
                else
                    memoryCache.Set(key, value, policy);
            }
        }

        private void OnItemRemoved(CacheEntryRemovedArguments arguments)
        {
            // Runs on every removal, including expiry, Remove and replacement by Set.
            if (arguments.CacheItem.Value is IDisposable disposable)
                disposable.Dispose();
        }

        public void ManipulaCache<T>(string key, Action<T> action)
        {
            var item = Get<T>(key);

            action(item);
        }

        public void Remove(string key)
        {
            var memoryCache = GetCache();
            memoryCache?.Remove(key);
        }

        public IReadOnlyDictionary<string, T> GetAll<T>()
        {
            var values = new Dictionary<string, T>();
            var memoryCache = GetCache();
            if (memoryCache is not null && memoryCache.Any())
            {
                var valuesToSend = memoryCache.DefaultIfEmpty().ToList();

                // O cache é um só para todos os tipos: só as posições do tipo pedido
                foreach (var dic in valuesToSend.Where(dic => dic.Value is T))
                {
                    values.Add(dic.Key, (T)dic.Value);
                }
            }

            return values;
        }

        public void Clear<T>(string key)
        {
            // The type argument is not used: the key is removed whatever the type of its value.
            Remove(key);
        }
    }
}
