using GARMEREL.Lib.Api.Workflow;

namespace GARMEREL.Lib.Server.Workflow
{
    /// <summary>
    /// Serviço que executa as automações de workflow ligadas aos triggers das APIs (Api*Pre / Api*Post).
    /// </summary>
    public interface IWorkflowExecutionApiService
    {
        /// <summary>
        /// Executa as automações do trigger informado nos parâmetros.
        /// </summary>
        void ExecuteWorkflow(SOLRITRAWorkflowApiParams param);
    }
}
