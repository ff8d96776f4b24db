namespace solritra.libservices.proxyhelper
{
    /// <summary>
    /// Serviços hospedados, vistos pelo verificador de serviços.
    /// </summary>
    public static class MyServices
    {
        /// <summary>
        /// Situação de um serviço.
        /// </summary>
        public enum ServiceStatus
        {
            /// <summary>
            /// Parado.
            /// </summary>
            Stopped,

            /// <summary>
            /// Em execução.
            /// </summary>
            Running
        }
    }
}
