using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Leitura e gravação de propriedades de objetos (DTOs e entidades do ORM) por nome ou caminho ("Endereco.Cidade").
    /// </summary>
    public static class ReflectionHelper
    {
        private const BindingFlags PropertyFlags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;

        /// <summary>Obtém os valores das propriedades públicas do objeto, indexados pelo nome da propriedade.</summary>
        /// <returns>Dicionário nome/valor; vazio se o objeto for nulo.</returns>
        public static IDictionary<string, object> GetObjectValues(object obj)
        {
            IDictionary<string, object> result = new Dictionary<string, object>();
            if (obj == null)
                return result;

            foreach (PropertyInfo property in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead && property.GetIndexParameters().Length == 0)
                    result[property.Name] = property.GetValue(obj, null);
            }
            return result;
        }

        /// <summary>Obtém o valor da propriedade indicada pelo caminho (nomes separados por ponto).</summary>
        /// <returns>O valor, ou nulo se algum objeto intermediário do caminho for nulo.</returns>
        /// <exception cref="ArgumentException">O caminho contém uma propriedade que não existe.</exception>
        public static object GetProperty(string path, object obj)
        {
            string[] names = path.Split('.');
            object current = obj;
            for (int i = 0; i < names.Length && current != null; i++)
                current = FindProperty(current.GetType(), names[i], path).GetValue(current, null);
            return current;
        }

        /// <summary>
        /// Atribui o valor à propriedade indicada pelo caminho (nomes separados por ponto), convertendo-o para o tipo da propriedade.
        /// Se algum objeto intermediário do caminho for nulo, não há o que atribuir e nada é feito.
        /// </summary>
        /// <exception cref="ArgumentException">O caminho contém uma propriedade que não existe.</exception>
        public static void SetProperty(string path, object obj, object value)
        {
            string[] names = path.Split('.');
            object current = obj;
            for (int i = 0; i < names.Length - 1; i++)
            {
                if (current == null)
                    return;
                current = FindProperty(current.GetType(), names[i], path).GetValue(current, null);
            }
            if (current == null)
                return;

            PropertyInfo property = FindProperty(current.GetType(), names[names.Length - 1], path);
            property.SetValue(current, ConvertTo(value, property.PropertyType), null);
        }

        #region Métodos privados

        private static PropertyInfo FindProperty(Type type, string name, string path)
        {
            PropertyInfo property = type.GetProperty(name, PropertyFlags);
            if (property == null)
                throw new ArgumentException(string.Format("A propriedade '{0}' do caminho '{1}' não existe em {2}.", name, path, type.FullName), "path");
            return property;
        }

        private static object ConvertTo(object value, Type type)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value is DBNull)
                return type.IsValueType && target == type ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            if (target.IsEnum)
                return value is string ? Enum.Parse(target, (string)value, true) : Enum.ToObject(target, value);
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
