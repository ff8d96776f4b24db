using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Utilitários de reflexão: atributos e membros (campos e propriedades públicos) de objetos.
    /// </summary>
    public static class SOLRITRAReflectionUtils
    {
        #region Atributos

        /// <summary>Obtém o atributo <typeparamref name="T"/> de um tipo, campo ou propriedade, considerando herança.</summary>
        /// <returns>O primeiro atributo encontrado ou nulo.</returns>
        public static T GetAtrribute<T>(MemberInfo member) where T : Attribute
        {
            if (member == null)
                return null;

            return Attribute.GetCustomAttributes(member, typeof(T), true).OfType<T>().FirstOrDefault();
        }

        #endregion

        #region Tipos

        /// <summary>Obtém o tipo real de um tipo anulável (<c>int?</c> resulta em <c>int</c>); os demais tipos retornam sem alteração.</summary>
        public static Type GetGenericType(Type type)
        {
            if (type == null)
                return null;

            return Nullable.GetUnderlyingType(type) ?? type;
        }

        #endregion

        #region Membros

        /// <summary>Obtém os campos e propriedades públicos de instância do objeto que podem ser lidos e gravados.</summary>
        public static MemberInfo[] GetMembers(object item)
        {
            return GetTypeMembers(item.GetType());
        }

        /// <summary>Obtém os membros do objeto que são listas (classes genéricas que implementam <see cref="IList"/>).</summary>
        public static MemberInfo[] GetLists(object item)
        {
            return GetMembers(item).Where(m => IsList(GetMemberType(m))).ToArray();
        }

        /// <summary>Obtém o membro do objeto pelo nome (sem diferenciar maiúsculas).</summary>
        /// <returns>O membro encontrado ou nulo.</returns>
        public static MemberInfo GetMemberInfo(object item, string memberName)
        {
            return FindMember(item.GetType(), memberName);
        }

        /// <summary>Obtém os membros do tipo pelos nomes (sem diferenciar maiúsculas), na ordem informada.</summary>
        /// <exception cref="ArgumentException">Algum nome não corresponde a um membro do tipo.</exception>
        public static MemberInfo[] GetMemberInfos(Type type, string[] memberNames)
        {
            MemberInfo[] result = new MemberInfo[memberNames.Length];
            for (int i = 0; i < memberNames.Length; i++)
            {
                result[i] = FindMember(type, memberNames[i]);
                if (result[i] == null)
                    throw new ArgumentException(string.Format("O membro '{0}' não existe em {1}.", memberNames[i], type.FullName), "memberNames");
            }
            return result;
        }

        /// <summary>Obtém o tipo de um campo ou propriedade.</summary>
        public static Type GetMemberType(MemberInfo member)
        {
            FieldInfo field = member as FieldInfo;
            if (field != null)
                return field.FieldType;

            PropertyInfo property = member as PropertyInfo;
            if (property != null)
                return property.PropertyType;

            return null;
        }

        /// <summary>Obtém o valor de um campo ou propriedade do objeto.</summary>
        public static object GetMemberValue(object item, MemberInfo member)
        {
            FieldInfo field = member as FieldInfo;
            if (field != null)
                return field.GetValue(item);

            return ((PropertyInfo)member).GetValue(item, null);
        }

        /// <summary>Atribui o valor a um campo ou propriedade do objeto; nulo em membro de tipo valor atribui o padrão do tipo.</summary>
        public static void SetMemberValue(object item, MemberInfo member, object value)
        {
            Type memberType = GetMemberType(member);
            if (value == null && memberType.IsValueType && Nullable.GetUnderlyingType(memberType) == null)
                value = Activator.CreateInstance(memberType);

            FieldInfo field = member as FieldInfo;
            if (field != null)
                field.SetValue(item, value);
            else
                ((PropertyInfo)member).SetValue(item, value, null);
        }

        /// <summary>Obtém os valores dos membros do objeto, na ordem dos membros.</summary>
        public static object[] GetObjectValues(object item, MemberInfo[] members)
        {
            object[] values = new object[members.Length];
            for (int i = 0; i < members.Length; i++)
                values[i] = GetMemberValue(item, members[i]);
            return values;
        }

        /// <summary>
        /// Compara duas sequências de valores, posição a posição. Valores de tipos diferentes
        /// (por exemplo short e int) são comparados após converter o segundo para o tipo do primeiro.
        /// </summary>
        public static bool CompareValues(object[] values, object[] otherValues)
        {
            if (values == null || otherValues == null)
                return values == otherValues;
            if (values.Length != otherValues.Length)
                return false;

            for (int i = 0; i < values.Length; i++)
                if (!CompareValue(values[i], otherValues[i]))
                    return false;
            return true;
        }

        /// <summary>Obtém o nome da relation (DataRelation) de um membro lista: o próprio nome do membro.</summary>
        public static string GetRelationName(MemberInfo member)
        {
            return member.Name;
        }

        #endregion

        #region Métodos privados

        private static MemberInfo[] GetTypeMembers(Type type)
        {
            return type.GetMembers(BindingFlags.Public | BindingFlags.Instance)
                .Where(IsReadWriteMember)
                .ToArray();
        }

        private static bool IsReadWriteMember(MemberInfo member)
        {
            FieldInfo field = member as FieldInfo;
            if (field != null)
                return !field.IsInitOnly && !field.IsLiteral;

            PropertyInfo property = member as PropertyInfo;
            return property != null && property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0;
        }

        private static MemberInfo FindMember(Type type, string memberName)
        {
            string name = (memberName ?? string.Empty).Trim();
            return GetTypeMembers(type).FirstOrDefault(m => string.Compare(m.Name, name, true) == 0);
        }

        private static bool IsList(Type type)
        {
            return type != null && type.IsClass && !type.IsAbstract && type.IsGenericType && typeof(IList).IsAssignableFrom(type);
        }

        private static bool CompareValue(object value, object other)
        {
            if (value == null || value is DBNull)
                return other == null || other is DBNull;
            if (other == null || other is DBNull)
                return false;
            if (value.Equals(other))
                return true;
            if (value.GetType() == other.GetType() || !(value is IConvertible) || !(other is IConvertible))
                return false;

            try
            {
                Type type = value.GetType();
                object converted = type.IsEnum
                    ? Enum.ToObject(type, other)
                    : Convert.ChangeType(other, type, CultureInfo.InvariantCulture);
                return value.Equals(converted);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException)
            {
                return false;
            }
        }

        #endregion
    }
}
