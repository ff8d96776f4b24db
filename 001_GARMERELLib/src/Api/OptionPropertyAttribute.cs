/*
 * Adds one value-and-label option to a property. Several can be stacked on the same property, each
 * held in Option.
 */
using System;

namespace GARMEREL.Lib.Api
{
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema.Attributes.Common", true)]
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class OptionPropertyAttribute : BaseFieldAttribute
    {
        public OptionPropertyAttribute(object value, string label) => Option = new Option(value, label);


        public Option Option { get; set; }
    }
}
