/*
 * Builds a DatePicker field. The shared settings go to the base constructor, then the date type,
 * format, value limits, locale and autocomplete flag are set on its ApiField.
 */
using System;

namespace GARMEREL.Lib.Api
{
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema.Attributes.Component", true)]
    public class DatepickerAttribute : BaseFieldAttribute
    {
        public DatepickerAttribute(
            string property,
            string label,
            string format = "dd/MM/yyyy",
            FieldType type = FieldType.date,
            string maxValue = null,
            string minValue = null,
            bool clean = false,
            string locale = "",
            bool noAutoComplete = false,
            bool quickfilter = false,
            bool required = false,
            bool optional = false,
            string help = "",
            bool disabled = false,
            string placeholder = "",
            bool visible = true,
            bool key = false,
            bool showRequired = false)
            : base(ComponentType.DatePicker, property, label, quickfilter, required, optional, help, disabled, placeholder, visible, key, showRequired, allowColumnsManager: true)
        {
            Field.Type = type;
            // The default format string "dd/MM/yyyy" is stored in the object-typed Format.
            Field.Format = format;
            // The limits default to null here, unlike the "" that DatePickerRangeAttribute passes.
            Field.MaxValue = maxValue;
            Field.MinValue = minValue;
            Field.Clean = clean;
            // An empty locale equals Locale's declared default and is left out of the JSON.
            Field.Locale = locale;
            Field.NoAutoComplete = noAutoComplete;
        }
    }
}
