namespace GARMEREL.Lib.FrameHTML
{
    /// <summary>
    /// Agendador responsável pela execução de um processo.
    /// </summary>
    public enum SOLRITRASchedulers
    {
        /// <summary>
        /// Nenhum (execução local).
        /// </summary>
        None = 0,

        /// <summary>
        /// Servidor de jobs.
        /// </summary>
        JobServer = 1
    }
}
