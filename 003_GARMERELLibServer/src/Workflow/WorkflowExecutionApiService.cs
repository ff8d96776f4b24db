/*
 * Runs workflow automations for a server class and trigger through an injected workflow execution
 * module, using a context fixed at construction. The first ExecuteWorkflow call subscribes
 * GetTriggersWorkflow to the module's trigger-name event and loads the module cache for that
 * call's class name; later calls only execute. When the module asks for trigger names, the handler
 * fetches them from a remote dispatcher object.
 */
using GARMEREL.Lib.Api;
using GARMEREL.Lib.Api.Workflow;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Utils;
using System.Security.Claims;

namespace GARMEREL.Lib.Server.Workflow
{
    public class WorkflowExecutionApiService : SOLRITRAObject, IWorkflowExecutionApiService
    {
        #region Atributos de Classe

        private IRMSWorkflowExecModule _WorkflowExecModule;

        private SOLRITRAWorkflowApiParams _ExecuteParams;

        /// <summary>
        /// Set after the first cache load, so the event subscription and LoadCache happen once per
        /// instance, whatever class name later calls pass.
        /// </summary>
        private bool _LoadedCacheWorkflow = false;

        private SOLRITRAContext _Context = new SOLRITRAContext();

        #endregion

        #region Construtor
        public WorkflowExecutionApiService(IRMSWorkflowExecModule workflowExecModule)
        {
            _WorkflowExecModule = workflowExecModule;
            _Context.CodColigada = 0;
            _Context.Environment = SOLRITRAEnvironment.RM;
            // Null when there is no current principal, because of the null-conditional access.
            _Context.CodUsuario = SOLRITRAContextManager.Principal?.Identity.Name;
            _Context.CodSistema = "G";
        }
        #endregion

        /// <summary>
        /// Verifica se existe certa automação no GFlow para ser executado ou executa operação no GFlow.
        /// </summary>
        public void ExecuteWorkflow(SOLRITRAWorkflowApiParams param)
        {
            // When no module was supplied, the call only stores param and does nothing else.
            _ExecuteParams = param;

            //Método usado para mapear os triggers registrados para a Class
            if (!_LoadedCacheWorkflow && _WorkflowExecModule != null)
            {
                _WorkflowExecModule.OnGetTriggersName += GetTriggersWorkflow;

                _WorkflowExecModule.LoadCache(param.ServerClassName);
                _LoadedCacheWorkflow = true;
            }

            //Executa o workflow passando o ClassName e o Nome do Trigger
            if (_WorkflowExecModule != null)
                _WorkflowExecModule.Execute(param.ServerClassName, param.TriggerName, _Context, param);
        }


        private void GetTriggersWorkflow(object sender, DoGetTriggersWorkflowArgs args)
        {
            args.Triggers = GetTriggers();
        }

        private SOLRITRAWorkflowTrigger[] GetTriggers()
        {
            // Each request builds a new remote object and asks it for the full trigger list.
            var trigger = SOLRITRABroker.CreateRemoteObject<IRMSWorkflowDispatcher>("SOLRITRAApiServer");

            SOLRITRAWorkflowTrigger[] triggers = trigger.GetTriggers();

            return triggers;
        }
    }


}
