using System;
using System.Globalization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Conversões tolerantes de valores vindos do banco de dados, de parâmetros e de claims.
    /// </summary>
    /// <remarks>
    /// Nulo, <see cref="DBNull"/> ou um valor que não pode ser convertido resultam no valor padrão
    /// informado (ou no padrão do tipo, nas formas sem valor padrão).
    /// Booleanos aceitam os códigos gravados no banco: "T"/"F", "S"/"N", "1"/"0" e "true"/"false".
    /// </remarks>
    public static class SOLRITRAConvert
    {
        #region Nulos

        /// <summary>Indica se o valor não é nulo nem <see cref="DBNull"/>.</summary>
        public static bool IsNotNull(object value)
        {
            return !IsNullValue(value);
        }

        #endregion

        #region String

        /// <summary>Converte para string; nulo ou <see cref="DBNull"/> resultam em string vazia.</summary>
        public static string ToString(object value)
        {
            return ToString(value, string.Empty);
        }

        /// <summary>Converte para string; nulo ou <see cref="DBNull"/> resultam em <paramref name="defaultValue"/>.</summary>
        public static string ToString(object value, string defaultValue)
        {
            if (IsNullValue(value))
                return defaultValue;

            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        #endregion

        #region Números

        /// <summary>Converte para Int32; retorna 0 quando o valor é nulo ou não pode ser convertido.</summary>
        public static int ToInt32(object value)
        {
            return ToInt32(value, 0);
        }

        /// <summary>Converte para Int32; retorna <paramref name="defaultValue"/> quando o valor é nulo ou não pode ser convertido.</summary>
        public static int ToInt32(object value, int defaultValue)
        {
            object result;
            return TryConvert(value, typeof(int), CultureInfo.CurrentCulture, out result) ? (int)result : defaultValue;
        }

        /// <summary>Converte para Int32 anulável; retorna nulo quando o valor é nulo ou não pode ser convertido.</summary>
        public static int? ToNullableInt32(object value)
        {
            object result;
            return TryConvert(value, typeof(int), CultureInfo.CurrentCulture, out result) ? (int?)(int)result : null;
        }

        /// <summary>Converte para Int16; retorna 0 quando o valor é nulo ou não pode ser convertido.</summary>
        public static short ToInt16(object value)
        {
            return ToInt16(value, 0);
        }

        /// <summary>Converte para Int16; retorna <paramref name="defaultValue"/> quando o valor é nulo ou não pode ser convertido.</summary>
        public static short ToInt16(object value, short defaultValue)
        {
            object result;
            return TryConvert(value, typeof(short), CultureInfo.CurrentCulture, out result) ? (short)result : defaultValue;
        }

        /// <summary>Converte para Decimal; retorna <paramref name="defaultValue"/> quando o valor é nulo ou não pode ser convertido.</summary>
        public static decimal ToDecimal(object value, decimal defaultValue)
        {
            object result;
            return TryConvert(value, typeof(decimal), CultureInfo.CurrentCulture, out result) ? (decimal)result : defaultValue;
        }

        /// <summary>Converte para Double; retorna 0 quando o valor é nulo ou não pode ser convertido.</summary>
        public static double ToDouble(object value)
        {
            object result;
            return TryConvert(value, typeof(double), CultureInfo.CurrentCulture, out result) ? (double)result : 0d;
        }

        #endregion

        #region Booleanos

        /// <summary>Converte para Boolean; retorna false quando o valor é nulo ou não é reconhecido.</summary>
        public static bool ToBoolean(object value)
        {
            return ToBoolean(value, false);
        }

        /// <summary>Converte para Boolean; retorna <paramref name="defaultValue"/> quando o valor é nulo ou não é reconhecido.</summary>
        public static bool ToBoolean(object value, bool defaultValue)
        {
            bool result;
            return TryToBoolean(value, out result) ? result : defaultValue;
        }

        /// <summary>Converte para Boolean anulável; retorna nulo quando o valor é nulo ou não é reconhecido.</summary>
        public static bool? ToNullableBoolean(object value)
        {
            bool result;
            return TryToBoolean(value, out result) ? (bool?)result : null;
        }

        #endregion

        #region Datas

        /// <summary>Converte para DateTime; retorna <see cref="DateTime.MinValue"/> quando o valor é nulo ou não pode ser convertido.</summary>
        public static DateTime ToDateTime(object value)
        {
            return ToDateTime(value, DateTime.MinValue);
        }

        /// <summary>Converte para DateTime; retorna <paramref name="defaultValue"/> quando o valor é nulo ou não pode ser convertido.</summary>
        public static DateTime ToDateTime(object value, DateTime defaultValue)
        {
            object result;
            return TryConvert(value, typeof(DateTime), CultureInfo.CurrentCulture, out result) ? (DateTime)result : defaultValue;
        }

        #endregion

        #region Tipos

        /// <summary>
        /// Converte o valor para o tipo informado (por exemplo o DataType de uma coluna).
        /// </summary>
        /// <returns>O valor convertido, ou <see cref="DBNull.Value"/> quando o valor é nulo ou não pode ser convertido.</returns>
        public static object ToType(Type type, object value)
        {
            object result;
            return TryConvert(value, type, CultureInfo.CurrentCulture, out result) ? result : DBNull.Value;
        }

        /// <summary>
        /// Converte o valor para <typeparamref name="T"/>, usando a cultura invariante para textos.
        /// </summary>
        /// <remarks>Não sobrecarregar: é obtido por reflexão (GetMethod) no mapeamento do ORM.</remarks>
        /// <param name="value">Valor a converter.</param>
        /// <param name="throwOnError">Se verdadeiro, lança exceção quando o valor não pode ser convertido; senão retorna o padrão de <typeparamref name="T"/>.</param>
        public static T ChangeType<T>(object value, bool throwOnError)
        {
            object result;
            if (TryConvert(value, typeof(T), CultureInfo.InvariantCulture, out result))
                return (T)result;

            bool acceptsNull = !typeof(T).IsValueType || Nullable.GetUnderlyingType(typeof(T)) != null;
            if (throwOnError && !(IsNullValue(value) && acceptsNull))
                throw new InvalidCastException(string.Format("Não foi possível converter o valor '{0}' para o tipo {1}.", value, typeof(T).Name));

            return default(T);
        }

        /// <summary>
        /// Converte um texto (nome do item, sem diferenciar maiúsculas, ou seu valor numérico) para a enumeração <typeparamref name="T"/>.
        /// </summary>
        /// <remarks>Não sobrecarregar: é obtido por reflexão (GetMethod) no mapeamento do ORM.</remarks>
        /// <exception cref="ArgumentException">O texto não corresponde a um item da enumeração.</exception>
        public static T ToEnum<T>(string value) where T : struct
        {
            object result;
            if (TryToEnum(value, typeof(T), out result))
                return (T)result;

            throw new ArgumentException(string.Format("O valor '{0}' não é válido para a enumeração {1}.", value, typeof(T).Name), "value");
        }

        #endregion

        #region Métodos privados

        private static bool IsNullValue(object value)
        {
            return value == null || value is DBNull;
        }

        private static bool TryConvert(object value, Type type, IFormatProvider provider, out object result)
        {
            result = null;
            if (IsNullValue(value))
                return false;

            Type target = Nullable.GetUnderlyingType(type) ?? type;

            if (target.IsInstanceOfType(value))
            {
                result = value;
                return true;
            }

            if (target == typeof(string))
            {
                result = Convert.ToString(value, provider);
                return true;
            }

            if (target == typeof(bool))
            {
                bool boolValue;
                if (!TryToBoolean(value, out boolValue))
                    return false;
                result = boolValue;
                return true;
            }

            if (target.IsEnum)
                return TryToEnum(value, target, out result);

            string text = value as string;
            if (text != null)
            {
                text = text.Trim();
                if (text.Length == 0)
                    return false;

                if (target == typeof(Guid))
                {
                    Guid guid;
                    if (!Guid.TryParse(text, out guid))
                        return false;
                    result = guid;
                    return true;
                }
                value = text;
            }

            if (!(value is IConvertible) || !typeof(IConvertible).IsAssignableFrom(target))
                return false;

            try
            {
                result = Convert.ChangeType(value, target, provider);
                return true;
            }
            catch (FormatException)
            {
            }
            catch (InvalidCastException)
            {
            }
            catch (OverflowException)
            {
            }
            return false;
        }

        private static bool TryToBoolean(object value, out bool result)
        {
            result = false;
            if (IsNullValue(value))
                return false;

            if (value is bool)
            {
                result = (bool)value;
                return true;
            }

            if (value is string || value is char)
            {
                switch (Convert.ToString(value, CultureInfo.InvariantCulture).Trim().ToUpperInvariant())
                {
                    case "T":
                    case "S":
                    case "1":
                    case "TRUE":
                        result = true;
                        return true;
                    case "F":
                    case "N":
                    case "0":
                    case "FALSE":
                        result = false;
                        return true;
                }
                return false;
            }

            // Números: diferente de zero é verdadeiro
            if (value is IConvertible)
            {
                try
                {
                    result = Convert.ToDecimal(value, CultureInfo.InvariantCulture) != 0M;
                    return true;
                }
                catch (InvalidCastException)
                {
                }
                catch (OverflowException)
                {
                }
            }
            return false;
        }

        private static bool TryToEnum(object value, Type enumType, out object result)
        {
            result = null;
            if (IsNullValue(value))
                return false;

            if (enumType.IsInstanceOfType(value))
            {
                result = value;
                return true;
            }

            string text = value as string;
            if (text != null)
            {
                text = text.Trim();
                if (text.Length == 0)
                    return false;
                try
                {
                    result = Enum.Parse(enumType, text, true);
                    return true;
                }
                catch (ArgumentException)
                {
                    return false;
                }
                catch (OverflowException)
                {
                    return false;
                }
            }

            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    result = Enum.ToObject(enumType, value);
                    return true;
            }
            return false;
        }

        #endregion
    }
}
