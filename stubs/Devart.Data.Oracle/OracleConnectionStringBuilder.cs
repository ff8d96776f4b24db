// Stand-in de Devart.Data.Oracle.OracleConnectionStringBuilder (Devart dotConnect for Oracle): as chaves da
// Devart (Server, Port, Service Name, Direct, Unicode, Run Once Command...) e a conversão para a string de
// conexão do System.Data.OracleClient.
using System;
using System.Data.Common;
using System.Globalization;

namespace Devart.Data.Oracle
{
    public class OracleConnectionStringBuilder : DbConnectionStringBuilder
    {
        public OracleConnectionStringBuilder()
        {
        }

        public OracleConnectionStringBuilder(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>
        /// Valor da chave, ou "" quando ausente (como na Devart).
        /// </summary>
        public override object this[string keyword]
        {
            get
            {
                object value;
                return TryGetValue(keyword, out value) ? value : string.Empty;
            }
            set { base[keyword] = value; }
        }

        public string Server
        {
            get { return GetString("Server", "Data Source"); }
            set { this["Server"] = value; }
        }

        public int Port
        {
            get
            {
                int port;
                return int.TryParse(GetString("Port"), NumberStyles.Integer, CultureInfo.InvariantCulture, out port) ? port : 1521;
            }
            set { this["Port"] = value; }
        }

        public string ServiceName
        {
            get { return GetString("Service Name"); }
            set { this["Service Name"] = value; }
        }

        public bool Direct
        {
            get { return GetBool("Direct"); }
            set { this["Direct"] = value; }
        }

        public bool Unicode
        {
            get { return GetBool("Unicode"); }
            set { this["Unicode"] = value; }
        }

        public bool TrimFixedChar
        {
            get { return GetBool("TrimFixedChar"); }
            set { this["TrimFixedChar"] = value; }
        }

        public int MaxPoolSize
        {
            get
            {
                int size;
                return int.TryParse(GetString("Max Pool Size"), NumberStyles.Integer, CultureInfo.InvariantCulture, out size) ? size : 100;
            }
            set { this["Max Pool Size"] = value; }
        }

        /// <summary>
        /// Comandos executados logo após abrir cada conexão.
        /// </summary>
        public string RunOnceCommand
        {
            get { return GetString("Run Once Command"); }
            set { this["Run Once Command"] = value; }
        }

        /// <summary>
        /// String de conexão equivalente para o System.Data.OracleClient.
        /// </summary>
        internal string ToOracleClientConnectionString()
        {
            System.Data.OracleClient.OracleConnectionStringBuilder builder = new System.Data.OracleClient.OracleConnectionStringBuilder();
            string server = Server;
            // Direct here only builds a //host:port/service data source for
            // System.Data.OracleClient, which still needs Oracle client software installed,
            // whereas Devart's Direct mode connects over TCP without any Oracle client.
            if (Direct && !string.IsNullOrEmpty(ServiceName))
                server = string.Format(CultureInfo.InvariantCulture, "//{0}:{1}/{2}", server, Port, ServiceName);
            builder.DataSource = server;
            builder.UserID = GetString("User Id", "UserId", "User");
            builder.Password = GetString("Password", "Pwd");
            // Unicode and TrimFixedChar are not carried into the OracleClient string, so in this
            // stub they have no effect on the connection, unlike Devart, where they control
            // character encoding and the trimming of CHAR values.
            builder.MaxPoolSize = MaxPoolSize;
            string persist = GetString("Persist Security Info");
            if (!string.IsNullOrEmpty(persist))
                builder.PersistSecurityInfo = Convert.ToBoolean(persist, CultureInfo.InvariantCulture);
            return builder.ConnectionString;
        }

        private string GetString(params string[] keywords)
        {
            foreach (string keyword in keywords)
            {
                object value;
                if (TryGetValue(keyword, out value) && value != null && Convert.ToString(value, CultureInfo.InvariantCulture).Length > 0)
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            return string.Empty;
        }

        private bool GetBool(string keyword)
        {
            string value = GetString(keyword);
            return value.Length > 0 && Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }
    }
}
