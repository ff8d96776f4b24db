using System;
using System.Collections.Generic;
using GARMEREL.Lib.Update;
using Newtonsoft.Json;

namespace GARMEREL.Lib.ConfigOptions.ConfigGlobal
{
    /// <summary>
    /// Acesso ao serviço de configuração global (CONFIGGLOBALADDRESS), que guarda as appSettings
    /// por aplicação (CONFIGGLOBALAPPKEY) e por base (CONFIGGLOBALDBKEY).
    /// </summary>
    public static class ConfigGlobalManager
    {
        #region Constantes

        private const string AppSettingsUrl = "api/v1/ConfigGlobal/AppSettings";

        #endregion

        #region Métodos públicos

        /// <summary>
        /// Obtém do serviço de configuração global as appSettings da aplicação.
        /// </summary>
        /// <returns>Chave e valor de cada configuração; vazio quando CONFIGGLOBALADDRESS não é informado</returns>
        public static IDictionary<string, string> GetAppSettings()
        {
            string address = Settings.Initialization[RMSCONFIGOPTIONSENUM.CONFIGGLOBALADDRESS.ToString()];
            if (string.IsNullOrEmpty(address))
                return new Dictionary<string, string>();

            string url = StringExtensions.EnsureTrailingSlash(address) + AppSettingsUrl
                + "?appKey=" + Query(RMSCONFIGOPTIONSENUM.CONFIGGLOBALAPPKEY)
                + "&dbKey=" + Query(RMSCONFIGOPTIONSENUM.CONFIGGLOBALDBKEY);

            string json = SOLRITRAUpdateHttpClientHelper.DownloadString(url);
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(json) ?? new Dictionary<string, string>();
        }

        #endregion

        #region Métodos privados

        private static string Query(RMSCONFIGOPTIONSENUM option)
        {
            return Uri.EscapeDataString(Settings.Initialization[option.ToString()] ?? string.Empty);
        }

        #endregion
    }
}
