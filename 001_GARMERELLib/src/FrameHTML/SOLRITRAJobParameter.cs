using Newtonsoft.Json;

namespace GARMEREL.Lib.FrameHTML
{
    /// <summary>
    /// Contém os parâmetros que devem ser passados para a execução de um processo.
    /// </summary>
    public class SOLRITRAJobParameter
    {
        /// <summary>
        /// Usuário que solicitou a execução do processo.
        /// </summary>
        [JsonProperty(PropertyName = "codUsuario", Required = Required.Always)]
        public string CodUsuario { get; set; }
    }
}
