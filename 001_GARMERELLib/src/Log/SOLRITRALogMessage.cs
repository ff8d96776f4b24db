using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Log
{
    /// <summary>
    /// Mensagem do log de um aplicativo (IRMSLogger): tipo, texto e data.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com.br/RM/")]
    public class SOLRITRALogMessage
    {
        [DataMember]
        public TypeLogEnum TypeLog { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public DateTime Date { get; set; }
    }
}
