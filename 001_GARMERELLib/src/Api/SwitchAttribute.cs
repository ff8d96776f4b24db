/*
 * Obsolete switch attribute, compile error on use, that builds a ComponentType.Switch field whose
 * type is fixed to boolean.
 */
using System;

namespace GARMEREL.Lib.Api
{
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema.Attributes.Component", true)]
    public class SwitchAttribute : BaseFieldAttribute
    {
        /// <summary>
        /// booleanFalse and booleanTrue have no defaults, so both state strings must always be
        /// passed; they are stored unchanged.
        /// </summary>
        public SwitchAttribute(string property,
            string label,
            string booleanFalse,
            string booleanTrue,
            bool quickfilter = false,
            bool required = false,
            bool optional = false,
            string help = null,
            bool disabled = false,
            string placeholder = null,
            bool visible = true,
            bool key = false,
            bool showRequired = false) : base(ComponentType.Switch, property, label, quickfilter, required, optional, help, disabled, placeholder, visible, key, showRequired)
        {
            Field.Type = FieldType.boolean;
            Field.BooleanFalse = booleanFalse;
            Field.BooleanTrue = booleanTrue;
        }
    }
}
