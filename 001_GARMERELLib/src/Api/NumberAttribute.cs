/*
 * Obsolete numeric field attribute, compile error on use. It forwards the shared settings as
 * ComponentType.Number, fixes the field type to number, and stores value bounds, length bounds and
 * input flags.
 */
using System;

namespace GARMEREL.Lib.Api
{
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema.Attributes.Component", true)]
    public class NumberAttribute : BaseFieldAttribute
    {
        /// <summary>
        /// minValue and maxValue are strings, not numbers, and default to null, while the length
        /// bounds default to -1. All are copied to the field without checks, so a minimum above the
        /// maximum is accepted here.
        /// </summary>
        public NumberAttribute(string property,
            string label,
            string minValue = null,
            string maxValue = null,
            int minLength = -1,
            int maxLength = -1,
            string icon = null,
            bool key = false,
            bool clean = false,
            bool noAutoComplete = false,
            bool upperCase = false,
            bool quickfilter = false,
            bool required = false,
            bool optional = false,
            string help = "",
            bool disabled = false,
            string placeholder = "",
            bool visible = true,
            bool showRequired = false) : base(ComponentType.Number, property, label, quickfilter, required, optional, help, disabled, placeholder, visible, key, showRequired)
        {
            Field.Type = FieldType.number;
            Field.MinValue = minValue;
            Field.MaxValue = maxValue;
            Field.MinLength = minLength;
            Field.MaxLength = maxLength;
            Field.Icon = icon;
            Field.Clean = clean;
            Field.NoAutoComplete = noAutoComplete;
            Field.UpperCase = upperCase;
        }
    }
}
