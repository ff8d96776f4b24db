using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Interfaces.Server
{
    /// <summary>
    /// Perfil destinatário de uma mensagem do chat: os usuários do perfil no sistema recebem a mensagem.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/")]
    public class SOLRITRAMessageChatProfile
    {
        #region Propriedades

        /// <summary>
        /// Código do sistema do perfil.
        /// </summary>
        [DataMember]
        public string CodSistema { get; set; }

        /// <summary>
        /// Código do perfil.
        /// </summary>
        [DataMember]
        public string CodProfile { get; set; }

        #endregion
    }
}
