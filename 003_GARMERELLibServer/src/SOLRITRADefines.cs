namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Constantes dos servidores.
    /// </summary>
    public static class SOLRITRADefines
    {
        /// <summary>
        /// Namespace histórico dos contratos de health check.
        /// </summary>
        public const string TOTVS_HISTORICAL_NAMESPACE = "http://www.totvs.com/";
    }
}
