using GARMEREL.Lib.KVStorage.Serialization;
using System;
using System.Data;
using System.Globalization;
using System.Text;

namespace GARMEREL.Lib.KVStorage
{
    /// <summary>
    /// Valor guardado no KVStorage.
    /// Internamente é nulo, um inteiro (long), um número fracionário (double), um texto ou um array de bytes;
    /// os demais tipos são convertidos para uma dessas formas. Um valor que volta do storage como bytes ou texto
    /// pode ser lido em qualquer das formas.
    /// </summary>
    [Serializable]
    public struct KVSValue
    {
        #region Campos
        /// <summary>
        /// Valor nulo (chave inexistente).
        /// </summary>
        public static readonly KVSValue Null = new KVSValue(null);

        private readonly object _value;
        #endregion

        #region Construtores
        private KVSValue(object value)
        {
            _value = value;
        }
        #endregion

        #region Propriedades
        /// <summary>
        /// Indica se o valor é nulo.
        /// </summary>
        public bool IsNull
        {
            get { return _value == null; }
        }

        /// <summary>
        /// O valor guardado, com os bytes lidos como texto UTF-8.
        /// </summary>
        private object Scalar
        {
            get
            {
                byte[] bytes = _value as byte[];
                return bytes != null ? Encoding.UTF8.GetString(bytes) : _value;
            }
        }
        #endregion

        #region Conversões para KVSValue
        public static implicit operator KVSValue(string value)
        {
            return new KVSValue(value);
        }

        public static implicit operator KVSValue(byte[] value)
        {
            return new KVSValue(value);
        }

        public static implicit operator KVSValue(long value)
        {
            return new KVSValue(value);
        }

        public static implicit operator KVSValue(double value)
        {
            return new KVSValue(value);
        }

        /// <summary>
        /// Booleanos são guardados como 1 ou 0.
        /// </summary>
        public static implicit operator KVSValue(bool value)
        {
            return new KVSValue(value ? 1L : 0L);
        }

        /// <summary>
        /// Datas são guardadas como texto no formato de ida e volta ("o"), que preserva o Kind.
        /// </summary>
        public static implicit operator KVSValue(DateTime value)
        {
            return new KVSValue(value.ToString("o", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Tabelas são guardadas como XML com o schema.
        /// </summary>
        public static implicit operator KVSValue(DataTable value)
        {
            return new KVSValue(SerializationHelper.SerializeTable(value));
        }

        /// <summary>
        /// DataSets são guardados como XML com o schema.
        /// </summary>
        public static implicit operator KVSValue(DataSet value)
        {
            return new KVSValue(SerializationHelper.SerializeDataSet(value));
        }
        #endregion

        #region Conversões de KVSValue
        public static explicit operator string(KVSValue value)
        {
            object scalar = value.Scalar;
            if (scalar == null)
                return null;
            if (scalar is double)
                return ((double)scalar).ToString("R", CultureInfo.InvariantCulture);
            return Convert.ToString(scalar, CultureInfo.InvariantCulture);
        }

        public static explicit operator byte[](KVSValue value)
        {
            if (value.IsNull)
                return null;
            byte[] bytes = value._value as byte[];
            return bytes ?? Encoding.UTF8.GetBytes((string)value);
        }

        public static explicit operator long(KVSValue value)
        {
            return value.IsNull ? 0L : Convert.ToInt64(value.Scalar, CultureInfo.InvariantCulture);
        }

        public static explicit operator int(KVSValue value)
        {
            return value.IsNull ? 0 : Convert.ToInt32(value.Scalar, CultureInfo.InvariantCulture);
        }

        public static explicit operator double(KVSValue value)
        {
            return value.IsNull ? 0d : Convert.ToDouble(value.Scalar, CultureInfo.InvariantCulture);
        }

        public static explicit operator bool(KVSValue value)
        {
            if (value.IsNull)
                return false;

            object scalar = value.Scalar;
            bool result;
            if (scalar is string && bool.TryParse((string)scalar, out result))
                return result;
            return Convert.ToInt64(scalar, CultureInfo.InvariantCulture) != 0;
        }

        public static explicit operator DateTime(KVSValue value)
        {
            if (value.IsNull)
                return default(DateTime);
            return DateTime.Parse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        public static explicit operator DataTable(KVSValue value)
        {
            return SerializationHelper.DeserializeTable((string)value);
        }

        public static explicit operator DataSet(KVSValue value)
        {
            return SerializationHelper.DeserializeDataSet((string)value);
        }
        #endregion
    }
}
