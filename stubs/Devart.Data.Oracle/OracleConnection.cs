// Stand-in de Devart.Data.Oracle.OracleConnection (Devart dotConnect for Oracle): conexão que aceita a
// string de conexão da Devart e trabalha sobre a System.Data.OracleClient.OracleConnection.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Devart.Common;
using OracleClient = System.Data.OracleClient;

namespace Devart.Data.Oracle
{
    public class OracleConnection : DbConnection
    {
        private readonly OracleClient.OracleConnection _inner = new OracleClient.OracleConnection();
        private string _connectionString = string.Empty;

        public OracleConnection()
        {
            // In this stub NumberMappings is only stored and never read, so it does not change how
            // NUMBER values are returned, unlike Devart's connection, which uses these mappings to
            // pick the .NET type for NUMBER columns.
            NumberMappings = new OracleNumberMappingCollection();
        }

        public OracleConnection(string connectionString)
            : this()
        {
            ConnectionString = connectionString;
        }

        internal OracleClient.OracleConnection Inner
        {
            get { return _inner; }
        }

        /// <summary>
        /// Tipos .NET em que as colunas NUMBER são lidas, por precisão.
        /// </summary>
        public OracleNumberMappingCollection NumberMappings { get; private set; }

        public override string ConnectionString
        {
            get { return _connectionString; }
            set
            {
                _connectionString = value ?? string.Empty;
                _inner.ConnectionString = new OracleConnectionStringBuilder(_connectionString).ToOracleClientConnectionString();
            }
        }

        public override string Database
        {
            get { return _inner.Database; }
        }

        public override string DataSource
        {
            get { return _inner.DataSource; }
        }

        public override string ServerVersion
        {
            get { return _inner.ServerVersion; }
        }

        public override ConnectionState State
        {
            get { return _inner.State; }
        }

        public override void ChangeDatabase(string databaseName)
        {
            _inner.ChangeDatabase(databaseName);
        }

        public override void Open()
        {
            OracleException.Translate(() => { _inner.Open(); return true; });

            // "Run Once Command": comandos de sessão (NLS) a cada abertura
            string runOnce = new OracleConnectionStringBuilder(_connectionString).RunOnceCommand;
            foreach (string statement in runOnce.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (statement.Trim().Length == 0)
                    continue;
                using (OracleClient.OracleCommand command = _inner.CreateCommand())
                {
                    command.CommandText = statement.Trim();
                    OracleException.Translate(() => command.ExecuteNonQuery());
                }
            }
        }

        public override void Close()
        {
            _inner.Close();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            OracleMonitor.Notify(MonitorEventFilter.Transaction, "BeginTransaction " + isolationLevel);
            OracleClient.OracleTransaction transaction = OracleException.Translate(() =>
                isolationLevel == IsolationLevel.Unspecified ? _inner.BeginTransaction() : _inner.BeginTransaction(isolationLevel));
            return new OracleTransaction(this, transaction);
        }

        protected override DbCommand CreateDbCommand()
        {
            return new OracleCommand { Connection = this };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
