using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Proteção contra XSS nas entradas dos serviços: retira dos textos os trechos que executariam script no navegador.
    /// </summary>
    public static class SOLRITRAAntiXssProtection
    {
        #region Campos privados

        // Elementos que executam ou carregam conteúdo ativo, com o conteúdo até a marca de fechamento (quando houver).
        private static readonly Regex DangerousElement = new Regex(
            @"<\s*(script|iframe|frame|frameset|object|embed|applet|style|meta|link|base)\b[^>]*>(.*?<\s*/\s*\1\s*>)?",
            RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.Compiled);

        // Marca de fechamento solta de um desses elementos.
        private static readonly Regex DangerousClosingTag = new Regex(
            @"<\s*/\s*(script|iframe|frame|frameset|object|embed|applet|style|meta|link|base)\s*>",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        // Qualquer marca HTML.
        private static readonly Regex Tag = new Regex(@"<\s*[a-zA-Z][^>]*>", RegexOptions.Compiled);

        // Atributo de evento (onclick, onerror…) dentro de uma marca.
        private static readonly Regex EventAttribute = new Regex(
            @"[\s/]+on\w+\s*=\s*(""[^""]*""|'[^']*'|[^\s>]+)",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        // Protocolo que executa script (javascript:, vbscript:) dentro de uma marca.
        private static readonly Regex ScriptProtocol = new Regex(@"(java|vb)script\s*:", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        #endregion

        #region Métodos públicos

        /// <summary>
        /// Limpa as entradas de uma operação. Só os textos mudam; as demais entradas voltam como estão.
        /// </summary>
        /// <param name="inputs">Entradas da operação.</param>
        /// <param name="htmlEncode">true: codifica o texto em HTML, neutralizando qualquer marca;
        /// false: só retira os elementos ativos, os atributos de evento e os protocolos de script.</param>
        public static IEnumerable<object> CleanInputs(IEnumerable<object> inputs, bool htmlEncode)
        {
            return inputs.Select(input => input is string text ? (object)Clean(text, htmlEncode) : input);
        }

        #endregion

        #region Métodos privados

        private static string Clean(string text, bool htmlEncode)
        {
            if (htmlEncode)
                return WebUtility.HtmlEncode(text);

            // Repete até estabilizar, um passo de cada vez (elementos inteiros, marcas de fechamento soltas, atributos):
            // a retirada de um trecho pode juntar outro (ex.: "<scr<script></script>ipt>").
            string previous;
            do
            {
                previous = text;
                text = DangerousElement.Replace(text, string.Empty);
                if (text == previous)
                    text = DangerousClosingTag.Replace(text, string.Empty);
                if (text == previous)
                    text = Tag.Replace(text, tag => ScriptProtocol.Replace(EventAttribute.Replace(tag.Value, string.Empty), string.Empty));
            }
            while (text != previous);

            return text;
        }

        #endregion
    }
}
