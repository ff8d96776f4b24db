namespace GARMEREL.Lib.Api.Workflow
{
    /// <summary>
    /// Servidor que informa os triggers de workflow que dispara (SOLRITRAApiServer: Api*Pre / Api*Post).
    /// </summary>
    public interface IRMSWorkflowDispatcher
    {
        /// <summary>
        /// Retorna os triggers de workflow disparados pelo servidor.
        /// </summary>
        SOLRITRAWorkflowTrigger[] GetTriggers();
    }
}
