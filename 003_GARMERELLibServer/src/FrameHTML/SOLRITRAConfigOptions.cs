using GARMEREL.Lib.ConfigOptions;

namespace GARMEREL.Lib.Server.FrameHTML
{
    /// <summary>
    /// Leitura das chaves de configuração do Host usadas pelo FrameHTML.
    /// </summary>
    public static class SOLRITRAConfigOptions
    {
        /// <summary>
        /// Devolve o valor da chave nas configurações registradas no Host (appSettings do arquivo de configuração).
        /// </summary>
        /// <param name="key">Chave da configuração</param>
        /// <returns>Valor da chave ou null quando ela não é informada</returns>
        public static string GetStringValue(string key)
        {
            return Settings.Default.GetAdapterValue(key);
        }
    }
}
