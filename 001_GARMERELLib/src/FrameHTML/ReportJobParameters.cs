using Newtonsoft.Json;
using System.Collections.Generic;

namespace GARMEREL.Lib.FrameHTML
{
    public class SOLRITRAReportParameter
    {
        /// <summary>
        /// Nome do paramêtro do relatório
        /// </summary>
        [JsonProperty(PropertyName = "name", Required = Required.Always)]
        public string Name { get; set; }

        /// <summary>
        /// Valor do paramêtro.
        /// </summary>
        [JsonProperty(PropertyName = "value", Required = Required.AllowNull)]
        public object Value { get; set; }
    }

    public sealed class SOLRITRAReportJobParameter : SOLRITRAJobParameter
    {
        /// <summary>
        /// Código da Coligada à qual o relatório pertence.
        /// </summary>
        [JsonProperty(PropertyName = "codColigada", Required = Required.Always)]
        public int CodColigada { get; set; }

        /// <summary>
        /// Código do relatório
        /// </summary>
        [JsonProperty(PropertyName = "id", Required = Required.Always)]
        public int Id { get; set; }

        /// <summary>
        /// Parâmetros do relatório.
        /// </summary>
        [JsonProperty(PropertyName = "parameters")]
        public IEnumerable<SOLRITRAReportParameter> Parameters { get; set; }
    }
}
