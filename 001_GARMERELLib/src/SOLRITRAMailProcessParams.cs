/*
 * Holds the parameters of a mail job as a serializable data contract derived from
 * SOLRITRAParamsProc. Each mail property carries a ParamsProc key and a DataMember mark so it
 * travels with the submitted job. Attachments come in two shapes: a StringCollection, or a
 * dictionary from attachment name to bytes. The context is excluded from both binary and XML
 * serialization.
 */
using System.Collections.Generic;

namespace GARMEREL.Lib {
    [System.Runtime.Serialization.DataContractAttribute( Namespace = "http://www.vendor.example/" )]
    [System.Serializable( )]
    public class SOLRITRAMailProcessParams : SOLRITRAParamsProc {
        /// <summary>
        /// Depending on the overload that filled them, these recipient lists may be null or hold
        /// null entries.
        /// </summary>
        [ParamsProc( "To" )]
        [System.Runtime.Serialization.DataMemberAttribute]
        public List<string> To { get; set; }

        [ParamsProc( "Cc" )]
        [System.Runtime.Serialization.DataMemberAttribute]
        public List<string> Cc { get; set; }

        [ParamsProc( "Bcc" )]
        [System.Runtime.Serialization.DataMemberAttribute]
        public List<string> Bcc { get; set; }

        [ParamsProc( "Sender" )]
        [System.Runtime.Serialization.DataMemberAttribute]
        public SOLRITRAMailSender Sender { get; set; }

        [ParamsProc( "CodColigada" )]
        [System.Runtime.Serialization.DataMemberAttribute]
        public int CodColigada { get; set; }

        [ParamsProc( "CodSistema" )]
        [System.Runtime.Serialization.DataMemberAttribute]
        public string CodSistema { get; set; }

        /// <summary>
        /// The property is named html, but its ParamsProc key is "Html".
        /// </summary>
        [ParamsProc( "Html" )]
        [System.Runtime.Serialization.DataMemberAttribute]
        public bool html { get; set; }

        [ParamsProc( "CodUsuario" )]
        [System.Runtime.Serialization.DataMemberAttribute]
        public string CodUsuario { get; set; }

        [ParamsProc( "SenderMail" )]
        [System.Runtime.Serialization.DataMemberAttribute]
        public string SenderMail { get; set; }


        [ParamsProc( "SenderName" )]
        [System.Runtime.Serialization.DataMemberAttribute]
        public string SenderName { get; set; }


        [ParamsProc( "Subject" )]
        [System.Runtime.Serialization.DataMemberAttribute]
        public string Subject { get; set; }


        [ParamsProc( "Body" )]
        [System.Runtime.Serialization.DataMemberAttribute]
        public string Body { get; set; }


        /// <summary>
        /// Both attachment fields can be set at once on a reused instance, since each overload
        /// assigns only one of them.
        /// </summary>
        [ParamsProc( "scAttachs" )]
        [System.Runtime.Serialization.DataMemberAttribute]
        public System.Collections.Specialized.StringCollection scAttachs { get; set; }

        [ParamsProc( "dcAttachs" )]
        [System.Runtime.Serialization.DataMemberAttribute]
        public Dictionary<string, byte[]> dcAttachs { get; set; }

        /// <summary> Contexto em que o job de e-mail é submetido (não trafega). </summary>
        [System.NonSerialized]
        private SOLRITRAContext _context;

        /// <summary>
        /// The backing field is NonSerialized and the property is XmlIgnore, so the context exists
        /// only in memory. It comes back null after deserialization.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public SOLRITRAContext Context { get { return _context; } set { _context = value; } }

        /// <summary>
        /// Every property starts at its default, so the lists, dictionary, collection and sender
        /// are null until an overload assigns them.
        /// </summary>
        public SOLRITRAMailProcessParams() { }
    }
}
