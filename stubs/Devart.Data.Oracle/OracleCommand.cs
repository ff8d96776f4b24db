// Stand-in de Devart.Data.Oracle.OracleCommand (Devart dotConnect for Oracle): comando da OracleConnection
// deste stand-in, executado pelo System.Data.OracleClient.OracleCommand.
using System.Data;
using System.Data.Common;
using System.Linq;
using Devart.Common;
using OracleClient = System.Data.OracleClient;

namespace Devart.Data.Oracle
{
    public class OracleCommand : DbCommand
    {
        private readonly OracleParameterCollection _parameters = new OracleParameterCollection();
        private OracleClient.OracleCommand _executing;

        public OracleCommand()
        {
            CommandType = CommandType.Text;
            UpdatedRowSource = UpdateRowSource.Both;
            DesignTimeVisible = true;
        }

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }

        protected override DbConnection DbConnection { get; set; }
        protected override DbTransaction DbTransaction { get; set; }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return _parameters; }
        }

        public override void Cancel()
        {
            OracleClient.OracleCommand executing = _executing;
            if (executing != null)
                executing.Cancel();
        }

        /// <summary>
        /// Prepare does nothing in this stub, while Devart's OracleCommand prepares the statement
        /// on the Oracle server.
        /// </summary>
        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return new OracleParameter();
        }

        public override int ExecuteNonQuery()
        {
            return Execute(c => c.ExecuteNonQuery());
        }

        public override object ExecuteScalar()
        {
            return Execute(c => c.ExecuteScalar());
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return Execute(c => (DbDataReader)c.ExecuteReader(behavior));
        }

        /// <summary>
        /// Monta o comando do OracleClient (conexão, transação, parâmetros), executa e devolve os
        /// valores dos parâmetros de saída.
        /// </summary>
        private T Execute<T>(System.Func<OracleClient.OracleCommand, T> action)
        {
            OracleConnection connection = (OracleConnection)DbConnection;
            OracleClient.OracleCommand command = connection.Inner.CreateCommand();
            command.CommandText = CommandText;
            command.CommandType = CommandType;
            if (CommandTimeout > 0)
                command.CommandTimeout = CommandTimeout;
            OracleTransaction transaction = DbTransaction as OracleTransaction;
            if (transaction != null)
                command.Transaction = transaction.Inner;

            var pairs = _parameters.Items.Select(p => new { Outer = p, Inner = p.ToOracleClient() }).ToList();
            foreach (var pair in pairs)
                command.Parameters.Add(pair.Inner);

            OracleMonitor.Notify(MonitorEventFilter.Execute, CommandText);
            _executing = command;
            try
            {
                T result = OracleException.Translate(() => action(command));
                foreach (var pair in pairs.Where(p => p.Outer.Direction != ParameterDirection.Input))
                    pair.Outer.Value = pair.Inner.Value;
                return result;
            }
            finally
            {
                _executing = null;
            }
        }
    }
}
