// Stand-in de Devart.Data.Oracle.OracleProviderFactory (Devart dotConnect for Oracle): fábrica ADO.NET das
// classes deste stand-in (conexão, comando, parâmetro, adapter, command builder).
using System.Data.Common;

namespace Devart.Data.Oracle
{
    public class OracleProviderFactory : DbProviderFactory
    {
        /// <summary>
        /// DbProviderFactories gets the factory by reading a public static field named Instance.
        /// </summary>
        public static readonly OracleProviderFactory Instance = new OracleProviderFactory();

        public override DbConnection CreateConnection()
        {
            return new OracleConnection();
        }

        public override DbCommand CreateCommand()
        {
            return new OracleCommand();
        }

        public override DbParameter CreateParameter()
        {
            return new OracleParameter();
        }

        public override DbDataAdapter CreateDataAdapter()
        {
            return new OracleDataAdapter();
        }

        public override DbCommandBuilder CreateCommandBuilder()
        {
            return new OracleCommandBuilder();
        }

        public override DbConnectionStringBuilder CreateConnectionStringBuilder()
        {
            return new OracleConnectionStringBuilder();
        }
    }
}
