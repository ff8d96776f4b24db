using Newtonsoft.Json;
using System.ComponentModel;

namespace GARMEREL.Lib.FrameHTML
{
    /// <summary>
    /// Contém as informações de execução de um processo.
    /// </summary>
    public class SOLRITRAJobExecutionInfo<T> where T : SOLRITRAJobParameter
    {
        /// <summary>
        /// Indica se deve publicar notificação no Fluig.
        /// </summary>
        [DefaultValue(false), JsonProperty(PropertyName = "notify", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool Notify { get; set; }

        /// <summary>
        /// Indica se deve notificar por email.
        /// </summary>
        [DefaultValue(false), JsonProperty(PropertyName = "notifyEmail", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool NotifyEmail { get; set; }

        /// <summary>
        /// A lista de dedtinatários que deverão receber o email de notificação do resultado da execução do processo.
        /// Os emails são separados com vírgula.
        /// </summary>
        [DefaultValue(null), JsonProperty(PropertyName = "notifyEmailList", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string NotifyEmailList { get; set; }

        /// <summary>
        /// Caminho onde o arquivo será gravado.
        /// </summary>
        [DefaultValue(null), JsonProperty(PropertyName = "path", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Path { get; set; }

        /// <summary>
        /// Nome do arquivo que será gravado.
        /// Se não informado será gerado um nome padrão.
        /// </summary>
        [DefaultValue(null), JsonProperty(PropertyName = "filename", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string FileName { get; set; }

        /// <summary>
        /// Informações de agendamento.
        /// </summary>
        [JsonProperty("schedule")]
        public SOLRITRAJobScheduleInfo Schedule { get; set; }

        /// <summary>
        /// Parâmetros que serão utilizados na execução do processo.
        /// </summary>
        [JsonProperty("parameters")]
        public T Parameters { get; set; }
    }
}
