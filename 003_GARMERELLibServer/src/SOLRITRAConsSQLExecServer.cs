/*
 * Serves stored SQL sentences of the GCONSSQL entity. It looks them up, runs them or ad-hoc SQL,
 * reads their parameters, schema and title, and checks whether stored procedures exist. Public
 * query methods call InitServer, directly or through an overload, and then delegate to one
 * SOLRITRAConsSQLModule that is created on first use and released in Dispose. Several overloads
 * change the shared DBS.SkipSecurity flag for one call and restore it in a finally block, so the
 * previous setting comes back even when the query throws. Sentence lookups also apply field-level
 * security when a context is given.
 */
using GARMEREL.Lib.Criptografia;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Log;
using GARMEREL.Lib.Server.Properties;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;


namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Servidor da entidade GCONSSQL.
    /// </summary>
    [SOLRITRAServerInfoAttribute("", "")]
    public class SOLRITRAConsSQLExecServer : SOLRITRAServer, IRMSConsSQLExecServer
    {
        #region IRMSConsSQLExecServer

        #region Server

        /// <summary>
        /// StoredProcedureExists compares against this value when it builds a custom database
        /// connection, so with ReadCommitted the read-committed flag it passes is true.
        /// </summary>
        protected override RMSDBIsolationLevel DefaultIsolationLevel => RMSDBIsolationLevel.ReadCommitted;

        /// <summary>
        /// Backing field for ConsSQLMod. It stays null until first use and Dispose sets it back to
        /// null, so any access after Dispose builds a new module.
        /// </summary>
        private SOLRITRAConsSQLModule _consSQLParserMod = null;

        private SOLRITRAConsSQLModule ConsSQLMod
        {
            get
            {
                // The module is created once per server instance and every later call reuses it.
                if (_consSQLParserMod == null)
                {
                    _consSQLParserMod = CreateModule<SOLRITRAConsSQLModule>();

                    //Essa carga já está "se comportando".
                    _consSQLParserMod.DbServicesIsReadCommittedAlready = true;
                }

                return _consSQLParserMod;
            }
        }

        /// <summary>
        /// Provedor do serviço de verificação de segurança de campo. Criado para facilitar a criação de cenários de teste.
        /// </summary>
        private IRMSFieldsSecurity FieldsSecurityProvider
        {
            get
            {
                // Returns the shared SOLRITRAFieldsSecurity.Instance, not an object owned by this
                // server.
                return SOLRITRAFieldsSecurity.Instance;
            }
        }

        #endregion

        #region Métodos

        /// <summary>
        /// Função que retorna o tipo de banco de dados que o GARMEREL está verificando
        /// </summary>
        public string GetDatabaseType()
        {
            // InitServer must run before ConsSQLMod or DBS is used. Each query method below calls
            // it first.
            InitServer();
            return ConsSQLMod.GetDatabaseType();
        }

        /// <summary>
        /// Busca uma sentenca SQL, contendo os dados da sentenca SQL e da conexão.
        /// </summary>
        /// <param name="codSentenca">Codigo da sentenca SQL.</param>
        /// <returns>Retorna um DataSet contendo as informações da sentenca no GCONSSQL e do banco GDBCONEXAO.</returns>
        public DataSet GetConsSql(int coligada, string sistema, string codSentenca)
        {
            // The overloads chain down to the five-argument version. Here searchColigadaGlobal
            // defaults to false and context to null, so no field security is applied.
            return GetConsSql(coligada, sistema, codSentenca, false);
        }
		
        public DataSet GetConsSql(int coligada, string sistema, string codSentenca, SOLRITRAContext context)
        {
            return GetConsSql(coligada, sistema, codSentenca, false, context);
        }

        /// <summary>
        /// Busca uma sentenca SQL, contendo os dados da sentenca SQL e da conexão.
        /// </summary>
        /// <param name="codSentenca">Codigo da sentenca SQL.</param>
        /// <param name="searchColigadaGlobal">Flag que ativa ou desativa a busca de informações na GCONSSQL com coligada = 0</param>
        /// <returns>Retorna um DataSet contendo as informações da sentenca no GCONSSQL e do banco GDBCONEXAO.</returns>
        public DataSet GetConsSql(int coligada, string sistema, string codSentenca, bool searchColigadaGlobal)
        {
            return GetConsSql(coligada, sistema, codSentenca, searchColigadaGlobal, null);
        }

        /// <summary>
        /// Busca uma sentenca SQL, contendo os dados da sentenca SQL e da conexão.
        /// </summary>
        /// <param name="codSentenca">Codigo da sentenca SQL.</param>
        /// <param name="searchColigadaGlobal">Flag que ativa ou desativa a busca de informações na GCONSSQL com coligada = 0</param>
        /// <returns>Retorna um DataSet contendo as informações da sentenca no GCONSSQL e do banco GDBCONEXAO.</returns>
        public DataSet GetConsSql(int coligada, string sistema, string codSentenca, bool searchColigadaGlobal, SOLRITRAContext context)
        {
            InitServer();
            DataSet ds = new DataSet("CONSSQL");
            // The key array must follow the order coligada, sistema, codSentenca, which is how the
            // module receives it.
            ConsSQLMod.ReadConsSQL(ds, new object[] { coligada, sistema, codSentenca }, searchColigadaGlobal);

            DataTable dt = ds.Tables["GCONSSQL"];
            // An empty GCONSSQL table means the sentence was not found. The message joins the
            // resource text with the keys, for example
            // "Coligada:1\nSistema:G\nCod.Sentenca:ABC\n".
            if (dt.Rows.Count == 0)
                throw new SOLRITRAApplicationException(String.Format(Resources.SErrorConsSqlNotFound, codSentenca) +
                                                   String.Format("Coligada:{0}\nSistema:{1}\nCod.Sentenca:{2}\n", coligada, sistema, codSentenca));

            // Security runs only after the sentence is known to exist.
            ApplySecurity(ds, coligada, context);
            return ds;
        }

        private void ApplySecurity(DataSet dataSet, int coligada, SOLRITRAContext context)
        {
            // A null context skips all security, and the dataset is returned exactly as read.
            if (context == null) return;

            // Takes the dataset's first table by position, not by the name GCONSSQL, and uses the
            // context's user code.
            this.ReadSecurityData(dataSet.Tables[0], coligada, context.CodUsuario);

            // After security data is loaded, field security is applied to the whole dataset in
            // Reading mode.
            this.FieldsSecurityProvider.ApplySecurity(dataSet, SecurityContext.Reading);
        }

        public DataTable ExecSQL(string sql, params object[] parameters)
        {
            InitServer();
            // Ad-hoc SQL goes to the module without a coligada, application or user.
            return ConsSQLMod.ExecSQL(sql, parameters);
        }

        [Obsolete("Não utilizar esse método pois ele será removido na versão 10.80. " +
                  "Favor utilizar o seguinte overload: DataTable ExecSQL(int coligada, string sistema, " +
                  "string codSentenca, string usuario, params object[] parameters)", true)]
        public DataTable ExecSQL(int codColigada, string codAplicacao, string codSentenca, params object[] parameters)
        {
            InitServer();
            System.Type registerType;
            return ConsSQLMod.ExecSQL(codColigada, codAplicacao, codSentenca, out registerType, parameters);
        }

        public DataTable ExecSQL(string SQL, int codColigada, string codAplicacao, string codUsuario, params object[] parameters)
        {
            InitServer();

            // The parameters are found by parsing the SQL text through DBS, not by reading a
            // stored sentence.
            DataTable dtParameters = SOLRITRAConsSQLItem.GetSQLParameters(DBS, SQL);

            // When the SQL has no parameters, the caller's parameters argument is ignored.
            if (dtParameters == null || dtParameters.Rows.Count == 0)
            {
                return ConsSQLMod.ExecSQL(SQL, codColigada, codAplicacao, codUsuario);
            }
            else
            {
                // If the SQL has parameters but the caller passed none, an array of nulls sized to
                // the parameter count is sent. For example, two parameters give new object[2].
                if (parameters.Length == 0)
                    return ConsSQLMod.ExecSQL(SQL, codColigada, codAplicacao, codUsuario, new object[dtParameters.Rows.Count]);
                else
                    return ConsSQLMod.ExecSQL(SQL, codColigada, codAplicacao, codUsuario, parameters);
            }
        }

        public DataTable ExecSQL(string SQL, int codColigada, string codAplicacao, string codUsuario, DataTable parameters)
        {
            InitServer();
            // A non-empty parameter table is passed as the single element of an object array. A
            // null or empty table runs the SQL with no parameters.
            if (parameters == null || parameters.Rows.Count == 0)
                return ConsSQLMod.ExecSQL(SQL, codColigada, codAplicacao, codUsuario);
            else
                return ConsSQLMod.ExecSQL(SQL, codColigada, codAplicacao, codUsuario, new object[] { parameters });
        }

        public DataTable ExecSQL(string SQL, int codColigada, string codAplicacao, string codUsuario, bool skipSecurity, params object[] parameters)
        {
            InitServer();

            // Saves the current flag so the finally block can restore it.
            bool oldValue = DBS.SkipSecurity;

            try
            {
                DBS.SkipSecurity = skipSecurity;
                // The skip flag is set on DBS and is also passed to the module along with the
                // SOLRITRASecurityUtilsMod type.
                return ConsSQLMod.ExecSQL(SQL, codColigada, codAplicacao, codUsuario, skipSecurity, typeof(SOLRITRASecurityUtilsMod), parameters);
            }
            finally
            {
                DBS.SkipSecurity = oldValue;
            }
        }

        public DataTable ExecSQL(int codColigada, string codAplicacao, string codSentenca, string codUsuario, params object[] parameters)
        {
            InitServer();
            return ConsSQLMod.ExecSQL(codColigada, codAplicacao, codSentenca, codUsuario, parameters);
        }

        public DataTable ExecSQLWithParamsNameValue(int codColigada, string codAplicacao, string codSentenca, string codUsuario, string context, params object[] parameters)
        {
            InitServer();
            return ConsSQLMod.ExecSQLWithParamsNameValue(codColigada, codAplicacao, codSentenca, codUsuario, context, parameters);
        }

        public DataTable ExecSQL(int codColigada, string codAplicacao, string codSentenca, string codUsuario, string filter, object[] parameters)
        {
            InitServer();
            return ConsSQLMod.ExecSQL(codColigada, codAplicacao, codSentenca, codUsuario, filter, parameters);
        }

        public DataTable ExecSQL(int codColigada, string codAplicacao, string codSentenca, bool skipSecurity, DataTable parameters)
        {
            InitServer();
            return ConsSQLMod.ExecSQL(codColigada, codAplicacao, codSentenca, skipSecurity, false, parameters);
        }

        public DataTable ExecSQL(int codColigada, string codAplicacao, string codSentenca, string codUsuario, bool skipSecurity, params object[] parameters)
        {
            // The start time is taken before InitServer, so the recorded elapsed time includes
            // initialization.
            DateTime dt0 = DateTime.Now;
            InitServer();

            bool oldValue = DBS.SkipSecurity;

            try
            {
                DBS.SkipSecurity = skipSecurity;

                // The overload called here takes no skip flag, so the skipSecurity value reaches
                // this call only through DBS.SkipSecurity set just above.
                DataTable dtResult = ExecSQL(codColigada, codAplicacao, codSentenca, codUsuario, parameters);
                // Stores the elapsed time as the "##ExecSqlServerFull" extended property in
                // TimeSpan text form, such as "00:00:01.2500000".
                DataProps.AddExtendedProperty(dtResult, "##ExecSqlServerFull", (DateTime.Now - dt0).ToString());
                return dtResult;
            }
            catch (Exception e)
            {
                // Any exception inside the try is rethrown as SOLRITRAValidateException. The new
                // exception carries only the original message under the resource text, not the
                // original exception type or stack.
                throw new SOLRITRAValidateException(Resources.SGlbMsgErroSentenca + Environment.NewLine + Resources.SGlbMsgErroSentencaError + e.Message);
            }
            finally
            {
                DBS.SkipSecurity = oldValue;
            }
        }

        public DataTable GetSQLParameters(string sql)
        {
            InitServer();
            return SOLRITRAConsSQLItem.GetSQLParameters(DBS, sql);
        }

        public DataTable GetSQLParameters(string sql, bool getTypesFromDB = true)
        {
            InitServer();
            // getTypesFromDB defaults to true and is passed straight to the parser.
            return SOLRITRAConsSQLItem.GetSQLParameters(DBS, sql, getTypesFromDB);
        }

        public DataTable GetSQLParameters(int codColigada, string codAplicacao, string codSentenca)
        {
            InitServer();
            return ConsSQLMod.GetSQLParameters(codColigada, codAplicacao, codSentenca);
        }

        public DataTable GetSQLParameters(int codColigada, string codAplicacao, string codSentenca, bool getTypesFromDB = true)
        {
            InitServer();
            return ConsSQLMod.GetSQLParameters(codColigada, codAplicacao, codSentenca, getTypesFromDB);
        }

        public string GetSQLClause(string sql, SQLClause sqlClause)
        {
            InitServer();
            return ConsSQLMod.GetSQLClause(sql, sqlClause);
        }

        public DataTable GetSQLTableSchema(int codColigada, string codAplicacao, string codSentenca)
        {
            return GetSQLTableSchema(codColigada, codAplicacao, codSentenca, string.Empty);
        }

        public DataTable GetSQLTableSchema(int codColigada, string codAplicacao, string codSentenca, string cnnStr)
        {
            InitServer();
            return ConsSQLMod.GetSQLTableSchema(codColigada, codAplicacao, codSentenca, cnnStr);
        }

        public string GetConsSqlName(int codColigada, string codAplicacao, string codSentenca)
        {
            InitServer();

            SOLRITRAConsSQLItem item = SOLRITRAConsSQLItem.Get(DBS, codColigada, codAplicacao, codSentenca);

            // If the item's Titulo is null or empty, TITULO is read directly from GCONSSQL with
            // the same three keys and converted with Convert.ToString. Otherwise the item's title
            // is returned.
            return string.IsNullOrEmpty(item.Titulo) ? Convert.ToString(DBS.QueryValue(null, @"
        SELECT TITULO FROM GCONSSQL (NOLOCK)
        WHERE CODCOLIGADA = :CODCOLIGADA
          AND APLICACAO = :APLICACAO
          AND CODSENTENCA = :CODSENTENCA", codColigada, codAplicacao, codSentenca)) : item.Titulo;
        }

        public Dictionary<string, object> GetConsSqlAndSchemaAndParameters(int coligada, string sistema, string codSentenca)
        {
            // Parameters are requested with getTypesFromDB set to true. The results are returned
            // under the keys "tableParams", "tableSchema" and "dsConsSQL".
            using (DataTable dtb = GetSQLParameters(coligada, sistema, codSentenca, true))
            {
                using (DataTable dts = GetSQLTableSchema(coligada, sistema, codSentenca))
                {
                    // A schema table with an empty name is renamed "Table1".
                    if (string.IsNullOrEmpty(dts?.TableName))
                        dts.TableName = "Table1";

                    // Calls GetConsSql without a context, so no field security is applied to this
                    // dataset.
                    using (DataSet dds = GetConsSql(coligada, sistema, codSentenca))
                    {
                        var dict = new Dictionary<string, object>() { { "tableParams", dtb }, { "tableSchema", dts }, { "dsConsSQL", dds } };
                        return dict;
                    }
                }
            }
        }

        public bool StoredProcedureExists(string storedProcedure, int idDbConnection)
        {
            InitServer();

            IDbServices dbLocal = DBS;

            Type tSentencaSQL;
            // Fetches the stored connection string for idDbConnection. Decrypting it decides
            // whether the check runs on a separate connection or on the current DBS.
            string storedSentencaSQLConnStr = ConsSQLMod.GetSentencaSQLConnStr(idDbConnection, out tSentencaSQL);
            SOLRITRACriptografia cripto = new SOLRITRACriptografia();
            string connStr = cripto.GetDecryptedConnectionString(storedSentencaSQLConnStr);

            if (connStr != null)
                dbLocal = SOLRITRAConsSQLModule.GetCustomDBSFromConnectionString(DBS, connStr, DefaultIsolationLevel == RMSDBIsolationLevel.ReadCommitted);

            // On external bases, upper-casing is turned off so the procedure name keeps its given
            // case.
            if (dbLocal.IsExternalBase) dbLocal.SkipUpperCase = true;

            string sqlSP = null;

            // SQL Server looks in sysobjects for type 'P'. Oracle looks in user_objects and
            // upper-cases the name. Any other database returns true without querying.
            if (dbLocal.IsSqlServer)
                sqlSP = "select name from dbo.sysobjects where type ='P' and name = :SPNAME";
            else if (dbLocal.IsOracle)
                sqlSP = "select object_name from user_objects where object_type = 'PROCEDURE' and object_name = UPPER(:SPNAME)";
            else
                return true;

            return dbLocal.QueryFind(sqlSP, storedProcedure);
        }

        public string GetSQLExtendedSecurity(string sqlText, object[] parameters)
        {
            InitServer();

            IDbServices dbLocal = DBS;
            // The command is built from the original text and parameters, and the
            // extended-security validation uses it.
            using (DbCommand command = dbLocal.CreateCommand(sqlText, parameters))
            {
                DataTable tableParam = new DataTable();

                // On Oracle the parameter table is made case-sensitive before it is handed to
                // validation.
                if (dbLocal.IsOracle)
                    tableParam.CaseSensitive = true;

                using (SOLRITRAExtSecurity extSecurity = new SOLRITRAExtSecurity(dbLocal))
                {
                    // When extended security is off, the SQL text is returned unchanged.
                    if (extSecurity.IsSecurityOn())
                        sqlText = dbLocal.ValidateExtendedSecurity(sqlText, parameters, command, tableParam, extSecurity);

                    return sqlText;
                }
            }
        }

        public System.Data.DataTable RunStoredProcedure(string procedure, DataTable parameters)
        {
            InitServer();
            return ConsSQLMod.RunStoredProcedure(procedure, parameters);
        }

        public System.Data.DataTable GetProcedureParameters(string procedure)
        {
            InitServer();
            return ConsSQLMod.GetProcedureParameters(procedure);
        }

        public override void Dispose()
        {
            // Disposes the lazily created module if it exists, then clears the field before base
            // cleanup.
            if (_consSQLParserMod != null)
                _consSQLParserMod.Dispose();

            _consSQLParserMod = null;
            base.Dispose();
        }
        #endregion

        #endregion
    }
}
