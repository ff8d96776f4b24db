using System.Text.RegularExpressions;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Utilitários de texto.
    /// </summary>
    public static class SOLRITRAStringUtils
    {
        /// <summary>
        /// Substitui as ocorrências de <paramref name="oldValue"/> por <paramref name="newValue"/> no texto.
        /// </summary>
        /// <param name="oldValue">Texto procurado.</param>
        /// <param name="caseSensitive">Diferencia maiúsculas de minúsculas.</param>
        /// <param name="newValue">Texto que substitui.</param>
        /// <param name="text">Texto alterado.</param>
        /// <param name="wholeWord">Só substitui palavras inteiras.</param>
        /// <param name="firstOnly">Só substitui a primeira ocorrência.</param>
        /// <returns>Quantidade de substituições.</returns>
        public static int ReplaceAll(string oldValue, bool caseSensitive, string newValue, ref string text, bool wholeWord, bool firstOnly)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(oldValue))
                return 0;

            string pattern = Regex.Escape(oldValue);
            if (wholeWord)
                pattern = @"(?<!\w)" + pattern + @"(?!\w)";
            Regex regex = new Regex(pattern, caseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);

            int count = 0;
            text = regex.Replace(text, m => { count++; return newValue; }, firstOnly ? 1 : -1);
            return count;
        }
    }
}
