/*
 * Marker attribute for properties, also inherited by overriding properties, that adds nothing to
 * the empty ApiField from its base.
 */
using System;

namespace GARMEREL.Lib.Api
{
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema.Attributes.Common", true)]
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class IgnoreAttribute : BaseFieldAttribute
    {
        public IgnoreAttribute()
        {
        }
    }
}
