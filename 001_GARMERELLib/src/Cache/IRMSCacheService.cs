using System.Collections.Generic;

namespace GARMEREL.Lib.Cache
{
    /// <summary>
    /// Enum used to determine the cache mode.
    /// Obs: The cache must be fully configured before changing the mode.
    /// </summary>
    public enum CacheMode
    {
        /// <summary>
        /// Cache usage is not enabled.
        /// </summary>
        Disabled = -1,
        /// <summary>
        /// Default cache configured.
        /// </summary>
        Default = 0,
        /// <summary>
        /// Memory will be used as the cache mode.
        /// </summary>
        Memory = 1,
        /// <summary>
        /// KVS will be used as the cache mode.
        /// </summary>
        KVS = 2,
    }

    /// <summary>
    /// Defines a service of data in cache.
    /// </summary>
    public interface IRMSCacheService
    {
        /// <summary>
        /// Adds an object to the cache, associating it with a specified key.
        /// </summary>
        /// <typeparam name="T">Object type of the cache content.</typeparam>
        /// <param name="key">Key to be associated with the object.</param>
        /// <param name="value">Object to be stored in the cache.</param>
        void Put<T>(string key, T value);

        /// <summary>
        /// Removes an object from the cache.
        /// </summary>
        /// <param name="key">Key by which the object will be removed from the cache.</param>
        void Remove(string key);

        /// <summary>
        /// Attempts to retrieve an object from the cache using the specified key.
        /// </summary>
        /// <typeparam name="T">Object type of the cache content.</typeparam>
        /// <param name="key">Key associated with the object in the cache.</param>
        /// <param name="value">When it returns, contains the object associated with the key if it exists in the cache. If no object is associated with the key, this value is default(T).</param>
        /// <returns>true if the object is successfully retrieved from the cache; otherwise, false</returns>
        bool TryGet<T>(string key, out T value);

        /// <summary>
        /// Gets an object from the cache using the key.
        /// </summary>
        /// <typeparam name="T">Object type of the cache content.</typeparam>
        /// <param name="key">Key to retrieve the object from the cache.</param>
        /// <returns></returns>
        [System.Obsolete("Devido a resiliência do KVS é recomendado utilizar o método TryGet")]
        T Get<T>(string key);

        /// <summary>
        /// gets a list with all objects of the type passed by parameter present in the cache.
        /// </summary>
        /// <typeparam name="T">Object type of the cache content.</typeparam>
        /// <returns>A list with all the objects present in the cache.</returns>
        IReadOnlyDictionary<string, T> GetAll<T>();

        /// <summary>
        /// Determines whether the object is in the cache.
        /// </summary>
        /// <typeparam name="T">Object type of the cache content.</typeparam>
        /// <param name="key">Key to search in the cache.</param>
        /// <returns>true if the object is present in the cache; otherwise, false</returns>
        bool Contains<T>(string key);

        /// <summary>
        /// Clears storage of objects of the type passed by parameter.
        /// </summary>
        /// <typeparam name="T">Object type of the cache content.</typeparam>
        void Flush<T>();

        /// <summary>
        /// Removes an object from the cache using the key.
        /// </summary>
        /// <typeparam name="T">Object type of the cache content.</typeparam>
        /// <param name="key">Key to remove the object from the cache.</param>
        void Clear<T>(string key);

        /// <summary>
        /// Removes an object from the cache using the key.
        /// </summary>
        /// <typeparam name="T">Object type of the cache content.</typeparam>
        void Clear<T>();

        /// <summary>
        /// Removes an object from the cache using the key.
        /// </summary>
        /// <typeparam name="T">Object type of the cache content.</typeparam>
        /// <param name="predicate">delegate responsavel pela validação da remoção em cache</param>
        void Clear<T>(System.Func<string, T, bool> predicate);

        /// <summary>
        /// Removes an object from the cache using the key.
        /// </summary>
        /// <typeparam name="K">Key type of the cache content.</typeparam>
        /// <typeparam name="T">Object type of the cache content.</typeparam>
        /// <param name="predicate">delegate responsavel pela validação da remoção em cache</param>
        void ClearKey<K, T>(System.Func<K, bool> predicate);

        /// <summary>
        /// Apply an action to a specified object from the cache using the key.
        /// </summary>
        /// <typeparam name="T">Object type of the cache content.</typeparam>
        /// <param name="key">Key to manipulate the object.</param>
        /// <param name="action"></param>
        void ManipulaCache<T>(string key, System.Action<T> action);
    }
}
