using System;
using System.Data;
using GARMEREL.Lib;
using GARMEREL.Lib.Data;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Módulo de fluxo de estados dos registros dos servidores de dados.
    /// </summary>
    public interface IRMSDataServerWorkflowModule : IRMSModule, System.IDisposable
    {
        /// <summary>
        /// Carrega os estados do fluxo informado.
        /// </summary>
        /// <param name="workflow">Fluxo.</param>
        SOLRITRADataServerWorkflowStateList LoadWorkflowStates(SOLRITRADataServerWorkflow workflow);

        /// <summary>
        /// Carrega as condições do estado corrente da instância do fluxo.
        /// </summary>
        /// <param name="workflowInstance">Instância do fluxo.</param>
        SOLRITRADataServerWorkflowStateList LoadCurrentStateConditions(SOLRITRADataServerWorkflowInstance workflowInstance);

        /// <summary>
        /// Gera a instância do fluxo para o registro informado.
        /// </summary>
        /// <param name="context">Contexto.</param>
        /// <param name="workflow">Fluxo.</param>
        /// <param name="row">Registro.</param>
        SOLRITRADataServerWorkflowInstance GenerateRecordWorkflowFlow(SOLRITRAContext context, SOLRITRADataServerWorkflow workflow, DataRow row);
    }
}
