using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Parâmetros de envio de um e-mail pelo servidor de e-mail (IRMSMailServer.Send).
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/")]
    public class SOLRITRAMailParams
    {
        #region Construtores
        public SOLRITRAMailParams()
        {
            Sender = new SenderParams();
            To = new List<string>();
            CC = new List<string>();
            BCC = new List<string>();
            Attachments = new Dictionary<string, byte[]>();
            DeliveryNotificationOptions = DeliveryNotificationOptions.None;
        }
        #endregion

        #region Remetente e destinatários
        /// <summary> Remetente: tipo (usuário, coligada, sistema, personalizado), nome e endereço. </summary>
        [DataMember] public SenderParams Sender { get; set; }
        [DataMember] public List<string> To { get; set; }
        [DataMember] public List<string> CC { get; set; }
        [DataMember] public List<string> BCC { get; set; }
        #endregion

        #region Conteúdo
        [DataMember] public string Subject { get; set; }
        [DataMember] public string Body { get; set; }
        [DataMember] public bool IsHTMLBody { get; set; }
        /// <summary> Anexos: nome do arquivo e conteúdo. </summary>
        [DataMember] public Dictionary<string, byte[]> Attachments { get; set; }
        /// <summary> Visão alternativa (HTML com recursos embutidos) montada no servidor; não trafega. </summary>
        [IgnoreDataMember] [NonSerialized] private AlternateView _alternateView;
        [IgnoreDataMember] public AlternateView alternateView { get => _alternateView; set => _alternateView = value; }
        #endregion

        #region Contexto e envio
        [DataMember] public int CodColigada { get; set; }
        [DataMember] public string CodSistema { get; set; }
        [DataMember] public string CodUsuario { get; set; }
        /// <summary> Tempo limite do envio em milissegundos (0 = padrão do SmtpClient). </summary>
        [DataMember] public int Timeout { get; set; }
        [DataMember] public bool Assync { get; set; }
        [DataMember] public DeliveryNotificationOptions DeliveryNotificationOptions { get; set; }
        [DataMember] public bool ReturnReceipt { get; set; }
        /// <summary> Credencial SMTP que substitui a dos parâmetros de e-mail. </summary>
        [DataMember] public SMTPSettingsParams SMTPSettings { get; set; }
        #endregion

        #region Tipos
        /// <summary> Remetente do e-mail. </summary>
        [Serializable]
        [DataContract(Namespace = "http://www.valrelin.com/")]
        public class SenderParams
        {
            [DataMember] public SOLRITRAMailSender SenderType { get; set; } = SOLRITRAMailSender.System;
            [DataMember] public string SenderName { get; set; }
            [DataMember] public string SenderAddress { get; set; }
        }

        /// <summary> Credencial SMTP informada pelo chamador. </summary>
        [Serializable]
        [DataContract(Namespace = "http://www.valrelin.com/")]
        public class SMTPSettingsParams
        {
            [DataMember] public string Username { get; set; }
            [DataMember] public string Password { get; set; }
        }
        #endregion
    }
}
