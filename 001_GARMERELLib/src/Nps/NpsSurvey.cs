/*
 * Holds the NPS on/off switch read from settings, plus a set of obsolete open methods. The
 * synchronous open methods have empty bodies, and each async variant only calls its synchronous
 * twin before finishing with a completed task. The survey class also declares a timed cache whose
 * entries last eight hours, and a small item type that carries a creation time.
 */
using System;
using System.Threading.Tasks;
using GARMEREL.Lib.Cache;
using GARMEREL.Lib.ConfigOptions;

namespace GARMEREL.Lib.Nps
{
    public static class NpsSettings
    {
        /// <summary>
        /// Evaluated on each access rather than stored. True is passed as the second argument to
        /// the NPSENABLED lookup.
        /// </summary>
        public static bool Enabled =>
            Settings.Default.GetValue<bool>(RMSCONFIGOPTIONSENUM.NPSENABLED, true);
    }

    public static class NpsSurvey
    {
        [Obsolete("Método descontinuado! O Novo NPS será executado de forma automática!", false)]
        public static void Open()
        {
        }

        [Obsolete("Método descontinuado! O Novo NPS será executado de forma automática!", false)]
        public static Task OpenAsync()
        {
            // Calls the empty method, so awaiting this finishes at once and does nothing.
            Open();
            return Task.CompletedTask;
        }

        [Obsolete("Método descontinuado! O Novo NPS será executado de forma automática!", false)]
        public static async Task OpenModuleCaptionAsync(global::GARMEREL.Lib.ModuleCaption.RM.Lib.SOLRITRAModuleCaption moduleCaptionEnum)
        {
            OpenModuleCaption(moduleCaptionEnum);
            await Task.CompletedTask;
        }

        [Obsolete("Método descontinuado! O Novo NPS será executado de forma automática!", false)]
        public static void OpenModuleCaption(global::GARMEREL.Lib.ModuleCaption.RM.Lib.SOLRITRAModuleCaption moduleCaptionEnum)
        {
        }

        /// <summary>
        /// Timed cache tied to this type under the name NpsSurveyCache, with an eight-hour
        /// lifetime. The setter is internal, so code in this assembly can replace it.
        /// </summary>
        internal static IRMSCacheService Cache { get; set; } =
            CacheService.CreateTimedCache(typeof(NpsSurvey), "NpsSurveyCache", TimeSpan.FromHours(8));

        /// <summary>
        /// Cache payload whose only data is when the entry was created.
        /// </summary>
        internal class CacheItem
        {
            public DateTime CreatedAt { get; set; }
        }
    }

    public class NpsDisplayParams
    {
        public string ProductName { get; set; }

        public string DisplayName { get; set; }
    }
}
