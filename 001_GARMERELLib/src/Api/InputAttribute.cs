/*
 * Text input attribute, obsolete with a warning only. It forwards the common field settings to
 * BaseFieldAttribute as ComponentType.Input. It then stores the text-specific options: icon, mask,
 * pattern with its error message, length bounds and input flags.
 */
using System;

namespace GARMEREL.Lib.Api
{
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema.Attributes.Component")]
    public class InputAttribute : BaseFieldAttribute
    {
        /// <summary>
        /// minLength and maxLength default to -1 and are copied unchanged, so -1 reaches the field
        /// whenever a bound is not given. mask, pattern, icon and divider default to null rather
        /// than empty strings.
        /// </summary>
        public InputAttribute(string property,
            string label,
            string mask = null,
            bool maskformatmodel = false,
            string pattern = null,
            string errorMessage = null,
            string icon = null,
            int minLength = -1,
            int maxLength = -1,
            string divider = null,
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
            bool showRequired = false) : base(ComponentType.Input, property, label, quickfilter, required, optional, help, disabled, placeholder, visible, key, showRequired)
        {
            // The type is fixed to string whatever the arguments are.
            Field.Type = FieldType.@string;
            Field.Icon = icon;
            Field.Mask = mask;
            Field.MaskFormatModel = maskformatmodel;
            Field.Pattern = pattern;
            Field.ErrorMessage = errorMessage;
            Field.Divider = divider;
            Field.MinLength = minLength;
            Field.MaxLength = maxLength;
            Field.Clean = clean;
            Field.NoAutoComplete = noAutoComplete;
            Field.UpperCase = upperCase;
        }
    }
}
