/*
 * Serves the version string stored in the database parameters table and caches it so repeated
 * calls skip the query. GetRMVersionFromDB checks a shared timed cache under a fixed key. On a
 * miss it reads the value through InternalGetRMVersionFromDB, stores it, and returns it.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Services;
using GARMEREL.Lib.Server;
using GARMEREL.Lib.Server.Version;
using GARMEREL.Lib.SmartX.Intf;
using GARMEREL.Lib.Cache;
using GARMEREL.Lib.Version;
using GARMEREL.Lib.Utils;

namespace GARMEREL.Lib.Server.SOLRITRAVersionServer
{
    /// <summary>
    /// Classe do Servidor SOLRITRAVersionServer
    /// </summary>
    [SOLRITRADisableWebService]
    [SOLRITRAServerInfo("", "")]
    [SOLRITRAServerSecurityInfo(typeof(GARMEREL.Lib.Server.Properties.Resources), "SLibVersionServer", "G")]
    [SOLRITRASecurityFilter("G", false)]
    public class SOLRITRAVersionServer : SOLRITRADataServer, IRMSVersionServer
    {
        #region Cache

        private static IRMSCacheService _rmVersionFromDB;
        internal static IRMSCacheService RMVersionFromDB
        {
            get
            {
                // The cache is created on first access and then shared by every instance through
                // the static field. Entries expire after five minutes, so a changed database
                // version shows up within that window. Isolation by database keeps each database's
                // version separate under the same key.
                return _rmVersionFromDB ?? (_rmVersionFromDB = CacheService.CreateTimedCache(
                                                                        typeof(object),
                                                                        "SOLRITRATimedCache",
                                                                        TimeSpan.FromMinutes(5),
                                                                        true,
                                                                        CacheIsolation.IsolatedByDataBase,
                                                                        true));
            }
        }
        
        #endregion

        #region IRMSVersionServer Members
        /// <summary>
        /// Obtém a versão do GARMEREL, gravada no banco de dados com a scripts.
        /// </summary>
        public string GetRMVersionFromDB()
        {
            string key = "RMVersionFromDB";

            if (RMVersionFromDB.Contains<string>(key))
                return RMVersionFromDB.Get<string>(key);
            else
            {
                // Cache miss: query the database once, then cache the result so calls in the next
                // five minutes reuse it.
                string vers = InternalGetRMVersionFromDB();

                RMVersionFromDB.Put(key, vers);

                return vers;
            }
        }

        private string InternalGetRMVersionFromDB()
        {
            InitServer();
            string sql = @"SELECT VERSAOBASE FROM GPARAMS";
            string result;

            // Converts the first value returned by the query to a string.
            result = SOLRITRAConvert.ToString(DBS.QueryValue(string.Empty, sql));

            return result;
        }
        #endregion
    }
}
