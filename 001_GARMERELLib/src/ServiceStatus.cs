namespace GARMEREL.Lib
{
    /// <summary>
    /// Situação de um executor de serviço.
    /// </summary>
    public enum ServiceStatus
    {
        /// <summary>
        /// Iniciado e aguardando a próxima execução.
        /// </summary>
        Started = 0,

        /// <summary>
        /// Em erro (execução presa).
        /// </summary>
        Error = 1,

        /// <summary>
        /// Parado (o serviço não tem executor no alias).
        /// </summary>
        Stopped = 2
    }
}
