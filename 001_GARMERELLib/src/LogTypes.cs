namespace GARMEREL.Lib
{
    /// <summary>
    /// Tipo de uma entrada do log crítico (SOLRITRASnowden).
    /// </summary>
    public enum LogTypes
    {
        /// <summary>
        /// Entrada comum, enviada com o lote do log crítico.
        /// </summary>
        NORMAL = 0,

        /// <summary>
        /// Entrada de tempo real (ex.: taxa de erros do heartbeat), a tratar com prioridade.
        /// </summary>
        REALTIME = 1
    }
}
