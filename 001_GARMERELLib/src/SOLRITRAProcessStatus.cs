namespace GARMEREL.Lib
{
    /// <summary>
    /// Situação final (ou corrente) da execução de um processo.
    /// </summary>
    public enum SOLRITRAProcessStatus
    {
        /// <summary>
        /// Processo executado com sucesso.
        /// </summary>
        OK = 0,

        /// <summary>
        /// Processo executado com avisos.
        /// </summary>
        Warning = 1,

        /// <summary>
        /// Processo terminou com erro.
        /// </summary>
        Error = 2,

        /// <summary>
        /// Sinônimo de <see cref="Error"/>.
        /// </summary>
        ERROR = Error
    }
}
