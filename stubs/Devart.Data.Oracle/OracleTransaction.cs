// Stand-in de Devart.Data.Oracle.OracleTransaction (Devart dotConnect for Oracle): transação sobre a do
// System.Data.OracleClient.
using System.Data;
using System.Data.Common;
using Devart.Common;
using OracleClient = System.Data.OracleClient;

namespace Devart.Data.Oracle
{
    /// <summary>
    /// Transação da <see cref="OracleConnection"/>.
    /// </summary>
    public class OracleTransaction : DbTransaction
    {
        private readonly OracleConnection _connection;

        internal OracleTransaction(OracleConnection connection, OracleClient.OracleTransaction inner)
        {
            _connection = connection;
            Inner = inner;
        }

        internal OracleClient.OracleTransaction Inner { get; private set; }

        protected override DbConnection DbConnection
        {
            // System.Data.OracleClient clears the inner transaction's Connection after Commit or
            // Rollback, so this then returns null.
            get { return Inner.Connection == null ? null : _connection; }
        }

        public override IsolationLevel IsolationLevel
        {
            get { return Inner.IsolationLevel; }
        }

        public override void Commit()
        {
            OracleMonitor.Notify(MonitorEventFilter.Transaction, "Commit");
            OracleException.Translate(() => { Inner.Commit(); return true; });
        }

        public override void Rollback()
        {
            OracleMonitor.Notify(MonitorEventFilter.Transaction, "Rollback");
            OracleException.Translate(() => { Inner.Rollback(); return true; });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
