/*
 * Hands out a news configuration object built by TOTVSConfigNews.CreateInstance and kept in a
 * static 12-hour timed cache, so calls within that time are served from the cache instead of
 * building a new one.
 */
#region Imports

using GARMEREL.Lib;
using GARMEREL.Lib.Communication;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Server;

using GARMEREL.Lib.Cache;

using System;

using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using Newtonsoft.Json;
using System.Web;

#endregion

namespace GARMEREL.Lib.Server.TOTVSNews
{
	/// <summary>
	/// Implementação do Servidor de Notícias TOTVS
	/// </summary>
	[SOLRITRAServerInfoAttribute("", "")]
	public class RMSTOTVSNewsServer : SOLRITRAServer, IRMSTOTVSNewsServer
	{

        private static readonly IRMSCacheService _cache = CacheService.CreateTimedCache(typeof(RMSTOTVSNewsServer), "TOTVSConfigNews", TimeSpan.FromHours(12));
		#region Methods

		/// <summary>
		/// Returns the news configuration, kept in cache
		/// </summary>
		/// <returns></returns>
		public TOTVSConfigNews Create()
        {
            // The type's name is the only cache key; on a miss a new instance is created and
            // stored, and it is returned either way.
            TOTVSConfigNews news = _cache.Get<TOTVSConfigNews>(typeof(TOTVSConfigNews).Name);
            if (news == null)
            {
                news = TOTVSConfigNews.CreateInstance();
                _cache.Put<TOTVSConfigNews>(typeof(TOTVSConfigNews).Name, news);
            }
            return news;
		}
		#endregion Methods

	}

} // RM.Lib.Server.TOTVSNews
