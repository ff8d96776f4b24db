/*
 * Describes one database alias and turns its fields into a connection string and a database
 * service object. Instances come from GetDbAlias, which looks the alias up through DbAliasHelper.
 * OpenConnection and GetConnection then build the string from DbType, DbProvider, server, database
 * and credentials, following the same branches. OpenConnection takes credentials as arguments and
 * opens the service, while GetConnection uses the stored UserName and Password and returns the
 * service unopened. Both return the built string through their ref parameter.
 */
using System;
using System.Data.OracleClient;
using System.Data;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Data.DbSqlServer;
using GARMEREL.Lib.Server.Properties;
using GARMEREL.Lib.Utils;



namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Holds the settings of one alias; the job server, chart and mail reader fields are only
    /// stored here, with defaults set in the constructor.
    /// </summary>
    public class DbAlias
    {
        /// <summary>
        /// Every key fragment after the first three starts with a semicolon, so it can be appended
        /// directly after the Persist Security Info entry.
        /// </summary>
        const string MakeConnectionStringProviderSqlOledb = "Provider=SQLOLEDB.1;";
        const string MakeConnectionStringProviderMsdaora = "Provider=MSDAORA.1;";
        const string MakeConnectionStringPersistSecurityInfoTrue = "Persist Security Info=True";
        const string MakeConnectionStringUserIdDb2 = ";UID=";
        const string MakeConnectionStringUserId = ";User ID=";
        const string MakeConnectionStringPassword = ";Password=";
        const string MakeConnectionStringServer = ";Server=";
        const string MakeConnectionStringDatabase = ";Database=";
        const string MakeConnectionStringDataSource = ";Data Source=";
        const string MakeConnectionStringInitialCatalog = ";Initial Catalog=";
        /// <summary>
        /// Each pattern puts its arguments side by side, so callers pass a key fragment followed by
        /// its value: four pairs for DB2, three for the others, one for the SQL Server catalog.
        /// </summary>
        const string MakeConnectionStringConnectionStringDb2 = "{0}{1}{2}{3}{4}{5}{6}{7}";
        const string MakeConnectionStringConnectionStringOthers = "{0}{1}{2}{3}{4}{5}";
        const string MakeConnectionStringConnectionStringSqlServer = "{0}{1}";

        /// <summary>
        /// getAliasParams falls back to these when the alias has no user or password.
        /// </summary>
        public const string DefaultUserSysdba = "SYSDBA";
        public const string DefaultPasswordSysDba = "masterkey";

        //Campos do ini
        public string Alias { get; set; }
        public DatabaseType DbType { get; set; }
        public ProviderType DbProvider { get; set; }
        public string DBServer { get; set; }
        public string DBName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool RunService { get; set; }
        public int JobServerMaxThreads { get; set; }
        public bool JobServerEnabled { get; set; }
        public bool JobServerProcessPoolEnabled { get; set; }
        public bool JobServerLocalOnly { get; set; }
        public int JobServerPollingInterval { get; set; }
        public int ChartAlertPollingInterval { get; set; }
        public bool ChartAlertEnabled { get; set; }
        public int ChartHistoryPollingInterval { get; set; }
        public bool ChartHistoryEnabled { get; set; }
        public int RSSReaderMailPollingInterval { get; set; }
        public bool RSSReaderMailEnabled { get; set; }

        /// <summary>
        /// Background services start disabled except the job server process pool, with polling
        /// intervals of 20 (10 for the job server) and three job server threads.
        /// </summary>
        public DbAlias()
        {
            RSSReaderMailEnabled = false;
            RSSReaderMailPollingInterval = 20;
            ChartHistoryEnabled = false;
            ChartHistoryPollingInterval = 20;
            ChartAlertEnabled = false;
            ChartAlertPollingInterval = 20;
            JobServerPollingInterval = 10;
            JobServerLocalOnly = false;
            JobServerEnabled = false;
            JobServerProcessPoolEnabled = true;
            JobServerMaxThreads = 3;
        }

        /// <summary>
        /// Pega os dados do usuário/senha no ini caso não esteja preenhido, retorna os default
        /// </summary>
        /// <param name="dbUser">default: SYSDBA</param>
        /// <param name="dbPassword">default: masterkey</param>
        public void getAliasParams(out string dbUser, out string dbPassword)
        {
            // Null and empty are treated the same, and each value falls back on its own, so a
            // blank user with a set password yields SYSDBA plus that password.
            dbUser = String.IsNullOrEmpty(UserName) ? DefaultUserSysdba : UserName;
            dbPassword = String.IsNullOrEmpty(Password) ? DefaultPasswordSysDba : Password;
        }

        /// <summary>
        /// Pega os dados dos parametros de conexão referentes ao alias explicitado.
        /// </summary>
        public static DbAlias GetDbAlias(string alias)
        {
            // The helper is disposed as soon as Find returns, whether or not an alias was found.
            using (DbAliasHelper da = new DbAliasHelper())
            {
                var dbAlias = da.Find(alias);
                // A missing alias raises an exception instead of returning null, so callers get
                // either a DbAlias or an exception.
                if (dbAlias == null)
                    //Alias não encontrado!
                    throw new ApplicationException(Resources.SLibValidLSAliasDBNaoEncontrado);
                return dbAlias;
            }
        }

        /// <summary>
        /// Monta a conexão e retorna ela aberta. Caso ocorra erro, executa uma exception
        /// com o raiseCodeOnError informado.
        /// </summary>
        public IDbServices OpenConnection(string dbUser, string dbPassword, ref string connectionString, SOLRITRALoginErrorCode raiseCodeOnError)
        {
            // Checked before any string is built; after this, the caller's incoming ref value is
            // discarded.
            if (DbType == DatabaseType.None) throw new Exception(Resources.SLibValidLoginTipoBancoDeDadosDesconhecido);
            connectionString = string.Empty;

            // An OLE DB provider prefix is added only when no provider is set, and only for MSSql
            // and Oracle; other types get no prefix.
            if (DbProvider == ProviderType.None)
            {
                if (DbType == DatabaseType.MSSql)
                {
                    connectionString = MakeConnectionStringProviderSqlOledb;
                }
                if (DbType == DatabaseType.Oracle)
                {
                    connectionString = MakeConnectionStringProviderMsdaora;
                }
            }

            connectionString += MakeConnectionStringPersistSecurityInfoTrue;

            // MySql replaces everything built so far, including the prefix and the security entry.
            if (DbProvider == ProviderType.MySql)
            {
                // MySql.Data: servidor, porta e banco em chaves próprias
                connectionString = DbAliasHelper.GetMySqlConnectionString(this, dbUser, dbPassword);
            }
            else if (DbType == DatabaseType.DB2)
            {
                // DB2 uses UID, Server and Database keys, e.g. "Persist Security
                // Info=True;UID=u;Password=p;Server=s;Database=d".
                connectionString += Helpers.FormatString(
                        MakeConnectionStringConnectionStringDb2,
                        MakeConnectionStringUserIdDb2, dbUser,
                        MakeConnectionStringPassword, dbPassword,
                        MakeConnectionStringServer, DBServer,
                        MakeConnectionStringDatabase, DBName
                    );
            }
            else
            {
                connectionString += Helpers.FormatString(
                        MakeConnectionStringConnectionStringOthers,
                        MakeConnectionStringUserId, dbUser,
                        MakeConnectionStringPassword, dbPassword,
                        MakeConnectionStringDataSource, DBServer
                    );
                // Only SQL Server gets a catalog; for other types DBName is not used. With no
                // provider this gives "Provider=SQLOLEDB.1;Persist Security Info=True;User
                // ID=u;Password=p;Data Source=s;Initial Catalog=d".
                if (DbType == DatabaseType.MSSql)
                {
                    connectionString += Helpers.FormatString(
                        MakeConnectionStringConnectionStringSqlServer,
                       MakeConnectionStringInitialCatalog, DBName
                    );
                }
            }

            var dbService = SOLRITRAFluentFactory.Current.DbServices(DbProvider, connectionString, false);
            try
            {
              dbService.OpenConnection();
            }
            catch
            {
              // Any failure while opening becomes a login exception with the caller's code, so
              // callers see one exception type whatever the cause; the original exception is not
              // attached.
              throw new SOLRITRALoginException(raiseCodeOnError);
            }

            return dbService;
        }

        /// <summary>
        /// Pega a connectionString e cria a DbService correspondente. Não abre a conexão.
        /// </summary>
        public IDbServices GetConnection(ref string connectionString)
        {
          // Unlike OpenConnection, the security entry is set before the type check and the
          // provider prefix is put in front of it later, giving the same order. If the type is
          // None, the ref argument already holds this entry when the exception is thrown.
          connectionString = MakeConnectionStringPersistSecurityInfoTrue;
          if (DbType == DatabaseType.None)
            throw new Exception(Resources.SLibValidLoginTipoBancoDeDadosDesconhecido);

          if (DbProvider == ProviderType.None)
          {
            if (DbType == DatabaseType.MSSql)
              connectionString = MakeConnectionStringProviderSqlOledb + connectionString;
            if (DbType == DatabaseType.Oracle)
              connectionString = MakeConnectionStringProviderMsdaora + connectionString;
          }

          if (DbProvider == ProviderType.MySql)
          {
            // MySql.Data: servidor, porta e banco em chaves próprias
            connectionString = DbAliasHelper.GetMySqlConnectionString(this, UserName, Password);
          }
          else if (DbType == DatabaseType.DB2)
          {
            connectionString += Helpers.FormatString(
              MakeConnectionStringConnectionStringDb2,
              MakeConnectionStringUserIdDb2, UserName,
              MakeConnectionStringPassword, Password,
              MakeConnectionStringServer, DBServer,
              MakeConnectionStringDatabase, DBName
            );
          }
          else
          {
            connectionString += Helpers.FormatString(
              MakeConnectionStringConnectionStringOthers,
              MakeConnectionStringUserId, UserName,
              MakeConnectionStringPassword, Password,
              MakeConnectionStringDataSource, DBServer
            );
            if (DbType == DatabaseType.MSSql)
              connectionString += Helpers.FormatString(MakeConnectionStringConnectionStringSqlServer, MakeConnectionStringInitialCatalog, DBName);
          }

          // The service is returned unopened, so bad settings surface only when the caller opens
          // it, not as a login exception.
          return SOLRITRAFluentFactory.Current.DbServices(DbProvider, connectionString, false);
        }
    }
}
