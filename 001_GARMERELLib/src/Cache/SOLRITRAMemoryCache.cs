/*
 * Keeps values in memory, with one concurrent dictionary for each combination of owner and id,
 * value type and isolation key, so one key can hold separate values under different types or
 * isolation contexts. Every operation first resolves that inner dictionary through
 * GetConcurrentDictionary, which creates it on first use, and then reads, writes or removes by key
 * within it. Nothing expires: entries stay until they are removed, cleared or overwritten with
 * null.
 */
#nullable enable
namespace GARMEREL.Lib.Cache
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    [Serializable]
    internal sealed class SOLRITRAMemoryCache : IRMSCacheService
    {
        private readonly string Id;
        private readonly IsolationProvider[] Isolation;

        /// <summary>
        /// The outer key is "Id|type full name|isolation key"; each inner dictionary maps cache
        /// keys to values stored as object.
        /// </summary>
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<string, object>> _cache = new();

        public SOLRITRAMemoryCache(Type ownerType, string id, IsolationProvider[] isolation)
        {
            Id = ownerType.Name + "_" + id;
            Isolation = isolation;
        }

        public void Put<T>(string key, T value)
        {
            var dictionary = GetConcurrentDictionary(typeof(T));
            // Storing null removes the key instead, so no null is kept and a later Get returns
            // default.
            if (value == null)
            {
#pragma warning disable CA1806 // Do not ignore method results
                dictionary.TryRemove(key, out _);
#pragma warning restore CA1806 // Do not ignore method results
            }
            else
                dictionary.AddOrUpdate(key, value, (k, oldValue) => value);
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
            object value = null;

            var dictionary = GetConcurrentDictionary(typeof(T));
            dictionary.TryGetValue(key, out value);
            // A missing key yields default(T); values reach this dictionary through Put<T> for the
            // same T, so the cast matches.
            return value == null ? default : (T)value;
        }

        public IReadOnlyDictionary<string, T> GetAll<T>()
        {
            var dictionary = GetConcurrentDictionary(typeof(T));

            // Returns a snapshot copy, so later puts or removals do not show up in the returned
            // dictionary.
            return new ReadOnlyDictionary<string, T>(dictionary.ToDictionary(dic => dic.Key, dic => (T)dic.Value));
        }

        private ConcurrentDictionary<string, object> GetConcurrentDictionary(Type type)
        {
            ConcurrentDictionary<string, object> value;

            // The isolation key is computed on every call, so the dictionary chosen follows
            // whatever CacheIsolation.GetIsolationKey returns at that moment.
            string key = $"{Id}|{type.FullName}|{CacheIsolation.GetIsolationKey(Isolation)}";

            if (!_cache.TryGetValue(key, out value))
            {
                value = new ConcurrentDictionary<string, object>();
                _cache.AddOrUpdate(key, value, (k, existing) => value);
            }

            return value;
        }

        public bool Contains<T>(string key) =>
            GetConcurrentDictionary(typeof(T)).ContainsKey(key);

        void IRMSCacheService.Flush<T>()
        {
        }

        public void Clear<T>() =>
            GetConcurrentDictionary(typeof(T)).Clear();

        public void Clear<T>(Func<string, T, bool> predicate)
        {
            var dictionary = GetConcurrentDictionary(typeof(T));

            var removeKeys =
               dictionary
                   .Select(item => new { item, key = item.Key })
                   .Select(a => new { js = a, value = (T)a.item.Value })
                   .Where(a => predicate(a.js.key, a.value))
                   .Select(a => a.js.item.Key);

            // The query is lazy and is evaluated while keys are being removed, which
            // ConcurrentDictionary enumeration tolerates.
            foreach (string key in removeKeys)
#pragma warning disable CA1806 // Do not ignore method results
                dictionary.TryRemove(key, out _);
#pragma warning restore CA1806 // Do not ignore method results
        }

        public void ClearKey<K, T>(Func<K, bool> predicate)
        {
            // This cast only succeeds when K is string; for any other K it throws
            // InvalidCastException.
            var dictionary = (ConcurrentDictionary<K, object>)(object)GetConcurrentDictionary(typeof(T));

            var removeKeys =
                dictionary
                    .Select(item => new { item, value = item.Key })
                    .Where(a => predicate(a.value))
                    .Select(a => a.item.Key);

            foreach (var key in removeKeys)
#pragma warning disable CA1806 // Do not ignore method results
                dictionary.TryRemove(key, out _);
#pragma warning restore CA1806 // Do not ignore method results
        }

        public void ManipulaCache<T>(string key, Action<T> action)
        {
            var item = Get<T>(key);

            action(item);
        }

        public void Remove(string key)
        {

        }

        public void Clear<T>(string key)
        {
            var dictionary = GetConcurrentDictionary(typeof(T));
#pragma warning disable CA1806 // Do not ignore method results
            // A missing key is ignored.
            dictionary.TryRemove(key, out _);
#pragma warning restore CA1806 // Do not ignore method results
        }
    }
}
