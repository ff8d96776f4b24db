/*
 * Describes one schema field for JSON output with Newtonsoft, adding input, option, validation and
 * lookup settings to the layout and grid settings inherited from BaseField. The field attributes
 * each fill one instance through their constructors. Members tagged with
 * DefaultValueHandling.Ignore are left out of the JSON when they equal their declared default, so
 * a field emits only the settings that differ. The other members follow the serializer's own
 * settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;

namespace GARMEREL.Lib.Api
{
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema", true)]
    public class ApiField : BaseField
    {
        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? QuickFilter { get; set; }

        /// <summary>
        /// Typed object, so whatever shape is assigned is serialized as it stands.
        /// </summary>
        public object Columns { get; set; }

        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? Required { get; set; }

        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? Optional { get; set; }

        public object Options { get; set; }

        public bool? OptionsMulti { get; set; }

        public string OptionsService { get; set; }

        public string FilterService { get; set; }

        public string SearchService { get; set; }

        [DefaultValue(""), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Mask { get; set; }

        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? MaskFormatModel { get; set; }

        [DefaultValue(""), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Icon { get; set; }

        public int? DecimalsLength { get; set; }

        public int? ThousandMaxlength { get; set; }

        public string Pattern { get; set; }

        /// <summary>
        /// -1 is the declared default, so a value of -1 is left out of the JSON while 0 is written.
        /// </summary>
        [DefaultValue(-1), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? MinLength { get; set; }

        [DefaultValue(-1), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? MaxLength { get; set; }

        /// <summary>
        /// Empty text equals the declared default and is omitted; ComboAttribute and the date
        /// attributes pass "" for help and placeholder by default, which drops both from the
        /// output.
        /// </summary>
        [DefaultValue(""), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Help { get; set; }

        public string BooleanTrue { get; set; }

        public string BooleanFalse { get; set; }

        public string MaxValue { get; set; }

        public string MinValue { get; set; }

        public int? Rows { get; set; }

        public bool? Secret { get; set; }

        public string ErrorMessage { get; set; }

        /// <summary>
        /// Typed object: DatepickerAttribute stores a format string here and
        /// DatePickerRangeAttribute a boolean.
        /// </summary>
        public object Format { get; set; }

        public string FieldLabel { get; set; }

        public string FieldValue { get; set; }

        [DefaultValue(""), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Placeholder { get; set; }

        /// <summary>
        /// Non-nullable, so a new field starts at false and Range is emitted only once set to true.
        /// </summary>
        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool Range { get; set; }

        /// <summary>
        /// Filled by BaseFieldAttribute.AddLayout, which stores the caller's list itself.
        /// </summary>
        public IList<BaseField> LayoutDefinition { get; set; }

        [DefaultValue(""), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ForceOptionsComponentType { get; set; }

        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? Clean { get; set; }

        [DefaultValue(""), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Locale { get; set; }

        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? NoAutoComplete { get; set; }

        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? UpperCase { get; set; }

        [DefaultValue(""), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string SearchServiceFilter { get; set; }

        /// <summary>
        /// Set by every BaseFieldAttribute constructor that takes arguments; written only when
        /// true.
        /// </summary>
        [DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool ShowRequired { get; set; }

        /// <summary>
        /// No DefaultValue is declared, so the type's default, null, is what gets omitted; an empty
        /// list is still written.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IList<BaseField> AdvancedFilters { get; set; }
    }
}
