/*
 * Property-only marker attribute that adds nothing to the empty ApiField from its base; it is
 * marked obsolete with error set, so any use fails to compile.
 */
using System;

namespace GARMEREL.Lib.Api
{
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema.Attributes.Common", true)]
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class AdvancedFiltersAttribute : BaseFieldAttribute
    {
        public AdvancedFiltersAttribute()
        {
        }
    }
}
