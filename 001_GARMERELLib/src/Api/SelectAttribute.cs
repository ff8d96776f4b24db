/*
 * Obsolete select attribute, compile error on use, that builds a ComponentType.Select field from
 * the given options.
 */
using System;

namespace GARMEREL.Lib.Api
{
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema.Attributes.Component", true)]
    public class SelectAttribute : BaseFieldAttribute
    {
        public SelectAttribute(string property,
            string label,
            object options = null,
            bool quickfilter = false,
            bool required = false,
            bool optional = false,
            string help = null,
            bool disabled = false,
            string placeholder = null,
            bool visible = true,
            bool key = false,
            bool showRequired = false) : base(ComponentType.Select, property, label, quickfilter, required, optional, help, disabled, placeholder, visible, key, showRequired)
        {
            Field.Options = options;
            // This fixed string is what distinguishes the field from RadioGroupAttribute, which
            // writes the same Options property; options is typed object and stored as given.
            Field.ForceOptionsComponentType = "select";
        }
    }
}
