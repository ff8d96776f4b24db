using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Uma mensagem do chat (tabela GMESSAGECHAT), entregue a um usuário.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/")]
    public class SOLRITRAMessageChatEntry
    {
        #region Propriedades

        /// <summary>
        /// Código da mensagem (GMESSAGECHAT.CODMESSAGE).
        /// </summary>
        [DataMember]
        public int CodMessage { get; set; }

        /// <summary>
        /// Usuário que enviou a mensagem.
        /// </summary>
        [DataMember]
        public string CodUsuarioSender { get; set; }

        /// <summary>
        /// Usuário destinatário.
        /// </summary>
        [DataMember]
        public string CodUsuarioTo { get; set; }

        /// <summary>
        /// Texto da mensagem.
        /// </summary>
        [DataMember]
        public string MessageText { get; set; }

        /// <summary>
        /// Data de envio.
        /// </summary>
        [DataMember]
        public DateTime MessageDate { get; set; }

        /// <summary>
        /// Data de leitura; nula enquanto a mensagem não foi lida.
        /// </summary>
        [DataMember]
        public DateTime? DateRead { get; set; }

        /// <summary>
        /// Indica se a mensagem ainda deve ser entregue ao cliente (falso depois de arquivada).
        /// </summary>
        [DataMember]
        public bool PushToClient { get; set; }

        /// <summary>
        /// Momento em que a mensagem entrou no cache do servidor (base da consulta incremental).
        /// </summary>
        [DataMember]
        public DateTime DateCached { get; set; }

        #endregion
    }
}
