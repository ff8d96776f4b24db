// Stand-in de DevExpress.Utils.StringExtensions (DevExpress.Utils, DevExpress WinForms), pacote que nenhum
// registro serve. Só o membro que SOLRITRABrokerFile chama: comparação de prefixo com a cultura invariante,
// sem diferenciar maiúsculas de minúsculas.
using System;
using System.Globalization;

namespace DevExpress.Utils
{
    public static class StringExtensions
    {
        /// <summary>
        /// Indica se <paramref name="str"/> começa com <paramref name="value"/> (cultura invariante, sem caixa).
        /// </summary>
        public static bool StartsWithInvariantCultureIgnoreCase(this string str, string value)
        {
            if (str == null)
                throw new ArgumentNullException(nameof(str));
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            return str.StartsWith(value, true, CultureInfo.InvariantCulture);
        }
    }
}
