/*
 * KVSCacheService adapts a central IKVSCache to IRMSCacheService, adding a ":" plus type-name
 * suffix to each key and applying an optional timeout with sliding expiration. Storage failures
 * are caught and logged rather than thrown. A failed write or remove sets a true flag for the
 * prefixed key in a shared local ResilienceCache. Before each Contains or Get, CheckResilience
 * removes a flagged key from the central store and clears its flag, so a value whose update failed
 * is not served later.
 */
using GARMEREL.Lib.KVStorage;
using GARMEREL.Lib.Monitoring.Tracklog;
using static GARMEREL.Lib.TargetLog.CacheServices;
using System;
using System.Collections.Generic;
using Wcf = System.ServiceModel;

namespace GARMEREL.Lib.Cache.KVSCache
{
    internal sealed class KVSCacheService : IRMSCacheService
    {
        private readonly IKVSCache Cache;
        /// <summary>
        /// Null means entries are stored without expiry; the constructor leaves it null when
        /// timeout is TimeSpan.Zero.
        /// </summary>
        private readonly TimeSpan? Timeout; // nullable type
        private readonly bool SlidingExpiration;
        /// <summary>
        /// Static and shared by every instance; entries are keyed by the fully prefixed key, so
        /// different caches do not collide. True means the central entry must be removed, and false
        /// records a failed read.
        /// </summary>
        private static readonly IRMSCacheService ResilienceCache = CacheService.CreateCache(typeof(KVSCacheService), nameof(KVSCacheService), CacheIsolation.NoIsolation, true);
        public KVSCacheService(Type ownerType ,string id, IsolationProvider[] isolation, int limitedSize, TimeSpan timeout, bool slidingExpiration)
        {
            // Example: owner type Orders and id "1" give "Orders_1", which becomes the KeyPrefix;
            // the provider returns the same KVSCacheImpl to every service with that owner name and
            // id.
            var cacheKey = $"{ownerType.Name}_{id}";
            try
            {
                Cache = KVSCacheProvider.Instance.CreateCache(cacheKey, isolation);
                Ping();
                SlidingExpiration = slidingExpiration;
                if (timeout != TimeSpan.Zero)
                    Timeout = timeout;
                SOLRITRATracklog.Debug(Global.KVSCache, $"O Cache {cacheKey} está utilizando cache centralizado!");
            }
            catch (ConnectionKVSException e)
            {
                SOLRITRATracklog.Error(Global.KVSCache, $"Não foi possível criar o cache centralizado do item: {cacheKey}:", e);
                throw;
            }
            catch (Exception e)
            {
                SOLRITRATracklog.Error(Global.KVSCache, $"Não foi possível criar o cache centralizado do item: {cacheKey}:", e);
                // Any other failure is wrapped, so callers only ever see ConnectionKVSException
                // from construction.
                throw new ConnectionKVSException(GARMEREL.Lib.Properties.Resources.ErroAoConectarNoServicoDeCacheCentralizado, e);
            }
        }

        private void Ping()
        {
            // The value read for the default key is discarded; the call exists so that an
            // unreachable store throws out of the constructor.
            _ = Cache.Get(default(KVSKey));
        }

        private string ComposeKey<T>(string key)
        {
            // Only Type.Name is appended, e.g. Clear<string>("a") uses "a:String"; generic types
            // drop their arguments, so List<int> and List<string> both give "List`1".
            var keyTypeName = typeof(T).Name;
            key = key + ":" + keyTypeName;
            return key;
        }

        public void Clear<T>(string key)
        {
            key = ComposeKey<T>(key);
            try
            {
                Cache.Remove(key);
                SOLRITRATracklog.Debug(Global.KVSCache, $"Removendo chave {key} do Cache!");
            }
            catch(Exception e)
            {
                // The flag makes the next Contains or Get try the removal again before reading.
                ResilienceCache.Put(Cache.BuildPrefixKey(key), true);
                SOLRITRATracklog.Error(Global.KVSCache, $"Não foi possível limpar o cache. Chave {key} adicinada em modo de resiliência.", e);
            }

        }

        public void Clear<T>() { }

        public void Clear<T>(Func<string, T, bool> predicate) { }

        public void ClearKey<K, T>(Func<K, bool> predicate) { }

