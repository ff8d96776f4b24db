using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Argumentos da recuperação de senha ("esqueci minha senha"), enviados pelo cliente
    /// ao server de recuperação (<see cref="IRMSRecoverPassBaseServer"/>).
    /// </summary>
    [Serializable]
    [DataContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
    public class SOLRITRARecoverPassArgs
    {
        #region Propriedades

        /// <summary>
        /// Alias do banco de dados.
        /// </summary>
        [DataMember]
        public string Alias { get; set; }

        /// <summary>
        /// Usuário (código ou e-mail, conforme o parâmetro de login) que esqueceu a senha.
        /// </summary>
        [DataMember]
        public string User { get; set; }

        /// <summary>
        /// Chave de validação enviada no link do e-mail.
        /// </summary>
        [DataMember]
        public string Key { get; set; }

        /// <summary>
        /// Quem envia o e-mail: "Company", "System", "Custom" ou "GlobalCompany".
        /// </summary>
        [DataMember]
        public string Sender { get; set; }

        /// <summary>
        /// E-mail do remetente (usado quando o remetente é "Custom").
        /// </summary>
        [DataMember]
        public string SenderMail { get; set; }

        /// <summary>
        /// Coligada do remetente.
        /// </summary>
        [DataMember]
        public int CodColigada { get; set; }

        #endregion
    }
}
