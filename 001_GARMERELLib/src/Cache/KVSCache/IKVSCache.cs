using GARMEREL.Lib.KVStorage;
using GARMEREL.Lib.KVStorage.Serialization;

namespace GARMEREL.Lib.Cache.KVSCache
{
    /// <summary>
    /// Interface to define a cache that uses the KVS storage to store cache contents.
    /// </summary>
    public interface IKVSCache : IKVStorage
    {
        /// <summary>
        /// <para>Use to get/set the cache Key prefix.</para>
        /// </summary>
        KVSKey KeyPrefix { get; set; }

        /// <summary>
        /// <para>Use to get/set the serialization mode to use to save objects into cache.</para>
        /// </summary>
        SerializationType SerializationType { set; get; }

        /// <summary>
        /// <para>Converts any object to KVSValue type using the defined serialization.</para>
        /// </summary>
        /// <typeparam name="T">Type of the object.</typeparam>
        /// <param name="obj">Object to be processed to KVSValue.</param>
        /// <returns>KVSValue with the serialized object.</returns>
        KVSValue ToKVSValue<T>(T obj);

        /// <summary>
        /// <para>Returns an object from type T from a stored KVSValue using default serialization.</para>
        /// <para>Returns default value of T if key does not exist.</para>
        /// </summary>
        /// <typeparam name="T">Type of the retrieved object.</typeparam>
        /// <param name="value">Value previously stored in KVS.</param>
        /// <returns>Object of type T.</returns>
        T FromKVSValue<T>(KVSValue value);

        /// <summary>
        /// <para>Builds a key with the configured prefix + key.</para>
        /// </summary>
        /// <param name="key">Key to be the prefix.</param>
        /// <returns>KVSKey with the prefix used by the cache consumer.</returns>
        KVSKey BuildPrefixKey(KVSKey key);
    }

    /// <summary>
    /// Interface to coordinate generation of (IKVCache) instances.
    /// </summary>
    public interface IKVSCacheProvider
    {
        /// <summary>
        /// <para>Creates and provide the definitive instance of (IKVCache) based on the default mask and injected isolation provider constructor.</para>
        /// </summary>
        /// <remarks>
        /// <para>Cache keys can get isolation capabilities.
        /// When using a cache, pass a key with tokens, that can be replaced by the provided implementations of (IKVSCacheIsolationProvider) by injecting them into the cache service constructor. You can use more than 1 isolation implementation on the same cache key, and if the same token is present on 2 or more implementations the replacing token will be overwritten and the current value will be the last one from the last registered (IKVSCacheIsolationProvider ). So, pick the right order of injection when implementing cache keys with the same tokens. The order of tokens replacement is just the same of registering proccess, so is the last one always wins.</para>
        /// </remarks>
        /// <param name="cacheKey">Configured cache key.</param>
        /// <param name="cacheIsolation">Array of cache isolation providers.</param>
        /// <returns>Cache instance.</returns>
        IKVSCache CreateCache(string cacheKey, IsolationProvider[] cacheIsolation);
    }
}
