using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GARMEREL.Lib.ConfigOptions;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Utilitários gerais do framework.
    /// </summary>
    public static class SOLRITRAUtils
    {
        #region Tipos
        /// <summary>
        /// Assemblies em que um tipo é procurado.
        /// </summary>
        public enum RMSGETASSEMBLYTYPE
        {
            /// <summary>
            /// Todos os assemblies carregados no domínio.
            /// </summary>
            ALL
        }
        #endregion

        #region Assemblies e tipos
        /// <summary>
        /// Retorna a pasta em que está o arquivo do assembly.
        /// </summary>
        public static string GetAssemblyPath(Assembly assembly)
        {
            string location = assembly.Location;
            if (string.IsNullOrEmpty(location))
                location = new Uri(assembly.CodeBase).LocalPath;
            return Path.GetDirectoryName(location);
        }

        /// <summary>
        /// Procura o tipo pelo nome completo nos assemblies já carregados.
        /// </summary>
        public static Type GetTypeInLoadedAssemblies(string typeName, RMSGETASSEMBLYTYPE assemblyType)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(typeName, false, true);
                if (type != null)
                    return type;
            }
            return null;
        }

        /// <summary>
        /// Indica se o código está rodando dentro do designer do Visual Studio.
        /// </summary>
        public static bool DesignMode()
        {
            string processName = Process.GetCurrentProcess().ProcessName;
            return string.Equals(processName, "devenv", StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region Serialização
        /// <summary>
        /// Desserializa o XML para um objeto do tipo informado.
        /// </summary>
        public static object XMLToObject(string xml, Type type)
        {
            if (string.IsNullOrEmpty(xml))
                return null;
            using (StringReader reader = new StringReader(xml))
                return new XmlSerializer(type).Deserialize(reader);
        }

        /// <summary>
        /// Converte para texto as propriedades marcadas com [SOLRITRASerialized(true)] (ex.: SOLRITRAContext, CorporePrincipal):
        /// um objeto JSON com o nome e o valor de cada propriedade, em ordem de nome.
        /// </summary>
        /// <param name="obj">Objeto a converter.</param>
        /// <returns>O texto, que <see cref="StringToObject"/> aplica de volta num objeto do mesmo tipo.</returns>
        public static string ObjectToString(object obj)
        {
            if (obj == null)
                return string.Empty;

            JObject values = new JObject();
            foreach (PropertyInfo prop in GetSerializedProperties(obj.GetType()))
            {
                object value = prop.GetValue(obj, null);
                values[prop.Name] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
            }
            return values.ToString(Formatting.None);
        }

        /// <summary>
        /// Aplica no objeto os valores de um texto gerado por <see cref="ObjectToString"/>. Só as propriedades marcadas com
        /// [SOLRITRASerialized(true)] e presentes no texto são alteradas.
        /// </summary>
        /// <param name="obj">Objeto que recebe os valores.</param>
        /// <param name="value">Texto gerado por <see cref="ObjectToString"/>.</param>
        public static void StringToObject(object obj, string value)
        {
            if (obj == null || string.IsNullOrEmpty(value))
                return;

            JObject values;
            // Sem conversão de datas na leitura: um texto com cara de data continua texto
            using (JsonTextReader reader = new JsonTextReader(new StringReader(value)) { DateParseHandling = DateParseHandling.None })
                values = JObject.Load(reader);

            foreach (PropertyInfo prop in GetSerializedProperties(obj.GetType()))
            {
                JToken token;
                if (!prop.CanWrite || !values.TryGetValue(prop.Name, out token))
                    continue;

                if (token.Type == JTokenType.Null)
                {
                    if (!prop.PropertyType.IsValueType || Nullable.GetUnderlyingType(prop.PropertyType) != null)
                        prop.SetValue(obj, null, null);
                }
                else
                    prop.SetValue(obj, token.ToObject(prop.PropertyType), null);
            }
        }

        /// <summary>
        /// Propriedades do tipo marcadas com [SOLRITRASerialized(true)], em ordem de nome.
        /// </summary>
        private static IEnumerable<PropertyInfo> GetSerializedProperties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .Where(p =>
                {
                    SOLRITRASerializedAttribute attribute = (SOLRITRASerializedAttribute)Attribute.GetCustomAttribute(p, typeof(SOLRITRASerializedAttribute), true);
                    return attribute != null && attribute.Serialized;
                })
                .OrderBy(p => p.Name, StringComparer.Ordinal);
        }
        #endregion

        #region Digitação e endereços
        /// <summary>
        /// Valida a tecla digitada num campo numérico: aceita dígitos, o sinal no início e um separador decimal
        /// ('.' ou ',' viram o separador da cultura) seguido de no máximo <paramref name="decimals"/> casas.
        /// </summary>
        public static bool ValidateKeyPress(string value, ref char key, int position, int decimals)
        {
            value = value ?? string.Empty;
            if (char.IsControl(key))
                return true;

            char separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
            int separatorIndex = value.IndexOf(separator);

            if (char.IsDigit(key))
                return separatorIndex < 0 || position <= separatorIndex || value.Length - separatorIndex - 1 < decimals;

            if (key == '.' || key == ',')
            {
                if (decimals <= 0 || separatorIndex >= 0)
                    return false;
                key = separator;
                return true;
            }

            return key == '-' && position == 0 && value.IndexOf('-') < 0;
        }

        /// <summary>
        /// Retorna o servidor de um endereço: "protocolo://host:porta" ou, com <paramref name="onlyHost"/>, só o host.
        /// </summary>
        public static string GetHostName(string address, bool onlyHost)
        {
            if (address.IndexOf("://", StringComparison.Ordinal) < 0)
                address = "http://" + address;
            Uri uri = new Uri(address);
            return onlyHost ? uri.Host : uri.GetLeftPart(UriPartial.Authority);
        }
        #endregion
            #region Alias, filtros e recursos
        /// <summary>
        /// Detail actions (IDDETAILACTION da GBKDETAILACTION) que podem se repetir entre os detalhes de uma mesma action.
        /// As demais são únicas: na gravação, a repetição é descartada. O código não define nenhuma action repetível.
        /// </summary>
        public static readonly ReadOnlyCollection<string> ALLOWED_MULTIPLE_DETAIL_ACTION = new ReadOnlyCollection<string>(new string[0]);

        /// <summary>
        /// Retorna o alias de banco que o servidor usa quando ainda não há um usuário autenticado:
        /// o do principal do contexto, se houver; senão o alias padrão do Host (DEFAULTALIAS) e, sem ele, o banco default (DEFAULTDB).
        /// </summary>
        public static string GetCurrentAliasWithoutPrincipal()
        {
            CorporePrincipal principal = SOLRITRAContextManager.GetContextData();
            if (principal != null && !string.IsNullOrWhiteSpace(principal.ConnectionId))
                return principal.ConnectionId;

            string alias = Settings.Default.GetValue<string>(RMSCONFIGOPTIONSENUM.DEFAULTALIAS, true);
            if (string.IsNullOrWhiteSpace(alias))
                alias = Settings.Default.GetValue<string>(RMSCONFIGOPTIONSENUM.DEFAULTDB, true);
            return alias;
        }

        /// <summary>
        /// Substitui no texto de um filtro as variáveis de contexto ($CODCOLIGADA, $CODUSUARIO, $HOJE…, com ou sem ':' antes)
        /// pelos seus valores no contexto informado, como literais SQL. Variável sem valor vira NULL.
        /// </summary>
        /// <param name="sql">Texto do filtro.</param>
        /// <param name="context">Contexto; null usa o da sessão.</param>
        public static string ResolveFilterContextVars(string sql, SOLRITRAContext context)
        {
            if (string.IsNullOrEmpty(sql) || sql.IndexOf('$') < 0)
                return sql;

            // As mais longas primeiro: $CODUSUARIO não pode consumir o início de outra variável.
            foreach (string var in SOLRITRAContextVarResolver.GetVarList().Where(v => v.StartsWith("$")).OrderByDescending(v => v.Length))
            {
                Regex regex = new Regex(":?" + Regex.Escape(var) + "(?![A-Za-z0-9_])", RegexOptions.IgnoreCase);
                if (!regex.IsMatch(sql))
                    continue;

                string literal = ToSqlLiteral(SOLRITRAContextVarResolver.ResolveVar(var, context));
                sql = regex.Replace(sql, m => literal);
            }
            return sql;
        }

        /// <summary>
        /// Indica se os nomes de segmentos e módulos do menu vêm dos recursos traduzidos (DISABLESEGMENTANDMODULERESOURCE desligado).
        /// </summary>
        public static bool IsSegmentAndModuleFromResource()
        {
            return !Settings.Default.GetValue<bool>(RMSCONFIGOPTIONSENUM.DISABLESEGMENTANDMODULERESOURCE, true);
        }

        /// <summary>
        /// Remetente padrão dos e-mails (parâmetro DEFAULTSENDERMAIL), obtido do servidor de e-mail do Host.
        /// </summary>
        public static SOLRITRAMailSender GetMailSender()
        {
            using (IRMSMailServer mailServer = SOLRITRABroker.CreateServer<IRMSMailServer>("SOLRITRAMailServer"))
            {
                return mailServer.GetMailSender();
            }
        }

        private static string ToSqlLiteral(object value)
        {
            if (value == null || value == DBNull.Value)
                return "NULL";
            if (value is DateTime)
                return "'" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
            if (value is bool)
                return (bool)value ? "1" : "0";
            if (value is IFormattable && !(value is Enum))
                return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
            return "'" + value.ToString().Replace("'", "''") + "'";
        }
        #endregion
    }
}
