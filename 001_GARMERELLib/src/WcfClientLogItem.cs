using System;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Registro de uma chamada WCF feita pelo cliente (ClientMsgInspector), entregue aos assinantes do log de chamadas.
    /// </summary>
    [Serializable]
    public class WcfClientLogItem
    {
        /// <summary>
        /// Tempo entre o envio da requisição e a resposta.
        /// </summary>
        public TimeSpan Duration { get; set; }

        /// <summary>
        /// Operação (action) chamada.
        /// </summary>
        public string Operation { get; set; }

        /// <summary>
        /// Interface (serviço) chamada.
        /// </summary>
        public string Interface { get; set; }

        /// <summary>
        /// Endereço (host:porta) do servidor.
        /// </summary>
        public string ServerAddress { get; set; }

        /// <summary>
        /// Tamanho da mensagem.
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// Indica se a chamada passou pelo gateway (chamada reliable).
        /// </summary>
        public bool Reliable { get; set; }
    }
}
