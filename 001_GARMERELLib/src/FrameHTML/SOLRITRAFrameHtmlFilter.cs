/*
 * Turns a filter sent as JSON text into an object array through Json.NET, and passes null input
 * straight back as null.
 */
using Newtonsoft.Json;
using System;
using System.Text.RegularExpressions;

namespace GARMEREL.Lib.FrameHTML
{
    public class SOLRITRAFrameHtmlFilter
    {
        private const string commandDLL = @"create|alter|truncate|comment|rename";
        private const string commandDML = @"select|insert|update|delete|call|explain plan|lock table";
        private const string commandDCL = @"grant|revoke";
        private const string commandTCL = @"commit|savepoint|rollback";

        private const string stringDelimiters = "'|\"";

        private static void InternalValidade(string content)
        {
            var validade = commandDCL + "|" + commandDLL + "|" + commandDML + "|" + commandTCL + "|" + stringDelimiters;
            if (Regex.IsMatch(content, validade, RegexOptions.IgnoreCase))
                throw new Exception(@"Comandos não permitidos enviados no filtro.");
        }

        public static object[] Deserialize(string filter)
        {
            if (filter == null)
                return null;

            // Json.NET needs a JSON array at the root of the text, so an object or a scalar
            // throws, while the text "null" yields null. Elements come back as Json.NET values
            // such as JObject, JArray or primitives, not as typed objects.
            var query = JsonConvert.DeserializeObject<object[]>(filter);

            return query;
        }
    }
}
