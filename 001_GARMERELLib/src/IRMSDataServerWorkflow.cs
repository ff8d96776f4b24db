using System;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;

namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSDataServerWorkflow : IRMSServer
    {
        /// <summary>
        /// Checa se tem que, no sistema, deve-se validar a segurança do contexto atual para os processos do DataServer ou se deve validar de qualquer contexto
        /// </summary>
        /// <returns>True caso deva apenas validar no mesmo contexto, false caso seja para validar em qualquer contexto</returns>
        [OperationContract]
        bool CheckUseWorkflowIntegration();

        [OperationContract]
        List<SOLRITRADataServerWorkflow> GetWorkflows(string dataServerName, string actionName, int codColigada);

        [OperationContract]
        void SaveWorkflows(List<SOLRITRADataServerWorkflow> removedWorkflows, List<SOLRITRADataServerWorkflow> savedWorkflows);

        [OperationContract]
        void ReadSecurityData(SOLRITRAContext context, DataTable dataTable, string actionName, string dataServerName, object[] pk);

        [OperationContract]
        Boolean AllowExecuteProcess(SOLRITRAContext context, SOLRITRAParamsProc paramsProc, string dataServerName);

        [OperationContract]
        SOLRITRADataServerWorkflowStateList LoadWorkflowStates(SOLRITRADataServerWorkflow workflow);

        [OperationContract]
        void GenerateRecordWorkflowFlow(SOLRITRAContext context, SOLRITRADataServerWorkflow workflow, DataTable table);

        [OperationContract]
        void ReadWorkflowSecurity(SOLRITRAContext context, DataSet dataset, object[] pk, string dataServerName, string actionName);

        [OperationContract]
        void CreateDataServerWorkflows(SOLRITRAContext context, DataSet dataSet, string dataServerName, string actionName);

        /// <summary>
        /// Checa se deve ser utilizada a coligada centralizadora para os workflows ou se deve utilizar a coligada atual passada como parâmetro
        /// </summary>
        [OperationContract]
        bool CheckUseWorkflowColigadaCentralizadora();

        /// <summary>
        /// Retorna o código da coligada para buscar os estados de workflow
        /// </summary>
        [OperationContract]
        int GetWorkflowColigadaCentralizadora();
    }
}
