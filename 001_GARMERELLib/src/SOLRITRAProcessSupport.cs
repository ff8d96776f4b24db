namespace GARMEREL.Lib
{
    /// <summary>
    /// Onde o processo pode ser executado.
    /// </summary>
    public enum SOLRITRAProcessSupport
    {
        /// <summary>
        /// Qualquer modo (local ou servidor de jobs).
        /// </summary>
        Any = 0,

        /// <summary>
        /// Apenas local (fase 1).
        /// </summary>
        Fase1 = 1,

        /// <summary>
        /// Apenas no servidor de jobs (fase 2).
        /// </summary>
        Fase2 = 2,

        /// <summary>
        /// Fases 1 e 2.
        /// </summary>
        Fase1And2 = 3
    }
}
