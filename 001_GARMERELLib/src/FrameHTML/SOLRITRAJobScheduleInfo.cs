using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace GARMEREL.Lib.FrameHTML
{
    public class SOLRITRAJobScheduleInfo
    {
        /// <summary>
        /// Tipo de execução do processo.
        /// DATE – Executar em uma data específica.
        /// TODAY - Executar hoje.
        /// </summary>
        [DefaultValue(TypeOptions.TODAY), JsonProperty(PropertyName = "type", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Type { get; set; }

        /// <summary>
        /// Indica se a execução do processo deve ser síncrona.
        /// </summary>
        [DefaultValue(false), JsonProperty(PropertyName = "sync", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool Sync { get; set; }

        /// <summary>
        /// Data da execução. Considerada quando “Type = DATE”.
        /// </summary>
        [DefaultValue(null), JsonProperty(PropertyName = "date", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? Date { get; set; }

        /// <summary>
        /// Hora da execução. Considerada quando “Type = DATE”
        /// </summary>
        [DefaultValue(null), JsonProperty(PropertyName = "time", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Time { get; set; }

        /// <summary>
        /// Indica se repete ou não a execução do processo.
        /// </summary>
        [DefaultValue(false), JsonProperty(PropertyName = "repeat", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool Repeat { get; set; }

        /// <summary>
        /// Padrão de repetição.
        /// D - Diariamente
        /// W - Semanalmente
        /// M - Mensalmente
        /// </summary>
        [DefaultValue(RepeatTypeOptions.DAILY), JsonProperty(PropertyName = "repeatType", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string RepeatType { get; set; }

        /// <summary>
        /// Hora da repetição.
        /// </summary>
        [DefaultValue(null), JsonProperty(PropertyName = "repeatTime", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string RepeatTime { get; set; }

        /// <summary>
        /// Informa a frequência da repetição em dias, semanas ou meses.
        /// </summary>
        [DefaultValue(1), JsonProperty(PropertyName = "repeatCycle", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int RepeatCycle { get; set; }

        /// <summary>
        /// Fim da repetição.
        /// FOREVER - Sempre
        /// DATE – Em uma data específica.
        /// </summary>
        [DefaultValue(RepeatFinishOptions.FOREVER), JsonProperty(PropertyName = "repeatFinish", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string RepeatFinish { get; set; }

        /// <summary>
        /// Data que deve terminar a repetição. Processada quando “RepeatFinish = DATE”.
        /// </summary>
        [DefaultValue(null), JsonProperty(PropertyName = "repeatFinishDate", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? RepeatFinishDate { get; set; }

        /// <summary>
        /// Padrão de repetição de um processo.
        /// Processado quando “RepeatType = W”
        /// </summary>
        [JsonProperty(PropertyName = "repeatWeekDays", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public SOLRITRAJobRepeatWeek RepeatWeekPattern { get; set; }

        /// <summary>
        /// Padrão de repetição de um processo.
        /// Processado quando “RepeatType = M”
        /// </summary>
        [JsonProperty(PropertyName = "repeatMonthDay", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public SOLRITRAJobRepeatMonth RepeatMonthPattern { get; set; }

        /// <summary>
        /// Valores possíves para a propriedade <see cref="SOLRITRAJobScheduleInfo.Type"/>
        /// </summary>
        public struct TypeOptions
        {
            /// <summary>
            /// Indica que a execução ocorrerá em uma data específica.
            /// </summary>
            public const string DATE = "DATE";

            /// <summary>
            /// Indica que a execução ocorrerá hoje.
            /// </summary>
            public const string TODAY = "TODAY";
        }

        /// <summary>
        /// Valores possíveis para a propriedade <see cref="SOLRITRAJobScheduleInfo.RepeatType"/>
        /// </summary>
        public struct RepeatTypeOptions
        {
            /// <summary>
            /// Indica que a repetição será diária.
            /// </summary>
            public const string DAILY = "D";

            /// <summary>
            /// Indica que a repetição será semanal.
            /// </summary>
            public const string WEEKLY = "W";

            /// <summary>
            /// Indica que a repetição será mensal.
            /// </summary>
            public const string MONTHLY = "M";
        }

        /// <summary>
        /// Valores possíves para a propriedade <see cref="SOLRITRAJobScheduleInfo.RepeatFinish"/>
        /// </summary>
        public struct RepeatFinishOptions
        {
            /// <summary>
            /// Indica que a repetição pode ocorrer infinitamente.
            /// </summary>
            public const string FOREVER = "FOREVER";

            /// <summary>
            /// Indica que a repetição deve terminar na data informada em <see cref="RepeatFinishDate"/>.
            /// </summary>
            public const string DATE = "DATE";
        }
    }
}
