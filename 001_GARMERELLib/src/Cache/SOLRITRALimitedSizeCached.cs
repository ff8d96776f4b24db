/*
 * Wraps another cache service and caps, for each value type, how many keys it keeps, evicting that
 * type's least recently used key when a new key would go over the cap. Put and Get record each
 * key, with the type name appended, in one shared linked list ordered from oldest to newest use. A
 * per-type counter stored inside the wrapped cache tracks how many keys have been admitted. All
 * list changes happen under one lock, while most calls to the wrapped cache happen outside it.
 */
#nullable enable
namespace GARMEREL.Lib.Cache
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;

    internal sealed class SOLRITRALimitedSizeCached : IRMSCacheService
    {
        private readonly IRMSCacheService provider;
        /// <summary>
        /// Prefix of the wrapped-cache keys that hold the per-type counters; the type's full name
        /// is appended to it.
        /// </summary>
        private const string SizeOfKey = "__SIZEOF__";
        private readonly int _limitSize;
        /// <summary>
        /// Separator between a key and its type name in list entries; GetTextBeforeFlag cuts at its
        /// first occurrence.
        /// </summary>
        private const string marker = "#ls#";
        private readonly object safe = new();

        /// <summary>
        /// Recency order across all types: First is the least recently used entry and Last the most
        /// recent.
        /// </summary>
        private LinkedList<string> Mru = new();

        public SOLRITRALimitedSizeCached(Type ownerType, string id, IsolationProvider[] isolation, int limitedSize, TimeSpan timeout)
        {
            // A zero timeout selects an untimed wrapped cache.
            if (timeout != TimeSpan.Zero)
                provider = CacheService.CreateTimedCache(ownerType, id, timeout, false, isolation, true);
            else
                provider = CacheService.CreateCache(ownerType, id, isolation, true);

            _limitSize = limitedSize;
            // Only the counter for object is written here; other types' counters are first written
            // by EnqueueRegistry or Clear.
            SetSize<object>(0);
        }

        public void Put<T>(string key, T value)
        {
            // The list is updated before the value is stored, so any eviction this key causes
            // happens first.
            EnqueueRegistry<T>(key);
            provider.Put(key, value);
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
            // Only keys already in the list are moved; a Get never registers a key.
            SendRegistryForLastPosition<T>(key);
            return provider.Get<T>(key);
        }

        public bool Contains<T>(string key) =>
            provider.Contains<T>(key);

        public void Flush<T>()
        {
        }

        public void Clear<T>()
        {
            provider.Clear<Queue<string>>();
            provider.Clear<T>();
            SetSize<T>(0);
        }

        public void Clear<T>(Func<string, T, bool> predicate) =>
            provider.Clear(predicate);

        public void ClearKey<K, T>(Func<K, bool> predicate) =>
            provider.ClearKey<K, T>(predicate);

        private int GetSize<T>()
        {
            string key = $"{SizeOfKey}{typeof(T).FullName}";
            return provider.Get<int>(key);
        }

        private void SetSize<T>(int value)
        {
            string key = $"{SizeOfKey}{typeof(T).FullName}";
            provider.Put(key, value);
        }

        /// <summary>
        /// A key that is put again only moves to the end of the list. A new key raises the counter,
        /// or, once the counter is at the limit, evicts the oldest entry of the same type and
        /// leaves the counter unchanged. For example, with a limit of 2 and a counter of 2, a new
        /// string key gives 2 &lt; 3, so the first entry ending in "#ls#System.String" is cleared
        /// and the counter stays 2.
        /// </summary>
        private void EnqueueRegistry<T>(string key)
        {
            lock (safe)
            {
                string newElementKey = $"{key}{marker}{typeof(T).FullName}";

                bool existsInfo = Mru.Contains(newElementKey);

                if (existsInfo)
                {
                    Mru.Remove(newElementKey);
                }
                else
                {
                    int limitOfCacheElements = _limitSize;

                    int actualCountOfElements = GetSize<T>();

                    // A limit of zero turns off counting and eviction, but the list still grows.
                    if (limitOfCacheElements != 0)
                    {
                        if (limitOfCacheElements < (actualCountOfElements + 1))
                        {
                            RemoveMostOlderRegistry<T>(Mru);
                        }
                        else
                        {
                            SetSize<T>(actualCountOfElements + 1);
                        }
                    }
                }

                Mru.AddLast(newElementKey);
            }
        }

        private void RemoveMostOlderRegistry<T>(LinkedList<string> mostRecentlyUsed)
        {
            string typeSuffix = $"{marker}{typeof(T).FullName}";
            // Looks only at entries of this type; Enumerable.First throws if the list holds none.
            string dequeueElementKey = mostRecentlyUsed.First(k => k.EndsWith(typeSuffix, StringComparison.Ordinal));
            string pureKey = GetTextBeforeFlag(dequeueElementKey);

            provider.Clear<T>(pureKey);
            mostRecentlyUsed.Remove(dequeueElementKey);
        }

        private void SendRegistryForLastPosition<T>(string key)
        {
            lock (safe)
            {
                string sendedKeyToLatestPosition = $"{key}{marker}{typeof(T).FullName}";
                if (Mru.Remove(sendedKeyToLatestPosition))
                {
                    Mru.AddLast(sendedKeyToLatestPosition);
                }
            }
        }

        public void ManipulaCache<T>(string key, Action<T> action)
        {
            var item = Get<T>(key);

            action(item);
        }

        [Obsolete("O Correto é utilizar o método Clear<T>(string key), pois o T precisa ser tratado na chave")]
        public void Remove(string key)
        {
            lock (safe)
            {
                Mru.Remove(key);
            }
            provider.Remove(key);
        }

        public IReadOnlyDictionary<string, T> GetAll<T>() =>
            provider.GetAll<T>();

        public void Clear<T>(string key)
        {
            string keyWithExtraInfo = $"{key}{marker}{typeof(T).FullName}";

            lock (safe)
            {
                // The counter goes down only when the key was tracked and a limit is set, so
                // clearing an unknown key leaves it as it was.
                if (Mru.Remove(keyWithExtraInfo) && _limitSize != 0)
                {
                    SetSize<T>(GetSize<T>() - 1);
                }
            }

            // Cuts off anything from the marker onward, so a key passed with its suffix still
            // reaches the wrapped cache in plain form.
            string pureKey = GetTextBeforeFlag(key);
            provider.Clear<T>(pureKey);
        }

        /// <summary>
        /// Returns the text before the first marker, the whole input if there is no marker, and an
        /// empty string for null or empty input; "a#ls#System.Int32" gives "a".
        /// </summary>
        private static string GetTextBeforeFlag(string input)
        {
            if (string.IsNullOrEmpty(input))
                return string.Empty;

            int index = input.IndexOf(marker, StringComparison.Ordinal);

            return index >= 0 ? input.Substring(0, index) : input;
        }
    }
}
