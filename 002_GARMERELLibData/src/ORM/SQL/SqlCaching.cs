using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace GARMEREL.Lib.Data.ORM.SQL
{
    /// <summary>
    /// Catálogo das sentenças SQL identificadas por número (as sobrecargas "sqlId" do DbServices).
    /// As sentenças vêm do arquivo XML indicado na chave "SqlCatalogFile" do app.config (padrão:
    /// "SqlCatalog.xml" na pasta da aplicação), no formato
    /// <c>&lt;sqls version="..."&gt;&lt;sql id="1"&gt;SELECT ...&lt;/sql&gt;&lt;/sqls&gt;</c>, lido uma vez.
    /// </summary>
    public sealed class SqlCaching
    {
        private static readonly Lazy<SqlCaching> _instance = new Lazy<SqlCaching>(() => new SqlCaching(GetCatalogPath()));

        private readonly Dictionary<int, string> _sqls = new Dictionary<int, string>();
        private readonly string _version = string.Empty;

        public static SqlCaching Instance
        {
            get { return _instance.Value; }
        }

        internal SqlCaching(string catalogPath)
        {
            if (string.IsNullOrEmpty(catalogPath) || !File.Exists(catalogPath))
                return;

            XElement root = XDocument.Load(catalogPath).Root;
            _version = (string)root.Attribute("version") ?? string.Empty;
            foreach (XElement sql in root.Elements("sql"))
                _sqls[int.Parse((string)sql.Attribute("id"), CultureInfo.InvariantCulture)] = sql.Value;
        }

        private static string GetCatalogPath()
        {
            string path = ConfigurationManager.AppSettings["SqlCatalogFile"];
            if (string.IsNullOrEmpty(path))
                path = "SqlCatalog.xml";
            return Path.IsPathRooted(path) ? path : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
        }

        /// <summary>
        /// Texto da sentença de número <paramref name="sqlId"/>.
        /// </summary>
        public string GetSQLByID(int sqlId)
        {
            string sql;
            if (!_sqls.TryGetValue(sqlId, out sql))
                throw new SOLRITRAApplicationException(string.Format("Sentença SQL {0} não encontrada no catálogo de SQL.", sqlId), false);
            return sql;
        }

        /// <summary>
        /// Versão do catálogo de SQL (vazia se não há catálogo).
        /// </summary>
        public string GetSQLVersion()
        {
            return _version;
        }
    }
}
