/*
 * Builds a Combo-type field. The shared settings go to the base constructor, then the option
 * service, the value and label field names, the icon and the clean flag are set on its ApiField.
 */
using System;

namespace GARMEREL.Lib.Api
{
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema.Attributes.Component", true)]
    public class ComboAttribute : BaseFieldAttribute
    {
        public ComboAttribute(
            string property,
            string label,
            string fieldValue,
            string fieldLabel,
            string optionsService,
            string icon = null,
            bool clean = false, 
            bool quickfilter = false,
            bool required = false,
            bool optional = false,
            string help = "",
            bool disabled = false,
            string placeholder = "",
            bool visible = true,
            bool key = false,
            bool showRequired = false)
            : base(ComponentType.Combo, property, label, quickfilter, required, optional, help, disabled, placeholder, visible, key, showRequired, allowColumnsManager: true)
        {
            // help and placeholder default to "", which equals ApiField's declared default, so
            // both are left out of the JSON unless given.
            Field.FieldLabel = fieldLabel;
            Field.FieldValue = fieldValue;
            Field.OptionsService = optionsService;
            Field.Icon = icon;
            Field.Clean = clean;            
        }
    }
}
