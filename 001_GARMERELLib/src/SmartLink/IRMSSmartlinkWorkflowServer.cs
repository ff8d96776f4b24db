using System.ServiceModel;

namespace GARMEREL.Lib.SmartLink
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSSmartlinkWorkflowServer: IRMSServer
    {
        /// <summary>
        /// Obtém o fluxo de trabalho passível de ser executado para o ambiente
        /// de acordo com o código de usuário/senha informados
        /// </summary>
        /// <param name="environmentSelectionContextParams">Parâmetros do cliente de acordo com o S0044/S0045.</param>
        /// <returns>
        /// Resultado com a TDC (s4020.xml), parâmetros de conexão do ambiente (T0141),
        /// CODCOLIGADA, TASKORIGEM, TASKDESTINO, PWFWInfos.xml e TDE (s4030.xml).
        /// </returns>
        [OperationContract]
        EnvironmentSelectionResult GetEnvironmentSelectionResult(EnvironmentSelectionContextParams environmentSelectionContextParams);

        /// <summary>
        /// Executa as ações de fluxo de trabalho selecionadas
        /// </summary>
        /// <param name="selectionParams">Parâmetros para execução do workflow</param>
        /// <returns>true - se a tela está configurada para apenas notificar / false - se a compatibilidade de outros layouts está desativada / null - se sucesso</returns>
        [OperationContract]
        bool? ExecuteEnvironmentSelection(ExecuteEnvironmentSelectionParams selectionParams);

        /// <summary>
        /// Atualiza as credenciais do usuario corrente para acesso ao ambiente.
        /// </summary>
        /// <param name="workflowObject">Objeto do workflow</param>
        [OperationContract]
        void ExecuteUpdateCredentials(SmartlinkWorkflowServerObject workflowObject);

        /// <summary>
        /// Atualiza o TASKID atual do TOTHFLOW para o ambiente informado.
        /// </summary>
        /// <param name="workflowObject">Objeto do workflow</param>
        [OperationContract]
        void ExecuteUpdateTaskID(SmartlinkWorkflowServerObject workflowObject);
    }
}
