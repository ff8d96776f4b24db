namespace GARMEREL.Lib
{
    /// <summary>
    /// Tipo de job submetido ao servidor de jobs.
    /// </summary>
    public enum SOLRITRAProcessType
    {
        /// <summary>
        /// Job normal, entra na fila do servidor de jobs.
        /// </summary>
        Normal = 0,

        /// <summary>
        /// Job prioritário, passa à frente dos jobs normais.
        /// </summary>
        Priority = 1,

        /// <summary>
        /// Job isolado, executado sozinho.
        /// </summary>
        Isolated = 2
    }
}
