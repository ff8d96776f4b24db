using System;
using System.Reflection;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Descrição dos itens de enumeração a partir dos recursos.
    /// </summary>
    public static class SOLRITRAEnumResource
    {
        /// <summary>
        /// Retorna a descrição do item: o recurso indicado pelo <see cref="SOLRITRAEnumItemAttribute"/> do item
        /// ou, sem ele, o nome do item.
        /// </summary>
        public static string GetEnumStringResource(Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString(), BindingFlags.Public | BindingFlags.Static);
            SOLRITRAEnumItemAttribute attribute = field == null ? null : field.GetCustomAttribute<SOLRITRAEnumItemAttribute>();
            if (attribute == null || attribute.ResourceType == null || string.IsNullOrEmpty(attribute.ResourceName))
                return value.ToString();

            PropertyInfo property = attribute.ResourceType.GetProperty(attribute.ResourceName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            return property == null ? value.ToString() : Convert.ToString(property.GetValue(null, null));
        }
    }
}
