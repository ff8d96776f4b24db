/*
 * Holds one static resource cache created at type initialization; the protected constructor lets
 * only derived classes create instances.
 */
using GARMEREL.Lib.Cache;

namespace GARMEREL.Lib;

public class SOLRITRAEnumBase
{
    #region CONSTRUCTORS
    protected SOLRITRAEnumBase()
    {
    }
    #endregion

    #region FIELDS
    internal static readonly IRMSCacheService ResourceCache = CacheService.CreateCache(typeof(SOLRITRAEnumBase), "ResourceCache", CacheIsolation.IsolatedByMachine, false);
    #endregion
}
