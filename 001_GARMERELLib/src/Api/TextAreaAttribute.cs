/*
 * Obsolete multi-line text attribute, compile error on use, that builds a ComponentType.TextArea
 * field with a row count and length bounds.
 */
using System;

namespace GARMEREL.Lib.Api
{
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema.Attributes.Component", true)]
    public class TextAreaAttribute : BaseFieldAttribute
    {
        /// <summary>
        /// rows defaults to 3 and the length bounds to -1. None of them are range checked, so zero
        /// or negative rows pass through unchanged.
        /// </summary>
        public TextAreaAttribute(string property,
            string label,
            int rows = 3,
            int minLength = -1,
            int maxLength = -1,
            bool quickfilter = false,
            bool required = false,
            bool optional = false,
            string help = null,
            bool disabled = false,
            string placeholder = null,
            bool visible = true,
            bool key = false,
            bool showRequired = false) : base(ComponentType.TextArea, property, label, quickfilter, required, optional, help, disabled, placeholder, visible, key, showRequired)
        {
            Field.Rows = rows;
            Field.MaxLength = maxLength;
            Field.MinLength = minLength;
        }
    }
}
