/*
 * Builds a DatePickerRange field. The shared settings go to the base constructor, then the date
 * type, range flag, format, limits, locale and autocomplete flag are set on its ApiField.
 */
using System;

namespace GARMEREL.Lib.Api
{
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema.Attributes.Component", true)]
    public class DatePickerRangeAttribute : BaseFieldAttribute
    {
        public DatePickerRangeAttribute(
            string property,
            string label,
            bool format,
            bool range,
            FieldType type = FieldType.date,            
            string maxValue = "",
            string minValue = "",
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
           : base(ComponentType.DatePickerRange, property, label, quickfilter, required, optional, help, disabled, placeholder, visible, key, showRequired, allowColumnsManager: true)
        {
            Field.Type = type;
            // Range is written only when true, since false is its declared default.
            Field.Range = range;
            // Format is typed object, so this boolean is stored boxed, in the same slot where
            // DatepickerAttribute keeps a format string.
            Field.Format = format;
            Field.MaxValue = maxValue;
            Field.MinValue = minValue;
            Field.Clean = clean;
            Field.Locale = locale;
            Field.NoAutoComplete = noAutoComplete;
        }
    }
}
