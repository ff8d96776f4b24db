using Newtonsoft.Json;
using System.ComponentModel;

namespace GARMEREL.Lib.FrameHTML
{
    public class SOLRITRAJobRepeatMonth
    {
        /// <summary>
        /// Indica o dia do mês em que deve ser executado o processo.
        /// Obs.: Quando "Last = true" não é considerado.
        /// </summary>
        [DefaultValue(1), JsonProperty(PropertyName = "day", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int Day { get; set; }

        /// <summary>
        /// Indica se deve ser executado no último dia do mês.
        /// </summary>
        [DefaultValue(false), JsonProperty(PropertyName = "last", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool Last { get; set; }
    }
}
