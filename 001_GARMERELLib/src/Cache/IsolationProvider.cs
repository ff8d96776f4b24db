namespace GARMEREL.Lib.Cache
{
    /// <summary>
    /// Provides a key for cache's isolation
    /// </summary>
    public interface IsolationProvider
    {
        /// <summary>
        /// Retrieves the cache isolation key
        /// </summary>
        /// <returns>string with the cache isolation mode</returns>
        string GetIsolationKey();
    }
}
