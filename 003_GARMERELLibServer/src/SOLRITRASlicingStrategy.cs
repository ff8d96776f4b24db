namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Estratégia de execução de um processo fatiado.
    /// </summary>
    public enum SOLRITRASlicingStrategy
    {
        /// <summary>
        /// As fatias são enfileiradas como jobs independentes e o processo pai termina em seguida.
        /// </summary>
        Unmonitored = 0,

        /// <summary>
        /// O processo pai acompanha as fatias até que todas sejam liberadas para execução.
        /// </summary>
        MonitoredWithReleasedExecution = 1,

        /// <summary>
        /// O processo pai acompanha as fatias até que todas terminem.
        /// </summary>
        MonitoredWithFinishedExecution = 2
    }
}
