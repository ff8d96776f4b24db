/*
 * Returns the locale id and currency symbol for the database behind an IDbServices, defaulting to
 * BRA and R$. The values come from the GParams module's cached parameters and are cached for 15
 * minutes per database@server key, under a lock on the cache object. The connection is opened for
 * the lookup and closed in finally. Any error is traced and wrapped in an ApplicationException.
 */
using GARMEREL.Lib.Data;
using GARMEREL.Lib.GParams;
using GARMEREL.Lib.Server;
using System;
using System.Linq;

namespace GARMEREL.Lib.Server
{
    public class SOLRITRALocaleModule : SOLRITRAModule, IRMSLocaleModule
    {
        static private GARMEREL.Lib.Cache.IRMSCacheService LocaleCache = GARMEREL.Lib.Cache.CacheService.CreateTimedCache(typeof(SOLRITRALocaleModule), nameof(LocaleCache), new TimeSpan(0, 15, 0), true, GARMEREL.Lib.Cache.CacheIsolation.IsolatedByDataBase, true);

        /// <summary>
        /// Keeps both values together so one cache entry holds the pair.
        /// </summary>
        private sealed class CultureBean
        {
            public string CurrencySymbol;
            public string LocaleID;

            public CultureBean(string currencySymbol, string localeId)
            {
                this.CurrencySymbol = currencySymbol;
                this.LocaleID = localeId;
            }
        }

        public void GetLocale(IDbServices dbs, out string localeId, out string currencySymbol)
        {
            try
            {
                localeId = "BRA";
                currencySymbol = "R$";
                CultureBean bean = new CultureBean(currencySymbol, localeId);

                dbs.OpenConnection();
                try
                {
                    string dbsId = GetDbsId(dbs);

                    // The lock makes the Contains check and the Put one step, so concurrent
                    // callers for a new database load GParams once.
                    lock (LocaleCache)
                    {
                        if (LocaleCache.Contains<CultureBean>(dbsId))
                        {
                            bean = LocaleCache.Get<CultureBean>(dbsId);
                        }
                        else
                        {
                            using (System.Data.DataSet ds = new System.Data.DataSet())
                            {
                                var modGparams = SOLRITRABroker.CreateObject<IGParamsModule>("GPARAMSModule");
                                modGparams.SetDbServices(dbs);

                                if (!string.IsNullOrEmpty(SOLRITRAConvert.ToString(modGparams.CachedGParams.Pais, string.Empty)))
                                {
                                    localeId = modGparams.CachedGParams.Pais;
                                }
                                if (!string.IsNullOrEmpty(SOLRITRAConvert.ToString(modGparams.CachedGParams.Simbolomoeda, string.Empty)))
                                {
                                    currencySymbol = modGparams.CachedGParams.Simbolomoeda;
                                }
                                else
                                {
                                    // With no configured symbol, PTG gets EUR and every other
                                    // country R$. For example, Pais PTG with an empty Simbolomoeda
                                    // caches the pair (EUR, PTG).
                                    currencySymbol = localeId == "PTG" ? "EUR" : "R$";
                                }
                            }
                            bean = new CultureBean(currencySymbol, localeId);
                            LocaleCache.Put(dbsId, bean);
                        }
                    }
                }
                finally
                {
                    // Copying from bean in finally sets both out values on every exit from the
                    // inner try, including the cache-hit path.
                    localeId = bean.LocaleID;
                    currencySymbol = bean.CurrencySymbol;
                    dbs.CloseConnection();
                }
            }
            catch (Exception ex)
            {
                string msg = string.Format(Properties.Resources.SLibErroExecGetLocale, GARMEREL.Lib.SOLRITRAException.GetExceptionText(ex));
                System.Diagnostics.Trace.WriteLine(msg);
                throw new ApplicationException(msg, ex);
            }
        }

        /// <summary>
        /// Cache key in the form database@datasource, e.g. ERP@SRV01.
        /// </summary>
        private static string GetDbsId(IDbServices dbs)
        {
            return dbs.Connection.Database + "@" + dbs.Connection.DataSource;
        }

    }
}
