/*
 * Obsolete password attribute, compile error on use. It forwards the shared settings as
 * ComponentType.Password, marks the field secret, and stores the pattern, error message, length
 * bounds and input flags.
 */
using System;

namespace GARMEREL.Lib.Api
{
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema.Attributes.Component", true)]
    public class PasswordAttribute : BaseFieldAttribute
    {
        /// <summary>
        /// Unlike InputAttribute, help and placeholder default to null here, not to empty strings;
        /// the length bounds default to -1.
        /// </summary>
        public PasswordAttribute(string property,
            string label,
            string pattern = null,
            string errorMessage = null,
            int minLength = -1,
            int maxLength = -1,
            bool clean = false,
            bool noAutoComplete = false,
            bool upperCase = false,
            bool quickfilter = false,
            bool required = false,
            bool optional = false,
            string help = null,
            bool disabled = false,
            string placeholder = null,
            bool visible = true,
            bool key = false,
            bool showRequired = false) : base(ComponentType.Password, property, label, quickfilter, required, optional, help, disabled, placeholder, visible, key, showRequired)
        {
            // Secret is set unconditionally, and no argument can turn it off.
            Field.Secret = true;
            Field.Pattern = pattern;
            Field.ErrorMessage = errorMessage;
            Field.MinLength = minLength;
            Field.MaxLength = maxLength;
            Field.Clean = clean;
            Field.NoAutoComplete = noAutoComplete;
            Field.UpperCase = upperCase;
        }
    }
}
