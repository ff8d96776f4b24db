/*
 * Records a Type and an EnumKeyReturnType for a property, defaulting to EnumValueAsInteger. Both
 * are read-only after construction, and the inherited ApiField stays empty.
 */
using System;

namespace GARMEREL.Lib.Api
{
    [Obsolete("Movido para o namespace SmartMetadataTools.Schema.Attributes.Common", true)]
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class EnumOptionsAttribute : BaseFieldAttribute
    {
        public EnumOptionsAttribute(Type enumType, EnumKeyReturnType enumKeyReturnType = EnumKeyReturnType.EnumValueAsInteger)
        {
            EnumType = enumType;
            EnumKeyReturnType = enumKeyReturnType;
        }

        public Type EnumType { get; }
        public EnumKeyReturnType EnumKeyReturnType { get; }
    }
}
