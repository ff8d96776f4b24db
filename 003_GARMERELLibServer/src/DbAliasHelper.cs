using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using GARMEREL.Lib.ConfigOptions;
using GARMEREL.Lib.Data;
using MySql.Data.MySqlClient;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Lê os aliases de banco do arquivo alias.dat, que fica no caminho da configuração ALIASPATH
    /// (vazia: a pasta da aplicação). O arquivo é um XML com um elemento por alias; os elementos filhos
    /// têm o nome das propriedades de <see cref="DbAlias"/> (sem diferença de maiúsculas), por exemplo:
    /// <code>
    /// &lt;DbAliasList&gt;
    ///   &lt;DbAlias&gt;
    ///     &lt;Alias&gt;CorporeRM&lt;/Alias&gt;
    ///     &lt;DbType&gt;SqlServer&lt;/DbType&gt;
    ///     &lt;DbProvider&gt;SqlClient&lt;/DbProvider&gt;
    ///     &lt;DbServer&gt;servidor&lt;/DbServer&gt;
    ///     &lt;DbName&gt;CorporeRM&lt;/DbName&gt;
    ///     &lt;UserName&gt;rm&lt;/UserName&gt;
    ///     &lt;Password&gt;rm&lt;/Password&gt;
    ///     &lt;JobServerEnabled&gt;true&lt;/JobServerEnabled&gt;
    ///   &lt;/DbAlias&gt;
    /// &lt;/DbAliasList&gt;
    /// </code>
    /// </summary>
    public class DbAliasHelper : IDisposable
    {
        #region Constantes

        /// <summary>
        /// Nome do arquivo de aliases, procurado no caminho de ALIASPATH.
        /// </summary>
        public const string AliasFileName = "alias.dat";

        #endregion

        #region Variáveis

        private static readonly Dictionary<string, PropertyInfo> _aliasProperties = typeof(DbAlias)
            .GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanWrite)
            .ToDictionary(p => p.Name, StringComparer.OrdinalIgnoreCase);

        private DbAlias[] _aliases;

        #endregion

        #region Construtores

        /// <summary>
        /// Usa o arquivo de aliases indicado pela configuração ALIASPATH.
        /// </summary>
        public DbAliasHelper() : this(GetAliasFilePath())
        {
        }

        /// <summary>
        /// Usa o arquivo de aliases informado.
        /// </summary>
        public DbAliasHelper(string aliasFilePath)
        {
            AliasFilePath = aliasFilePath;
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// Caminho completo do arquivo de aliases.
        /// </summary>
        public string AliasFilePath { get; private set; }

        #endregion

        #region Consulta dos aliases

        /// <summary>
        /// Todos os aliases do arquivo.
        /// </summary>
        public DbAlias[] GetDbAlias()
        {
            return (DbAlias[])Aliases.Clone();
        }

        /// <summary>
        /// Os aliases de nome igual ao informado (sem diferença de maiúsculas); todos, quando o nome é vazio.
        /// </summary>
        public DbAlias[] GetDbAlias(string aliasName)
        {
            if (string.IsNullOrWhiteSpace(aliasName))
                return GetDbAlias();

            return Aliases.Where(a => string.Equals(a.Alias, aliasName.Trim(), StringComparison.OrdinalIgnoreCase)).ToArray();
        }

        /// <summary>
        /// O alias de nome informado, ou null se não existe.
        /// </summary>
        public DbAlias Find(string alias)
        {
            if (string.IsNullOrWhiteSpace(alias))
                return null;

            return GetDbAlias(alias).FirstOrDefault();
        }

        /// <summary>
        /// Servidor e nome do banco do alias.
        /// </summary>
        public void GetServerId(DbAlias alias, out string serverName, out string databaseName)
        {
            if (alias == null)
                throw new ArgumentNullException(nameof(alias));

            serverName = alias.DBServer ?? string.Empty;
            databaseName = alias.DBName ?? string.Empty;
        }

        /// <summary>
        /// Nome do alias cujo servidor e banco são os da string de conexão, ou vazio se nenhum corresponde.
        /// </summary>
        public static string GetAliasForConnectionString(string connectionString)
        {
            using (var helper = new DbAliasHelper())
                return helper.FindAliasName(connectionString);
        }

        /// <summary>
        /// Cria (sem abrir) o acesso a banco da conexão do usuário autenticado.
        /// </summary>
        public static IDbServices CreateDbServices(CorporePrincipal principal)
        {
            if (principal == null)
                throw new ArgumentNullException(nameof(principal));

            return SOLRITRAFluentFactory.Current.DbServices(principal.DriverType, principal.ConnectionString);
        }

        #endregion

        #region String de conexão MySQL

        /// <summary>
        /// String de conexão de um alias MySQL/MariaDB no formato do MySql.Data: servidor e porta em separado
        /// (o DbServer do alias pode ser "servidor:porta") e o banco do alias.
        /// </summary>
        public static string GetMySqlConnectionString(DbAlias alias, string userName, string password)
        {
            if (alias == null)
                throw new ArgumentNullException(nameof(alias));

            var builder = new MySqlConnectionStringBuilder
            {
                PersistSecurityInfo = true,
                UserID = userName ?? string.Empty,
                Password = password ?? string.Empty
            };

            string server = (alias.DBServer ?? string.Empty).Trim();
            int separator = server.LastIndexOfAny(new[] { ':', ',' });
            uint port;
            if (separator > 0 && uint.TryParse(server.Substring(separator + 1), NumberStyles.None, CultureInfo.InvariantCulture, out port))
            {
                builder.Port = port;
                server = server.Substring(0, separator);
            }

            builder.Server = server;
            if (!string.IsNullOrWhiteSpace(alias.DBName))
                builder.Database = alias.DBName.Trim();

            return builder.ConnectionString;
        }

        #endregion

        #region Leitura do arquivo

        /// <summary>
        /// Caminho do arquivo de aliases: ALIASPATH (pasta ou arquivo; relativo à pasta da aplicação) ou a pasta da aplicação.
        /// </summary>
        public static string GetAliasFilePath()
        {
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string path = Settings.Default.GetValue<string>(RMSCONFIGOPTIONSENUM.ALIASPATH);

            if (string.IsNullOrWhiteSpace(path))
                return Path.Combine(baseDirectory, AliasFileName);

            path = Environment.ExpandEnvironmentVariables(path.Trim());
            if (!Path.IsPathRooted(path))
                path = Path.Combine(baseDirectory, path);

            if (Directory.Exists(path) || !File.Exists(path) && string.IsNullOrEmpty(Path.GetExtension(path)))
                return Path.Combine(path, AliasFileName);

            return path;
        }

        private DbAlias[] Aliases
        {
            get { return _aliases ?? (_aliases = ReadAliases(AliasFilePath)); }
        }

        /// <summary>
        /// Lê os aliases do arquivo. Sem arquivo, não há aliases.
        /// </summary>
        public static DbAlias[] ReadAliases(string aliasFilePath)
        {
            if (string.IsNullOrEmpty(aliasFilePath) || !File.Exists(aliasFilePath))
            {
                Trace.WriteLine(string.Format("Arquivo de aliases não encontrado: {0}", aliasFilePath));
                return new DbAlias[0];
            }

            XDocument document = XDocument.Load(aliasFilePath);
            return document.Root.Elements()
                .Select(ReadAlias)
                .Where(a => !string.IsNullOrWhiteSpace(a.Alias))
                .ToArray();
        }

        private static DbAlias ReadAlias(XElement element)
        {
            var alias = new DbAlias();
            foreach (XElement field in element.Elements())
            {
                PropertyInfo property;
                if (!_aliasProperties.TryGetValue(field.Name.LocalName, out property))
                    continue;

                string value = field.Value.Trim();
                try
                {
                    property.SetValue(alias, ConvertValue(value, property.PropertyType), null);
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
                {
                    throw new FormatException(string.Format("Valor inválido no arquivo de aliases para {0}: \"{1}\".", field.Name.LocalName, value), e);
                }
            }
            // Alias MySQL/MariaDB que informa só o provider
            if (alias.DbType == DatabaseType.Unknown && alias.DbProvider == ProviderType.MySql)
                alias.DbType = DatabaseType.MySql;

            return alias;
        }

        private static object ConvertValue(string value, Type type)
        {
            if (type == typeof(string))
                return value;
            if (type.IsEnum)
                return Enum.Parse(type, value, true);
            if (type == typeof(bool))
                return ParseBoolean(value);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private static bool ParseBoolean(string value)
        {
            switch (value.ToUpperInvariant())
            {
                case "TRUE":
                case "1":
                case "S":
                case "T":
                    return true;
                case "FALSE":
                case "0":
                case "N":
                case "F":
                case "":
                    return false;
                default:
                    throw new FormatException(value);
            }
        }

        #endregion

        #region Alias da string de conexão

        private string FindAliasName(string connectionString)
        {
            if (string.IsNullOrWhiteSpace(connectionString))
                return string.Empty;

            var builder = new DbConnectionStringBuilder();
            try
            {
                builder.ConnectionString = connectionString;
            }
            catch (ArgumentException)
            {
                return string.Empty;
            }

            string server = GetValue(builder, "Data Source", "Server", "Host", "Address");
            string database = GetValue(builder, "Initial Catalog", "Database");
            if (string.IsNullOrEmpty(server))
                return string.Empty;

            DbAlias alias = Aliases.FirstOrDefault(a => SameServer(a.DBServer, server) &&
                (string.IsNullOrEmpty(database) || string.Equals((a.DBName ?? string.Empty).Trim(), database, StringComparison.OrdinalIgnoreCase)));

            return alias == null ? string.Empty : alias.Alias;
        }

        private static string GetValue(DbConnectionStringBuilder builder, params string[] keys)
        {
            foreach (string key in keys)
            {
                object value;
                if (builder.TryGetValue(key, out value) && !string.IsNullOrWhiteSpace(Convert.ToString(value)))
                    return Convert.ToString(value).Trim();
            }
            return string.Empty;
        }

        private static bool SameServer(string aliasServer, string server)
        {
            aliasServer = (aliasServer ?? string.Empty).Trim();
            if (string.Equals(aliasServer, server, StringComparison.OrdinalIgnoreCase))
                return true;

            // "servidor:porta" no alias (MySQL) e só o servidor na string de conexão
            int separator = aliasServer.LastIndexOfAny(new[] { ':', ',' });
            return separator > 0 && string.Equals(aliasServer.Substring(0, separator), server, StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            _aliases = null;
        }

        #endregion
    }
}
