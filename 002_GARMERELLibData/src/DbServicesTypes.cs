using System;
using System.Data.Common;
using GARMEREL.Lib.Data.ORM;
using GARMEREL.Lib.Utils;

namespace GARMEREL.Lib.Data
{
    /// <summary>
    /// Parameters for use with QueryUpdate method
    /// </summary>
    public class DbsQueryUpdateParams : QueryUpdateParams
    { }

    /// <summary>
    /// Selects the underlying provider to use.
    /// </summary>
    public enum ProviderType
    {
        /// <summary>
        /// OLE Db client.
        /// </summary>
        OleDb,
        /// <summary>
        /// SQL Server client.
        /// </summary>
        SqlClient,
        /// <summary>
        /// Oracle client.
        /// </summary>
        OracleClient,
        /// <summary>
        /// Oracle Data Access (ODAC).
        /// </summary>
        OracleDataAccess,
        /// <summary>
        /// The developer will supply at runtime another db driver which implements ADO.NET DbProviderFactory class.
        /// call SetConnection and SetFactory BEFORE calling OpenConnection
        /// </summary>
        Custom,
        /// <summary>
        /// IBM DB2 client
        /// </summary>
        DB2,
        /// <summary>
        /// Provides access to MySQL Data
        /// </summary>
        MysqlClient,
        /// <summary>
        /// Odbc client.
        /// </summary>
        Odbc,
        /// <summary>
        /// Nenhum provider informado (alias do banco sem provider): usa o OLE DB.
        /// </summary>
        None = OleDb,
        /// <summary>
        /// Provider nativo do banco via OLE DB (SQLOLEDB, MSDAORA).
        /// </summary>
        ProviderNative = OleDb,
        /// <summary>
        /// Sinônimo de <see cref="OleDb"/>.
        /// </summary>
        Ole = OleDb,
        /// <summary>
        /// Sinônimo de <see cref="SqlClient"/>.
        /// </summary>
        SqlServer = SqlClient,
        /// <summary>
        /// Sinônimo de <see cref="SqlClient"/>.
        /// </summary>
        MSSql = SqlClient,
        /// <summary>
        /// Sinônimo de <see cref="OracleClient"/>.
        /// </summary>
        Oracle = OracleClient,
        /// <summary>
        /// Sinônimo de <see cref="MysqlClient"/>.
        /// </summary>
        MySql = MysqlClient
    }

    /// <summary>
    /// Selects the underlying database to use.
    /// </summary>
    public enum DatabaseType
    {
        Unknown = 0,
        /// <summary>
        /// Microsoft SQL Server.
        /// </summary>
        SqlServer = 1,
        /// <summary>
        /// Oracle.
        /// </summary>
        Oracle = 2,
        /// <summary>
        /// IBM DB2
        /// </summary>
        DB2 = 3,
        /// <summary>
        /// SQLite.
        /// </summary>
        DbSQLite = 4,
        /// <summary>
        /// MySQL/MariaDB (provider MySql.Data.MySqlClient).
        /// </summary>
        MySql = 5,
        /// <summary>
        /// Sinônimos usados pelos aliases de banco.
        /// </summary>
        None = Unknown,
        DbUnknown = Unknown,
        MSSql = SqlServer,
        DbMSSql = SqlServer,
        DbOracle = Oracle
    }

    /// <summary>
    /// Lista de opções de nível de isolamento.<br/>
    /// Check https://dev.mysql.com/doc/refman/5.7/en/set-transaction.html#isolevel_repeatable-read for explanation on isolation levels
    /// MySQL doesn't support an Unspecified level.
    /// </summary>
    public enum RMSDBIsolationLevel
    {
        /// <summary>
        /// Nível de Isolamento não especificado.
        /// </summary>
        Unspecified = 0,
        /// <summary>
        /// Nível de Isolamento para leitura de dados não confirmados.
        /// </summary>
        ReadUncommitted = 1,
        /// <summary>
        /// Nível de Isolamento para leitura apenas de dados confirmados.
        /// </summary>
        ReadCommitted = 2,
        /// <summary>
        /// Nível de Isolamento para leitura de dados onde oscilações retornam valores diferentes a cada consulta.
        /// </summary>
        Repeatable = 3,
        /// <summary>
        /// Nível de Isolamento para leitura de dados utilizando escala temporal.
        /// </summary>
        Serializable = 4,
        /// <summary>
        /// Nível de Isolamento semelhante a <see cref = "System.Transactions.Isolation.Serializable"/> onde um conjunto de dados
        /// mantido em estado atualizado.
        /// </summary>
        Snapshot = 5,
        /// <summary>
        /// Sinônimos de <see cref="ReadUncommitted"/> e <see cref="ReadCommitted"/>.
        /// </summary>
        ReadUncommited = ReadUncommitted,
        ReadCommited = ReadCommitted,
        ISOLATION_READ_UNCOMMITTED = ReadUncommitted,
        ISOLATION_READ_COMMITTED = ReadCommitted
    }

    //Internal
    enum Operation
    {
        QuerySelect,
        QueryExec
    }

    /// <summary>
    /// Redefinição de <see cref = "System.Data.Common.RowUpdatingEventHandler"/>.
    /// </summary>
    public delegate void RowUpdatingEventHandler(object sender, RowUpdatingEventArgs args);
    public delegate void DataAdapterCreatedEventHandler(object sender, DataAdapterCreatedEventArgs args);
    public delegate void RowReadHandler(object sender, RowReadEventArgs e);
}
