/*
 * Holds one service's name, status and message. JSON writes them in that order, with Status as its
 * enum name rather than a number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using GARMEREL.Lib.Interfaces.ORM;

namespace GARMEREL.Lib.Server.HotReload.Domain.Model
{
    public class ServiceInfoModel : IRMSORMDataModel
    {
        [JsonProperty(Order = 0)]
        public string Name { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty(Order = 1)]
        public ServiceStatus Status { get; set; }

        [JsonProperty(Order = 2)]
        public string Message { get; set; }
    }
}
