/*
 * Holds one yes/no flag per weekday, each bound to a lowercase JSON key. The scheduler base folds
 * the flags that are set into a single Weekdays value for weekly repeats.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace GARMEREL.Lib.FrameHTML
{
    public class SOLRITRAJobRepeatWeek
    {
        /// <summary>
        /// DefaultValue false together with DefaultValueHandling.Ignore leaves an unset day out of
        /// the serialized JSON, and a missing key reads as false. All seven properties follow this
        /// rule.
        /// </summary>
        [DefaultValue(false), JsonProperty(PropertyName = "sunday", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool Sunday { get; set; }

        [DefaultValue(false), JsonProperty(PropertyName = "monday", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool Monday { get; set; }

        [DefaultValue(false), JsonProperty(PropertyName = "tuesday", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool Tuesday { get; set; }

        [DefaultValue(false), JsonProperty(PropertyName = "wednesday", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool Wednesday { get; set; }

        [DefaultValue(false), JsonProperty(PropertyName = "thursday", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool Thursday { get; set; }

        [DefaultValue(false), JsonProperty(PropertyName = "friday", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool Friday { get; set; }

        [DefaultValue(false), JsonProperty(PropertyName = "saturday", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool Saturday { get; set; }
    }
}
