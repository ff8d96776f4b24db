using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Interfaces.RestService
{
    /// <summary>
    /// Serviço REST como é devolvido ao Frame/HTML5 (lista de serviços disponíveis).
    /// </summary>
    [DataContract(Namespace = "http://www.valrelin.com/")]
    [Serializable]
    public class SOLRITRAFrameHtmlService
    {
        /// <summary>Identificador do serviço.</summary>
        [Newtonsoft.Json.JsonProperty("id")]
        [DataMember(Name = "id")]
        public int ID { get; set; }

        /// <summary>Nome do serviço.</summary>
        [Newtonsoft.Json.JsonProperty("name")]
        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>Descrição do serviço.</summary>
        [Newtonsoft.Json.JsonProperty("description")]
        [DataMember(Name = "description")]
        public string Description { get; set; }

        /// <summary>Url do descritor (WADL) do serviço.</summary>
        [Newtonsoft.Json.JsonProperty("descriptor")]
        [DataMember(Name = "descriptor")]
        public string Descriptor { get; set; }

        /// <summary>Tipo do serviço.</summary>
        [Newtonsoft.Json.JsonProperty("type")]
        [DataMember(Name = "type")]
        public string Type { get; set; }
    }
}
