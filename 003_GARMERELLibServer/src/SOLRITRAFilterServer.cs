/*
 * Serves saved grid filters, SQL-query lookups and related metadata to clients, reading and
 * writing the GFILTROS and GCONDICAO tables and a few dictionary and permission tables. Each
 * public method calls InitServer first and then works through the shared DBS database service,
 * opening and closing its connection around its queries. Several reads run with DBS.SkipSecurity
 * and DBS.SkipSecurityCollumns switched on, and those flags are put back in a finally block.
 * SaveFilter writes the filter header and then its conditions. GetSQLQuery resolves a composite
 * sentence code, falling back to a context application and a global company row.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using GARMEREL.Lib.Data;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Server class for filter storage and lookup, holding no fields of its own; all state lives in
    /// the inherited DBS object, which every method reconfigures and reopens per call.
    /// </summary>
    [SOLRITRAServerInfo("", "")]
    public class SOLRITRAFilterServer : SOLRITRAServer, IRMSFilterServer, IRMSServerAutoRegister, IDisposable
    {
        /// <summary>
        /// Returns the filters a user may pick for a table, ordered by description, with each
        /// filter's image. The RESTRICAO subquery collects IDs of filters having any condition on a
        /// column that one of the user's active profiles (STATUS = 1) marks with INDPODECONSULTAR =
        /// 'F' for this table. The LEFT JOIN plus RESTRICAO.ID IS NULL then drops exactly those
        /// filters. Only the user's own filters and shared ones (null CODUSUARIO) are kept, and
        /// only those with CONVERTIDO 'W32' or 'NET'.
        /// </summary>
        public DataTable ReadFilterList(int CodColigada, string CodAplicacao, string CodTabela, string CodUsuario)
        {
            InitServer();
            // Table names are compared upper-case here and in SaveFilter, which upper-cases TABELA
            // before saving.
            CodTabela = CodTabela.ToUpper();

            string subsql = string.Empty;
            string AppClause = string.Empty;
            
            object[] parms = null;
            if (!string.IsNullOrEmpty(CodAplicacao))
            {
                // The application clause is appended only when an application is given; otherwise
                // filters of every application for the table are listed.
                AppClause = " AND GF.CODAPLICACAO = :CODAPLICACAO";
            }

            #region Tratar filtros restritos

            subsql = @"SELECT GF.CODCOLIGADA, GF.ID, GF.DESCRICAO, GF.CODUSUARIO, GF.PADRAO, GF.TOOLBAR, GF.IDINTERNO, IMG.IMAGEM
               FROM GFILTROS GF(NOLOCK)
               LEFT JOIN GIMAGEM IMG(NOLOCK) ON (IMG.ID = GF.IDIMAGEM)
               LEFT JOIN(SELECT GF.ID
                         FROM GFILTROS GF
                         JOIN GCONDICAO GC ON GF.ID = GC.IDFILTRO AND GF.CODCOLIGADA = GC.CODCOLIGADA
                         JOIN (
                               SELECT DISTINCT COLUNA
                               FROM GAUTZTAB(NOLOCK)
                               JOIN GPERFIL(NOLOCK) ON GAUTZTAB.CODPERFIL = GPERFIL.CODPERFIL AND GAUTZTAB.CODSISTEMA = GPERFIL.CODSISTEMA
                               JOIN GUSRPERFIL(NOLOCK) ON GPERFIL.CODPERFIL = GUSRPERFIL.CODPERFIL AND GPERFIL.CODSISTEMA = GUSRPERFIL.CODSISTEMA
                               WHERE TABELA = :CODTABELA AND GUSRPERFIL.CODCOLIGADA = :CODCOLIGADA AND INDPODECONSULTAR = 'F' AND GPERFIL.STATUS = 1 
                                     AND GUSRPERFIL.CODUSUARIO = :CODUSUARIO
                               ) RESTRITO ON GC.CAMPO = RESTRITO.COLUNA
                         WHERE GC.CODCOLIGADA = :CODCOLIGADA
	                       ) RESTRICAO ON GF.ID = RESTRICAO.ID
               WHERE RESTRICAO.ID IS NULL AND GF.CODCOLIGADA = :CODCOLIGADA AND GF.TABELA = :CODTABELA " + AppClause + @"
                     AND(GF.CODUSUARIO = :CODUSUARIO OR GF.CODUSUARIO IS NULL)
                     AND(GF.CONVERTIDO = 'W32' OR GF.CONVERTIDO = 'NET')
               ORDER BY GF.DESCRICAO";

            // The array holds one value per distinct placeholder, in order of first appearance:
            // CODTABELA, CODCOLIGADA, CODUSUARIO, then CODAPLICACAO only when AppClause added it.
            // Repeated placeholders such as :CODCOLIGADA appear once.
            if (string.IsNullOrEmpty(CodAplicacao))
                parms = new object[] { CodTabela.ToUpper(),
                                       CodColigada, 
                                       CodUsuario};
            else
                parms = new object[] { CodTabela.ToUpper(),
                                       CodColigada, 
                                       CodUsuario,
                                       CodAplicacao};
             
            #endregion
            
            DataSet Dataset = new DataSet();

            DBS.OpenConnection();
            // The current flags are captured before being overridden so the finally block can
            // restore whatever the caller had, not just false.
            bool SkipSecurity = DBS.SkipSecurity;
            bool SkipSecurityCollumns = DBS.SkipSecurityCollumns;
            try
            {
                DBS.SkipSecurity = true;
                DBS.SkipSecurityCollumns = true;
                DBS.QueryFill(Dataset, "GFILTROS", subsql, parms);
            }
            finally
            {
                DBS.SkipSecurity = SkipSecurity;
                DBS.SkipSecurityCollumns = SkipSecurityCollumns;
                DBS.CloseConnection();
            }

            // QueryFill created the single "GFILTROS" table, so index 0 is that result.
            return Dataset.Tables[0];
        }

        /// <summary>
        /// Loads one filter as a dataset with a "GFILTROS" header table (at most one row for the
        /// key) and a "GCONDICAO" table of its conditions ordered by ORDEM. Both queries share the
        /// same two parameters, company and filter ID.
        /// </summary>
        public DataSet ReadFilter(int CodColigada, int ID)
        {
            InitServer();

            DataSet retorno = new DataSet();    

            DBS.OpenConnection();
            try
            {
                object[] parms = new object[] { CodColigada, 
                                      ID};

            

                using (DataSet Dataset = new SOLRITRAFilterData())
                {
                    bool SkipSecurity = DBS.SkipSecurity;
                    bool SkipSecurityCollumns = DBS.SkipSecurityCollumns;
                    try
                    {
                        DBS.SkipSecurity = true;
                        DBS.SkipSecurityCollumns = true;
                        DBS.QueryFill(Dataset, "GFILTROS", @"SELECT  GFILTROS.CODCOLIGADA, 
                      GFILTROS.ID, 
                      GFILTROS.CODAPLICACAO, 
                      GFILTROS.TABELA, 
                      GFILTROS.DESCRICAO, 
                      GFILTROS.CONFIG, 
                      GFILTROS.CODUSUARIO, 
                      GFILTROS.CONVERTIDO, 
                      GFILTROS.PADRAO, 
                      GFILTROS.TOOLBAR, 
                      GFILTROS.IDINTERNO, 
                      GIMAGEM.IMAGEM
 
              FROM    GFILTROS (NOLOCK)

                      LEFT JOIN GIMAGEM (NOLOCK) ON 
                      (GIMAGEM.ID = GFILTROS.IDIMAGEM)

              WHERE   GFILTROS.CODCOLIGADA = :CODCOLIGADA 
                AND   GFILTROS.ID = :ID", parms);


                        DBS.QueryFill(Dataset, "GCONDICAO", @"SELECT  CODCOLIGADA, IDFILTRO, ID, OPERADOR, VALOR, OPERADORLOGICO, ORDEM, OPERADOR2, VALOR2, CAMPO, PARENT, TIPO, FIXO, OCULTO,
                      ACTION, KEYFIELD, SEARCHFIELD 

              FROM    GCONDICAO (NOLOCK) 

              WHERE   CODCOLIGADA = :CODCOLIGADA 
                AND   IDFILTRO = :ID 

              ORDER BY ORDEM", parms);
                    }
                    finally 
                    {
                        // Security flags are restored before the merge and before the outer
                        // finally closes the connection.
                        DBS.SkipSecurity = SkipSecurity;
                        DBS.SkipSecurityCollumns = SkipSecurityCollumns;
                    }
                    
                    retorno.Merge(Dataset);
                }
            }
            finally
            {
                DBS.CloseConnection();
            }

            return retorno;
        }

        /// <summary>
        /// Looks up a filter by company and description alone. It returns the ID of the first row
        /// the query yields, or ID 0 and false when none match.
        /// </summary>
        public bool GetFilterID(int CodColigada, string Descricao, out int ID)
        {
            InitServer();

            string query;

            using (DataSet Dataset = new DataSet())
            {
                query = "SELECT ID FROM GFILTROS (NOLOCK) WHERE CODCOLIGADA = :CODCOLIGADA AND DESCRICAO = :DESCRICAO";

                object[] parms = new object[] { CodColigada, 
                                          Descricao };

                DBS.OpenConnection();
                try
                {
                    DBS.QueryFill(Dataset, "GFILTROS", query, parms);
                }
                finally
                {
                    DBS.CloseConnection();
                }

                // Zero rows means no filter with that description, which is reported through ID =
                // 0 and false.
                if (Dataset.Tables[0].Rows.Count > 0)
                {
                    ID = Convert.ToInt32(Dataset.Tables[0].Rows[0]["ID"]);
                    return true;
                }
                else
                {
                    ID = 0;
                    return false;
                }
            }
        }

        /// <summary>
        /// Same lookup as the overload above but narrowed by application and table. The four values
        /// follow the placeholder order in the query.
        /// </summary>
        public bool GetFilterID(int CodColigada, string CodAplicacao, string Tabela, string Descricao, out int ID)
        {
            InitServer();

            string query;

            using (DataSet Dataset = new DataSet())
            {
                query = "SELECT ID FROM GFILTROS (NOLOCK) WHERE CODCOLIGADA = :CODCOLIGADA AND CODAPLICACAO = :CODAPLICACAO AND TABELA = :TABELA AND DESCRICAO = :DESCRICAO";

                object[] parms = new object[] { CodColigada, 
                                          CodAplicacao,
                                          Tabela,
                                          Descricao };

                DBS.OpenConnection();
                try
                {
                    DBS.QueryFill(Dataset, "GFILTROS", query, parms);
                }
                finally
                {
                    DBS.CloseConnection();
                }

                if (Dataset.Tables[0].Rows.Count > 0)
                {
                    ID = Convert.ToInt32(Dataset.Tables[0].Rows[0]["ID"]);
                    return true;
                }
                else
                {
                    ID = 0;
                    return false;
                }
            }
        }

        /// <summary>
        /// Looks up a filter by company, application, table and description. A null or empty
        /// CodUsuario matches only shared filters through CODUSUARIO IS NULL; otherwise it matches
        /// only that user's filter.
        /// </summary>
        public bool GetFilterIDNotUserFilter(int CodColigada, string CodAplicacao, string Tabela, string Descricao, string CodUsuario, out int ID)
        {
            InitServer();

            string query;

            using (DataSet Dataset = new DataSet())
            {
                query = @"  SELECT ID FROM GFILTROS (NOLOCK) 
                                                      WHERE CODCOLIGADA = :CODCOLIGADA 
                                                        AND CODAPLICACAO = :CODAPLICACAO 
                                                        AND TABELA = :TABELA 
                                                        AND DESCRICAO = :DESCRICAO
                                                        AND CODUSUARIO " 
                                                        + (String.IsNullOrEmpty(CodUsuario) ? "IS NULL" : " = :CODUSUARIO");

                // The user value is appended only when the query text contains :CODUSUARIO, so the
                // array length always equals the number of placeholders.
                object[] parms = String.IsNullOrEmpty(CodUsuario)
                                 ? new object[] { CodColigada, 
                                                  CodAplicacao,
                                                  Tabela,
                                                  Descricao }
                                 : new object[] { CodColigada, 
                                                  CodAplicacao,
                                                  Tabela,
                                                  Descricao,
                                                  CodUsuario };

                DBS.OpenConnection();
                try
                {
                    DBS.QueryFill(Dataset, "GFILTROS", query, parms);
                }
                finally
                {
                    DBS.CloseConnection();
                }

                if (Dataset.Tables[0].Rows.Count > 0)
                {
                    ID = Convert.ToInt32(Dataset.Tables[0].Rows[0]["ID"]);
                    return true;
                }
                else
                {
                    ID = 0;
                    return false;
                }
            }
        }

        /// <summary>
        /// Validates and persists the filter in dataSet, where the "GFILTROS" header is taken from
        /// Rows[0] and "GCONDICAO" holds its conditions. It may change the header's ID, IDINTERNO
        /// and TABELA and the conditions' keys in place before updating both tables.
        /// </summary>
        public void SaveFilter(ref DataSet dataSet)
        {
            InitServer();

            DataTable Table = dataSet.Tables["GFILTROS"];
            DataTable ConditionTable = dataSet.Tables["GCONDICAO"];

            string Query;

            DBS.OpenConnection();
            try
            {
                // A deleted header row's values cannot be read, so validation and key assignment
                // are skipped and the method goes straight to the updates, which apply the
                // deletion.
                if (Table.Rows[0].RowState != DataRowState.Deleted)
                {
                    Table.Rows[0]["TABELA"] = Convert.ToString(Table.Rows[0]["TABELA"]).ToUpper();
                    string descricao = Convert.ToString(Table.Rows[0]["DESCRICAO"]);

                    if (string.IsNullOrEmpty(descricao))
                        throw new SOLRITRAApplicationException(GARMEREL.Lib.Server.Properties.Resources.SLibValidNomeFiltroDeveSerInformado);

                    #region  Verificar nome de filtro igual
                    using (DataSet ds = new DataSet())
                    {
                        // Looks for another filter visible to the same user (own or shared) with
                        // the same application, table and description. ID <> :ID excludes the row
                        // being saved, so re-saving an existing filter unchanged passes.
                        Query =
                            "SELECT ID FROM GFILTROS (NOLOCK) \r\n" +
                            "              WHERE CODCOLIGADA = :CODCOLIGADA\r\n" +
                            "                AND (CODUSUARIO = :CODUSUARIO OR CODUSUARIO IS NULL)\r\n" +
                            "                AND (CONVERTIDO = 'W32' OR CONVERTIDO = 'NET')\r\n" +
                            "                AND CODAPLICACAO = :CODAPLICACAO\r\n" +
                            "                AND TABELA = :TABELA\r\n" +
                            "                AND DESCRICAO = :DESCRICAO\r\n" +
                            "                AND ID <> :ID";

                        DBS.QueryFill(ds, "VER", Query,
                                                     new object[]{Table.Rows[0]["CODCOLIGADA"],
                                                                  Convert.ToString(Table.Rows[0]["CODUSUARIO"]),
                                                                  Convert.ToString(Table.Rows[0]["CODAPLICACAO"]),
                                                                  Convert.ToString(Table.Rows[0]["TABELA"]),
                                                                  descricao,
                                                                  Table.Rows[0]["ID"]});

                        // The extra "FiltroExistente" argument is passed along with the message in
                        // the exception.
                        if (ds.Tables[0].Rows.Count > 0)
                            throw new SOLRITRAApplicationException(GARMEREL.Lib.Server.Properties.Resources.SLibValidJaExisteFiltroComEsteNome, null, "FiltroExistente");
                    }
                    #endregion

                    // ID 0 marks a new filter, which is given the next number within its company.
                    if (Convert.ToInt32(Table.Rows[0]["ID"]) == 0)
                    {
                        using (DataSet dsAutoInc = new DataSet())
                        {
                            DBS.QueryFill(dsAutoInc, "AUTOINC", "SELECT MAX(ID) FROM GFILTROS (NOLOCK) WHERE CODCOLIGADA = :CODCOLIGADA",
                                                                 new object[] { Table.Rows[0]["CODCOLIGADA"] });

                            object o = dsAutoInc.Tables[0].Rows[0][0];
                            // For example, with a highest ID of 41 in company 5, the new ID
                            // becomes 42 and IDINTERNO becomes "5-42". MAX returns DBNull when the
                            // company has no filters, which yields ID 1.
                            if (o != null && o != DBNull.Value)
                                Table.Rows[0]["ID"] = Convert.ToInt32(o) + 1;
                            else
                                Table.Rows[0]["ID"] = 1;

                        }

                        Table.Rows[0]["IDINTERNO"] = string.Format("{0}-{1}", Table.Rows[0]["CODCOLIGADA"], Table.Rows[0]["ID"]);
                    }

                    // Every live condition row is re-pointed to the header's company and ID, which
                    // covers a freshly assigned ID. Deleted rows are skipped because their fields
                    // cannot be written.
                    foreach (DataRow registro in ConditionTable.Rows)
                    {
                        if (registro.RowState != DataRowState.Deleted)
                        {
                            if (!registro["CODCOLIGADA"].Equals(Table.Rows[0]["CODCOLIGADA"]))
                                registro["CODCOLIGADA"] = Table.Rows[0]["CODCOLIGADA"];

                            if (!registro["IDFILTRO"].Equals(Table.Rows[0]["ID"]))
                                registro["IDFILTRO"] = Table.Rows[0]["ID"];
                        }
                    }
                }

                // The header table is updated before the conditions table.
                DBS.SetUpdateParts(dataSet.Tables["GFILTROS"], "GFILTROS");
                DBS.QueryUpdate(dataSet, "GFILTROS");
                DBS.SetUpdateParts(dataSet.Tables["GCONDICAO"], "GCONDICAO");
                DBS.QueryUpdate(dataSet, "GCONDICAO");
            }
            finally
            {
                DBS.CloseConnection();
            }
        }

        /// <summary>
        /// Convenience overload that discards the isExternal flag.
        /// </summary>
        public void GetSQLQuery(int CodColigada, string CodAplicacao, string CodAplicacaoContext, string CodSentenca, out string Titulo, out string SQL)
        {
            bool ignore;
            GetSQLQuery(CodColigada, CodAplicacao, CodAplicacaoContext, CodSentenca, out Titulo, out SQL, out ignore);
        }

        /// <summary>
        /// Resolves a stored query from GCONSSQL into a title and SQL text. CodSentenca may carry
        /// prefixes separated by ';'. For "3;ABC;XYZ", the first segment parses as an integer and
        /// replaces CodColigada with 3, then "ABC" replaces CodAplicacao and "XYZ" is the sentence
        /// code. For "ABC;XYZ", the integer parse fails, so nothing changes at the first step and
        /// the second step takes "ABC" as the application.
        /// </summary>
        public void GetSQLQuery(int CodColigada, string CodAplicacao, string CodAplicacaoContext, string CodSentenca, out string Titulo, out string SQL, out bool isExternal)
        {
            InitServer();

            isExternal = false;

            int posicaoAplic = CodSentenca.IndexOf(";");
            // The test is > 0, not >= 0, so a ';' in the first position is not treated as a
            // separator.
            if (posicaoAplic > 0)
            {
                Int32 tempColigada;
                if (Int32.TryParse(CodSentenca.Substring(0, posicaoAplic), out tempColigada))
                {
                    CodColigada = tempColigada;
                    CodSentenca = CodSentenca.Substring(posicaoAplic + 1);
                }
            }

            posicaoAplic = CodSentenca.IndexOf(";");
            if (posicaoAplic > 0)
            {
                CodAplicacao = CodSentenca.Substring(0, posicaoAplic);
                CodSentenca = CodSentenca.Substring(posicaoAplic + 1);
            }

            string Query;
            // CODCOLIGADA IN (:COLIGADA, 0) admits both the company's own query and a global one.
            // ORDER BY CODCOLIGADA DESC puts the company row first for any positive company code,
            // so Rows[0] prefers it over the global row.
            Query = @"SELECT CODCOLIGADA, TITULO, SENTENCA, IDDBCONNECTION, APLICACAO, CODSENTENCA
                     FROM GCONSSQL (NOLOCK) 
                     WHERE CODCOLIGADA IN( :COLIGADA, 0 )
                       AND APLICACAO = :APLICACAO
                       AND CODSENTENCA = :SENTENCA
                       AND DISPONIVELFILTRO = 1 ORDER BY CODCOLIGADA DESC";

            object[] parms = new object[] { CodColigada,
                                      CodAplicacao,
                                      CodSentenca};

            DBS.OpenConnection();
            try
            {
                DataTable Table = DBS.QuerySelect("CONSSQL", Query, parms);
                try
                {
                    // With no match under the given application, the lookup is retried once with
                    // CodAplicacaoContext, unless the two codes are equal.
                    if ((Table.Rows.Count == 0) && (string.Compare(CodAplicacao, CodAplicacaoContext) != 0))
                    {
                        parms = new object[] { CodColigada, CodAplicacaoContext, CodSentenca };
                        if (Table != null)
                            Table.Dispose();
                        Table = DBS.QuerySelect("CONSSQL", Query, parms);
                    }

                    if (Table.Rows.Count > 0)
                    {
                        // Global rows (company 0) get their title wrapped in the
                        // SLibFilterServGlobal resource format, the same as in GetSQLQueryList.
                        if (Convert.ToInt32(Table.Rows[0]["CODCOLIGADA"]) == 0)
                            Titulo = string.Format(GARMEREL.Lib.Server.Properties.Resources.SLibFilterServGlobal, Table.Rows[0]["TITULO"]);
                        else
                            Titulo = Convert.ToString(Table.Rows[0]["TITULO"]);

                        // Without a database connection ID, the stored sentence text itself is
                        // returned. With one, the sentence is executed through the
                        // SOLRITRAConsSQLExecServer server under the current principal's name, and
                        // SQL becomes a list of that result's values.
                        if (Table.Rows[0]["IDDBCONNECTION"] == DBNull.Value)
                            SQL = Convert.ToString(Table.Rows[0]["SENTENCA"]);
                        else
                        {
                            isExternal = true;
                            IRMSConsSQLExecServer execSqlServer = SOLRITRABroker.CreateServer<IRMSConsSQLExecServer>("SOLRITRAConsSQLExecServer");

                            int codcoligada = SOLRITRAConvert.ToInt32(Table.Rows[0]["CODCOLIGADA"]);

                            string codsentenca = SOLRITRAConvert.ToString(Table.Rows[0]["CODSENTENCA"]);

                            string aplicacao = SOLRITRAConvert.ToString(Table.Rows[0]["APLICACAO"]);
                            
                            DataTable result = execSqlServer.ExecSQL(codcoligada, aplicacao, codsentenca, SOLRITRAContextManager.Principal.Identity.Name, null);
                            string listaEmpresas = string.Empty;
                            foreach (DataRow item in result.Rows)
                            {
                                // Each value in the first column is single-quoted with embedded
                                // quotes doubled. For example, rows A and O'B produce "'A','O''B'"
                                // once the trailing comma is trimmed. An empty result gives an
                                // empty string.
                                listaEmpresas = listaEmpresas + "'" + SOLRITRAConvert.ToString(item[0]).Replace("'", "''") + "',";
                            }

                            SQL = listaEmpresas.TrimEnd(',');
                        }
                    }
                    else
                    {
                        // No match in either application leaves both outputs empty rather than
                        // throwing.
                        Titulo = "";
                        SQL = "";
                    }
                }
                finally
                {
                    if (Table != null)
                        Table.Dispose();
                }
            }
            finally
            {
                DBS.CloseConnection();
            }
        }

        /// <summary>
        /// Lists the queries available to filters for a company, including global ones (company 0),
        /// under either the application or the context application. Rows are ordered with global
        /// rows first.
        /// </summary>
        public DataTable GetSQLQueryList(int CodColigada, string CodAplicacao, string CodAplicacaoContext)
        {
            InitServer();

            string Query;

            Query = " SELECT CODCOLIGADA, CODSENTENCA, TITULO, APLICACAO, SENTENCA\r\n" +
                    "                      FROM GCONSSQL (NOLOCK) \r\n" +
                    "                      WHERE CODCOLIGADA IN (0, :COLIGADA)\r\n" +
                    "                        AND (APLICACAO = :APL OR APLICACAO = :APLCONTEXT)\r\n" +
                    "                        AND DISPONIVELFILTRO = 1\r\n" +
                    "                      ORDER BY CODCOLIGADA, TITULO";

            object[] parms = new object[] { CodColigada,
                                      CodAplicacao,
                                      CodAplicacaoContext};

            DBS.OpenConnection();
            try
            {
                DataTable Table = DBS.QuerySelect("CONSSQL", Query, parms);
                // CODIGO is a computed column, for example "5:ABC;XYZ" for company 5, application
                // ABC, sentence XYZ.
                Table.Columns.Add("CODIGO", typeof(string));

                foreach (DataRow row in Table.Rows)
                {
                    row["CODIGO"] = string.Format("{0}:{1};{2}", row["CODCOLIGADA"], row["APLICACAO"], row["CODSENTENCA"]);

                    if (Convert.ToInt32(row["CODCOLIGADA"]) == 0)
                        row["TITULO"] = string.Format(GARMEREL.Lib.Server.Properties.Resources.SLibFilterServGlobal, row["TITULO"]);
                }

                // AcceptChanges clears the modified state left by filling CODIGO and rewriting
                // TITULO, so the rows read as unchanged.
                Table.AcceptChanges();

                return Table;
            }
            finally
            {
                DBS.CloseConnection();
            }
        }

        /// <summary>
        /// Returns an empty table with the columns of tableName, captioned from the GDIC dictionary
        /// descriptions.
        /// </summary>
        public DataTable GetTableSchema(string tableName)
        {
            InitServer();

            // The name is formatted directly into the SQL text, so only letters, digits and
            // underscores are accepted, and null is rejected.
            if (tableName == null || !Regex.IsMatch(tableName, "^[A-Za-z0-9_]+$"))
                throw new ArgumentException("Invalid table name.", "tableName");

            DBS.OpenConnection();
            
            bool saveSkipSecurity = DBS.SkipSecurity;
            bool saveSkipSecurityCollumns = DBS.SkipSecurityCollumns;
            DBS.SkipSecurity = true;
            DBS.SkipSecurityCollumns = true;
            try
            {
                // WHERE 1 = 2 matches no row, so the query yields the column structure with no
                // data.
                DataTable tTable = DBS.QuerySelect(tableName, string.Format("SELECT * FROM {0} (NOLOCK) WHERE 1 = 2", tableName), null);

                using (DataTable tColumns = DBS.QuerySelect("SCHEMA", "Select COLUNA, DESCRICAO From GDIC (NOLOCK) Where TABELA = :TABELA",
                  new object[] { tableName }))
                {
                    foreach (DataRow row in tColumns.Rows)
                    {
                        DataColumn col = tTable.Columns[Convert.ToString(row["COLUNA"])];
                        // Dictionary entries for columns the table does not have are ignored.
                        if (col != null)
                            DataProps.SetProps(col, ColProps.Caption, Convert.ToString(row["DESCRICAO"]));
                    }
                }

                return tTable;
            }
            finally
            {
                DBS.CloseConnection();
                // Unlike the other methods, the connection is closed before the security flags are
                // restored; both happen on success and on failure.
                DBS.SkipSecurity = saveSkipSecurity;
                DBS.SkipSecurityCollumns = saveSkipSecurityCollumns;
            }
        }

        /// <summary>
        /// All companies except code 0, which elsewhere in this class marks global rows.
        /// </summary>
        public DataTable GetColigadaList()
        {
            InitServer();
            return DBS.QuerySelect("COLIGADA", @"SELECT  CODCOLIGADA, NOME 
          FROM    GCOLIGADA (NOLOCK)
          WHERE   CODCOLIGADA <> 0
          ORDER BY CODCOLIGADA", null);
        }

        /// <summary>
        /// Companies on which the user holds a permission for the given system. DISTINCT collapses
        /// multiple permission rows for the same company, and company 0 is excluded.
        /// </summary>
        public DataTable GetColigadaList(string codSistema, string codUsuario)
        {
            InitServer();
            return DBS.QuerySelect("COLIGADA", @"SELECT  DISTINCT GCOLIGADA.CODCOLIGADA, 
                  GCOLIGADA.NOME 

          FROM    GCOLIGADA (NOLOCK)

                  JOIN GPERMIS (NOLOCK) ON
                  GPERMIS.CODCOLIGADA = GCOLIGADA.CODCOLIGADA
                  AND GPERMIS.CODSISTEMA = :1
                  AND GPERMIS.CODUSUARIO = :2

          WHERE   GCOLIGADA.CODCOLIGADA <> 0

          ORDER BY GCOLIGADA.CODCOLIGADA", new object[] { codSistema, codUsuario });
        }

        /// <summary>
        /// Finds the suggested action for a column in three steps. It first tries the user's own
        /// preference for table and column, then the dictionary default for that column. Last, it
        /// tries any preference the user saved for the table, which may return several rows. Each
        /// step runs only when the previous one returned no rows.
        /// </summary>
        public DataTable GetSugestedAction(string tableName, string columnName, string userName)
        {
            InitServer();

            DataTable dt = new DataTable();

            // The table name is upper-cased for all three lookups; the column and user are passed
            // as given.
            tableName = tableName.ToUpperInvariant();

            dt = DBS.QuerySelect("GDICUSRPREF", @"SELECT  GDICUSRPREF.ACTION,
                  GDICUSRPREF.ACTIONKEYFIELD,
                  GDICUSRPREF.ACTIONSEARCHFIELD

          FROM    GDICUSRPREF (NOLOCK)

          WHERE   GDICUSRPREF.TABELA = :1
            AND   GDICUSRPREF.COLUNA = :2
            AND   GDICUSRPREF.CODUSUARIO = :3",
                  new object[] { tableName, columnName, userName });

            if (dt.Rows.Count == 0)
            {
                dt = DBS.QuerySelect("GDICUSRPREF", @"SELECT  GDIC.ACTION,
                    GDIC.ACTIONKEYFIELD,
                    GDIC.ACTIONSEARCHFIELD

            FROM    GDIC (NOLOCK)

            WHERE   GDIC.TABELA = :1
              AND   GDIC.COLUNA = :2",
                      new object[] { tableName, columnName });

                if (dt.Rows.Count == 0)
                {
                    dt = DBS.QuerySelect("GDICUSRPREF", @"SELECT  GDICUSRPREF.ACTION,
                      GDICUSRPREF.ACTIONKEYFIELD,
                      GDICUSRPREF.ACTIONSEARCHFIELD

              FROM    GDICUSRPREF (NOLOCK)

              WHERE   GDICUSRPREF.TABELA = :1
                AND   GDICUSRPREF.CODUSUARIO = :2",
                          new object[] { tableName, userName });
                }
            }

            return dt;
        }

        /// <summary>
        /// Upserts the user's suggested action for a table column. An existing preference row is
        /// edited in place; otherwise a new row is built on the same table schema and added before
        /// the update.
        /// </summary>
        public void UpdateSugestedAction(string tableName, string columnName, string userName, string actionName, string actionKeyField, string actionSearchField)
        {
            InitServer();

            DataTable dt = DBS.QuerySelect("GDICUSRPREF", @"SELECT  GDICUSRPREF.ACTION,
                  GDICUSRPREF.TABELA,
                  GDICUSRPREF.COLUNA,
                  GDICUSRPREF.CODUSUARIO,
                  GDICUSRPREF.ACTIONKEYFIELD,
                  GDICUSRPREF.ACTIONSEARCHFIELD

          FROM    GDICUSRPREF (NOLOCK)

          WHERE   GDICUSRPREF.TABELA = :1
            AND   GDICUSRPREF.COLUNA = :2
            AND   GDICUSRPREF.CODUSUARIO = :3",
                  new object[] { tableName, columnName, userName });

            DataRow row = null;

            if (dt.Rows.Count > 0)
            {
                row = dt.Rows[0];
            }
            else
            {
                row = dt.NewRow();
            }

            // Key columns are assigned on existing rows too; they already hold these values there,
            // so only new rows are actually affected.
            row["TABELA"] = tableName;
            row["COLUNA"] = columnName;
            row["CODUSUARIO"] = userName;

            row["ACTION"] = actionName;
            row["ACTIONKEYFIELD"] = actionKeyField;
            row["ACTIONSEARCHFIELD"] = actionSearchField;

            // Only a row from NewRow is still detached; a row read from the query already belongs
            // to dt.
            if (row.RowState == DataRowState.Detached)
                dt.Rows.Add(row);

            // DbServices.UpdateMode.InsertOrUpdate is passed so the same call handles both the
            // edited and the newly added row.
            DBS.QueryUpdate(dt, DbServices.UpdateMode.InsertOrUpdate);
        }

        /// <summary>
        /// Creates the named data server locally and gives it this server's DBS, so it works on the
        /// same database service. ReadLookupView is called with the condition "0=1", which no row
        /// satisfies.
        /// </summary>
        public DataSet GetDataSet(string serverName, SOLRITRAContext context)
        {
            InitServer();

            SOLRITRADataServer server = SOLRITRABroker.CreateLocalObject(serverName) as SOLRITRADataServer;
            server.DBS = DBS;

            DataSet retorno = server.ReadLookupView(context, new object[] { "0=1" }, null);
            return retorno;
        }

        /// <summary>
        /// Reports whether the user may view at least one company other than codColigada in the
        /// given system. It checks the user's GPERMIS rows for other companies and builds a
        /// security object for each, returning true at the first that grants AllowView. No such
        /// companies, or none granting view, yields false.
        /// </summary>
        public bool AllowCopyOtherColigs(string codUsuario, string codSistema, int codColigada, int securityId)
        {
            InitServer();

            DataTable usuarioPermisList = DBS.QuerySelect("GCOLIGADA", @"SELECT	CODCOLIGADA
          FROM	  GPERMIS (NOLOCK)
          WHERE	  GPERMIS.CODSISTEMA = :1
            AND	  GPERMIS.CODCOLIGADA <> :2
            AND	  GPERMIS.CODUSUARIO = :3", new object[] { codSistema, codColigada, codUsuario });

            if (usuarioPermisList.Rows.Count == 0)
                return false;
            else
            {
                foreach (DataRow row in usuarioPermisList.Rows)
                {
                    IRMSSecurity security = SOLRITRASecurity.Factory(Convert.ToInt32(row["CODCOLIGADA"]), codUsuario, securityId, codSistema, 0);

                    if (security.AllowView)
                        return true;
                }
            }
            return false;
        }
    }
}
