/*
 * Obsolete multi-select attribute, compile error on use, that builds a ComponentType.MultiSelect
 * field and always turns OptionsMulti on.
 */
using System;

namespace GARMEREL.Lib.Api
{
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema.Attributes.Component", true)]
    public class MultiSelectAttribute : BaseFieldAttribute
    {
        /// <summary>
        /// Options can be given inline through options or by service name through optionsService.
        /// fieldValue and fieldLabel default to the strings value and label and are copied to the
        /// field unchanged.
        /// </summary>
        public MultiSelectAttribute(string property, 
            string label,
            object options = null,
            string optionsService = "",
            string fieldValue = "value",
            string fieldLabel = "label",
            bool quickfilter = false,
            bool required = false,
            bool optional = false,
            string help = "",
            bool disabled = false,
            string placeholder = "",
            bool visible = true,
            bool key = false,
            bool showRequired = false) : base(ComponentType.MultiSelect, property, label, quickfilter, required, optional, help, disabled, placeholder, visible, key, showRequired)
        {
            Field.OptionsMulti = true;
            Field.Options = options;
            Field.OptionsService = optionsService;
            Field.FieldValue = fieldValue;
            Field.FieldLabel = fieldLabel;
        }
    }
}
