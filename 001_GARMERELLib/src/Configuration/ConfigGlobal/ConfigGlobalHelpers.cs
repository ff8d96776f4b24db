using System.Collections.Generic;
using System.Collections.Specialized;

namespace GARMEREL.Lib.Configuration.ConfigGlobal
{
    /// <summary>
    /// Utilitários das configurações vindas do serviço de configuração global.
    /// </summary>
    public static class ConfigGlobalHelpers
    {
        /// <summary>
        /// Converte as configurações (chave e valor) para o formato das appSettings.
        /// </summary>
        /// <param name="settings">Chave e valor de cada configuração</param>
        public static NameValueCollection ToNameValueCollection(IDictionary<string, string> settings)
        {
            var result = new NameValueCollection();
            if (settings == null)
                return result;

            foreach (KeyValuePair<string, string> setting in settings)
                result[setting.Key] = setting.Value;
            return result;
        }
    }
}
