/*
 * Base of the field attributes. Each instance owns one ApiField that its constructor fills, and
 * subclasses then set the settings specific to their component. The parameterless constructor
 * leaves an empty field for marker and reference attributes.
 */
using System;
using System.Collections.Generic;

namespace GARMEREL.Lib.Api
{
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema.Attributes.Common", true)]
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class BaseFieldAttribute : Attribute
    {
        public ApiField Field { get; set; }
        public BaseFieldAttribute()
        {
            // Field has no initializer, so it is null here and a fresh ApiField is always created;
            // subclass constructors that write to Field rely on this.
            Field = Field ?? new ApiField();
        }

        public BaseFieldAttribute(ComponentType componentType, string property, string label, bool quickfilter = false, bool required = false, bool optional = false, string help = null, bool disabled = false, string placeholder = null, bool visible = true, bool key = false, bool showRequired = false, bool allowColumnsManager = true)
        {
            Field = new ApiField();

            Field.ComponentType = componentType;
            Field.Property = property;
            Field.Label = label;
            Field.QuickFilter = quickfilter;
            Field.Required = required;
            Field.Optional = optional;
            Field.Help = help;
            Field.Disabled = disabled;
            Field.Placeholder = placeholder;
            Field.Visible = visible;
            Field.Key = key;
            Field.ShowRequired = showRequired;
            Field.AllowColumnsManager = allowColumnsManager;
        }

        /// <summary>
        /// Método para adicionar campos de layout, caso necessite implementar criação de layouts de campos no schema
        /// </summary>
        /// <param name="layouts"></param>
        public void AddLayout(IList<BaseField> layouts)
        {
            // Stores the caller's list itself and replaces any earlier layouts; later changes to
            // that list show in the field.
            Field.LayoutDefinition = layouts;
        }

        public void SetRefProperty(string refProperty)
        {
            if (Field != null && !string.IsNullOrEmpty(refProperty))
            {
                // Prefixes the path, so refProperty "address" with Property "street" gives
                // "address.street"; each call adds another prefix, and a null or empty refProperty
                // leaves the path unchanged.
                Field.Property = refProperty + "." + Field.Property;
            }
        }
    }
}