        public bool Contains<T>(string key)
        {
            key = ComposeKey<T>(key);
            try
            {
                // Any failure, including one in CheckResilience, is reported as the key being
                // absent.
                CheckResilience(key);
                return Cache.KeyExists(key);
            }
            catch (Exception e)
            {
                SOLRITRATracklog.Error(Global.KVSCache, $"Não foi possível verificar se o cache {key} existe no cache centralizado.", e);
                return false;
            }
        }

        public void Flush<T>()
        {
        }

        public bool TryGet<T>(string key, out T value)
        {
            try
            {
                // Contains composes the key itself, so the raw key is passed; a rethrown Get
                // failure for a non-nullable T is caught here and reported as false.
                if (Contains<T>(key))
                {
                    value = this.Get<T>(key);
                    return true;
                }
            }
            catch (Exception e)
            {
                SOLRITRATracklog.Error(Global.KVSCache, $"Não foi possível recuperar o item {key} no cache centralizado.", e);
            }
            value = default(T);
            return false;
        }

        public T Get<T>(string key)
        {
            key = ComposeKey<T>(key);
            KVSValue value;
            try
            {
                CheckResilience(key);
                value = Cache.Get(key);
            }
            catch(Exception e)
            {
                // False is written only when no flag exists, so a pending true is not overwritten;
                // CheckResilience ignores false flags.
                if (!ResilienceCache.Contains<bool>(Cache.BuildPrefixKey(key)))
                    ResilienceCache.Put(Cache.BuildPrefixKey(key), false);

                // default(T) is null for reference and Nullable types, which get null on failure;
                // other value types rethrow.
                if (default(T) == null)
                {
                    return default(T);
                }
                else
                {
                    SOLRITRATracklog.Error(Global.KVSCache, $"Não foi possível recuperar o item do cache pois o tipo {typeof(T)} não é nullable.", e);
                    throw;
                }

            }
            var result = Cache.FromKVSValue<T>(value);
            // On each hit, the same value is written back with the timeout, which restarts its
            // expiry; null results are not refreshed.
            if (SlidingExpiration && Timeout != null && result != null)
                Cache.Set(key, value, Timeout);
            return result;
        }

        private void CheckResilience(string key)
        {
            // Only a true flag triggers removal, and the flag is cleared only after Remove
            // succeeds, so a failed attempt is retried on the next access.
            if (ResilienceCache.TryGet(Cache.BuildPrefixKey(key), out bool resilience) && resilience)
            {
                try
                {
                    Cache.Remove(key);
                    ResilienceCache.Clear<bool>(Cache.BuildPrefixKey(key));
                    SOLRITRATracklog.Debug(Global.KVSCache, $"O Cache {key} foi limpo pois estava em modo de resiliencia!");
                }
                catch (Exception e)
                {
                    SOLRITRATracklog.Error(Global.KVSCache, $"Não foi possível remover do modo de resiliencia a chave {key}", e);
                }
            }
        }

        public void Put<T>(string key, T value)
        {
            key = ComposeKey<T>(key);
            try
            {
                // Putting null removes the key instead of storing a null value.
                if (value == null)
                {
                    Cache.Remove(key);
                    return;
                }

                var kvsValue = Cache.ToKVSValue<T>(value);

                if (Timeout != null)
                    Cache.Set(key, kvsValue, Timeout);
                else
                    Cache.Set(key, kvsValue);
            }
            catch(Exception e)
            {
                // The central entry may still hold the old value, so the true flag makes the next
                // read remove it first.
                ResilienceCache.Put(Cache.BuildPrefixKey(key), true);
                SOLRITRATracklog.Error(Global.KVSCache, $"Adicionando cache {key} em modo de resiliência.", e);
            }
            
        }

        public void ManipulaCache<T>(string key, Action<T> action)
        {
            try
            {
                // This read-modify-write is not atomic. Changes made by action reach Put only when
                // T is a reference type mutated in place. A null item from Get goes to the action
                // and then to Put, which removes the key.
                T item = Get<T>(key);
                action.Invoke(item);
                Put<T>(key, item);
            }
            catch(Exception e)
            {
                SOLRITRATracklog.Error(Global.KVSCache, $"Não foi manipular o cache {key}.", e);
            }
        }


        public void Remove(string key)
        {
        }

        public IReadOnlyDictionary<string, T> GetAll<T>()
        {
            throw new NotSupportedException();
        }
    }
}
