using System;
using System.Globalization;

namespace GARMEREL.Lib.Server.FrameHTML
{
    /// <summary>
    /// Utilidades para valores vindos de JSON do FrameHTML.
    /// </summary>
    public static class SOLRITRAJsonUtils
    {
        #region Metodos

        /// <summary>
        /// Converte um valor lido do JSON (string, long, decimal, bool...) para o tipo de uma coluna.
        /// Null, DBNull e texto vazio (para tipos que não são string) viram DBNull.
        /// </summary>
        /// <param name="value">Valor lido do JSON</param>
        /// <param name="type">Tipo de destino</param>
        public static object Convert(object value, Type type)
        {
            if (value == null || value == DBNull.Value)
                return DBNull.Value;

            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsInstanceOfType(value))
                return value;

            string text = value as string;
            if (text != null)
            {
                if (text.Trim().Length == 0)
                    return DBNull.Value;
                if (target == typeof(DateTime))
                    return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                if (target == typeof(Guid))
                    return new Guid(text);
                if (target == typeof(TimeSpan))
                    return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
                if (target == typeof(byte[]))
                    return System.Convert.FromBase64String(text);
            }

            return System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
