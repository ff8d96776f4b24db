using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Interfaces.FrameHTML
{
    /// <summary>
    /// Mensagem de uma resposta do Frame/HTML5 (<see cref="GARMEREL.Lib.Interfaces.RestService.SOLRITRAFrameHtmlResponse{T}"/>).
    /// </summary>
    [DataContract(Namespace = "http://www.valrelin.com/")]
    [Serializable]
    public class SOLRITRAFrameHtmlMessage
    {
        /// <summary>Código da mensagem.</summary>
        [Newtonsoft.Json.JsonProperty("code")]
        [DataMember(Name = "code")]
        public string Code { get; set; }

        /// <summary>Detalhe (texto) da mensagem.</summary>
        [Newtonsoft.Json.JsonProperty("detail")]
        [DataMember(Name = "detail")]
        public string Detail { get; set; }

        /// <summary>Tipo da mensagem: error, warning ou info.</summary>
        [Newtonsoft.Json.JsonProperty("type")]
        [DataMember(Name = "type")]
        public string Type { get; set; }
    }
}
