using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Interfaces.FrameHTML
{
    /// <summary>
    /// Opção do menu HTML (uma linha de GMENUHTML) devolvida ao FrameHTML.
    /// </summary>
    [Serializable()]
    [DataContract]
    public class MenuOptionsFrameHtml
    {
        /// <summary>
        /// Identificador da opção (GMENUHTML.ID).
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Identificador da opção pai (GMENUHTML.PARENTID; "0" na raiz).
        /// </summary>
        [DataMember]
        public string ParentId { get; set; }

        /// <summary>
        /// Título da opção (GMENUHTML.CAPTION).
        /// </summary>
        [DataMember]
        public string Caption { get; set; }

        /// <summary>
        /// Caminho da página da opção (GMENUHTML.PATH).
        /// </summary>
        [DataMember]
        public string Path { get; set; }

        /// <summary>
        /// Identificador de segurança da opção (GMENUHTML.SECURITYID).
        /// </summary>
        [DataMember]
        public string SecurityId { get; set; }
    }
}
