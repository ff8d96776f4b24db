/*
 * Obsolete radio group attribute, compile error on use, that builds a ComponentType.RadioGroup
 * field from options and columns.
 */
using System;

namespace GARMEREL.Lib.Api
{
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema.Attributes.Component", true)]
    public class RadioGroupAttribute : BaseFieldAttribute
    {
        public RadioGroupAttribute(string property,
            string label,
            object options = null,
            object columns = null,
            bool quickfilter = false,
            bool required = false,
            bool optional = false,
            string help = null,
            bool disabled = false,
            string placeholder = null,
            bool visible = true,
            bool key = false,
            bool showRequired = false) : base(ComponentType.RadioGroup, property, label, quickfilter, required, optional, help, disabled, placeholder, visible, key, showRequired)
        {
            Field.Columns = columns;
            Field.Options = options;
            // SelectAttribute fills the same Options property, so this fixed string is what tells
            // the two apart on the field. columns is typed object and copied as given.
            Field.ForceOptionsComponentType = "radioGroup";
        }
    }
}
