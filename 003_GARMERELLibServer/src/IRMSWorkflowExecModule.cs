using GARMEREL.Lib.Api.Workflow;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Módulo que executa as automações de workflow ligadas aos triggers dos servidores
    /// (criado pelo broker como "GlbWorkflowExecModule"; sem ele os servidores seguem sem workflow).
    /// </summary>
    public interface IRMSWorkflowExecModule : IRMSModule
    {
        /// <summary>
        /// Pede ao servidor os triggers que ele oferece.
        /// </summary>
        event DoGetTriggersWorkflowEventHandle OnGetTriggersName;

        /// <summary>
        /// Carrega as automações registradas para a classe do servidor.
        /// </summary>
        void LoadCache(string serverClassName);

        /// <summary>
        /// Executa as automações do trigger da classe do servidor.
        /// </summary>
        void Execute(string serverClassName, string triggerName, SOLRITRAContext context, SOLRITRAWorkflowApiParams parameters);
    }
}
