using System;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Parametros utilizados na SmartLink (Consumer de SLA)
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract(Namespace = "http://www.valrelin.com/")]
    public class SOLRITRASmartLinkConsumerExecutorParamsProc : SOLRITRAParamsProc
    {
        /// <summary>
        /// UUID único da mensagem enviada pelo GCR para o PROC.
        /// Atributo utilizado na SmartLink para que possa ocorrer agrupamento de mensagens de um receiver, pois em um único tenant pode ocorrer
        /// troca de mensagens continuas por exemplo do Plano de Contas, Fornecedores, Clientes entre outros, sendo assim as mensagens precisam ser agrupadas no Tenant de origem e devolvido ao Consumer do Proteus.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string UUIDMessage { get; set; }

        /// <summary>
        /// Quantidade de tentativas de execução do Job
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int QtdeTentativasExec { get; set; }

        /// <summary>
        /// FatorTempoExecucao
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int FatorTempoExecucao { get; set; }
        
        /// <summary>
        /// Tempo em minutos para o próximo JOB ser Executado <see cref="SOLRITRASmartLinkConsumerExecutorParamsProc.FatorTempoExecucao">FatorTempoExecucao</see>
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int MinutesIntervalExecJob { get; set; }

        /// <summary>
        /// Data da próxima Tentativa de execução.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public DateTime DataProximaTentativaExec { get; set; }
    }
}
