namespace GARMEREL.Lib.Data
{
    /// <summary>
    /// Configuração do log de servidor: com ela, servidores, módulos, facades e DbServices são criados com
    /// interceptadores (proxies Castle) que registram cada operação (SOLRITRAServerLogItem).
    /// </summary>
    public static class SOLRITRALogConfig
    {
        /// <summary>
        /// Indica se o log de servidor está configurado: desligado, a menos que o host o ligue.
        /// </summary>
        public static bool ServerConfigurationExists { get; set; }
    }
}
