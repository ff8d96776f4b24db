/*
 * KVSCacheProvider is a lazily created process-wide singleton, resolved from a Windsor container
 * that KVSCacheInstaller configures. It hands out one KVSCacheImpl per cache key and keeps them in
 * a concurrent dictionary, each with KeyPrefix set to the key and MSDataContract serialization.
 * Construction fails outside the server side, and that exception reaches callers of Instance.
 */
using System;
using System.Collections.Concurrent;
using Castle.Windsor;
using GARMEREL.Lib.KVStorage;

namespace GARMEREL.Lib.Cache.KVSCache
{

    public class KVSCacheProvider : IKVSCacheProvider
    {
        private IKVStorageProvider _kvsProvider;
        /// <summary>
        /// Volatile so the double-checked lock in Instance never publishes a partly initialized
        /// provider to another thread.
        /// </summary>
        private static volatile KVSCacheProvider _KVSCacheProvider;
        private static readonly object _instanceLock = new object();
        private ConcurrentDictionary<string, IKVSCache> _kvsCache = null;

        public static KVSCacheProvider Instance
        {
            get
            {
                if (_KVSCacheProvider == null)
                {
                    lock (_instanceLock)
                    {
                        if (_KVSCacheProvider == null)
                        {
                            var windsor = CreateContainer();
                            // The container is passed as a named inline argument so Windsor can
                            // supply it for the provider's Container dependency.
                            var provider = (KVSCacheProvider)windsor.Resolve<IKVSCacheProvider>(Castle.MicroKernel.Arguments.FromProperties(new { Container = windsor }));
                            // The dictionary is assigned before the provider is stored in the
                            // static field, so no thread can see the instance while _kvsCache is
                            // still null.
                            provider._kvsCache = new ConcurrentDictionary<string, IKVSCache>();
                            _KVSCacheProvider = provider;
                        }
                    }
                }

                return _KVSCacheProvider;
            }
        }

        public WindsorContainer Container { get; set; }

        private static bool? _KVSCacheEnabled = null;
        public static bool KVSCacheEnabled {
            get
            {
                // Computed on first read from whether the config string is non-blank, then kept
                // for the rest of the process.
                if (_KVSCacheEnabled == null)
                    _KVSCacheEnabled = !string.IsNullOrWhiteSpace(SOLRITRABroker.Params.KVSCacheConfig);

                return _KVSCacheEnabled.Value;
            }
        }

        public KVSCacheProvider(IKVStorageProvider kvsProvider)
        {
            if (!SOLRITRABroker.InServerSide())
                throw new Exception("The KVSCache is a server side stack and can´t be used on client side.");
            _kvsProvider = kvsProvider;
        }

        public IKVSCache CreateCache(string cacheKey, IsolationProvider[] cacheIsolation)
        {
            // GetStorage runs before the lookup, so even a cache hit asks the storage provider for
            // a storage.
            IKVStorage storage = _kvsProvider.GetStorage();
            // A known cacheKey returns the existing cache, and the cacheIsolation passed on that
            // later call is not used.
            if (_kvsCache.ContainsKey(cacheKey)) return _kvsCache[cacheKey];
            var cache = new KVSCacheImpl(cacheIsolation, storage);
            cache.KeyPrefix = cacheKey;
            // This overrides the constructor's NSBson default and, through the setter, installs
            // the resolved serializer on the storage.
            cache.SerializationType = KVStorage.Serialization.SerializationType.MSDataContract;
            _kvsCache.TryAdd(cacheKey, cache);
            return cache;
        }

        static WindsorContainer CreateContainer()
        {
            var container = new WindsorContainer();
            container.Install(new KVSCacheInstaller());
            return container;
        }
    }
}
