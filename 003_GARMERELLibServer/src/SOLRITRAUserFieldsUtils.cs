/*
 * Builds and caches comma-separated column lists for database tables, and fills and seeds rows of
 * complementary tables. GetColumnsOfTable reads column names from the database catalog through
 * InternalGetColumnsOfTable. It keeps the result in a 20-minute timed cache, isolated per database
 * and keyed by upper-cased table and alias; RemoveTableFromCache and AddColumnsToTableInTheCache
 * edit the same entries. GetUserFields loads the complementary row for a primary key, and when
 * none exists, InsertUserFields creates it with the defaults of the loaded user fields.
 * InsertDefaults does the same for any table, using defaults stored in GDEFCOMPL, and the IsValid
 * methods check names and descriptions of new columns.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using GARMEREL.Lib.Cache;

namespace GARMEREL.Lib.Server
{
    public class SOLRITRAUserFieldsUtils : SOLRITRAModule
    {
        #region Propriedades

        /// <summary> TODOS CAMPOS EXTRA E UDF CACHED </summary>
        static private IRMSCacheService ColumnsOfTableCache = CacheService.CreateTimedCache(typeof(string), "SOLRITRAUserFieldsUtils", TimeSpan.FromMinutes(20), false, CacheIsolation.IsolatedByDataBase, true);
        #endregion

        #region SOLRITRAUserFieldsUtils

        public virtual string GetColumnsOfTable(string tableName, string aliasColumn)
        {
            // retorna as colunas da tabela concatenando-as com aliasColumn
            // ex: ColTeste1, ColTeste2, ... 
            // ou
            // ex: FIN001.ColTeste1, FIN001.ColTeste2, ...
            string keyTable = tableName?.ToUpper();

            string keyAlias = aliasColumn?.ToUpper();
            // Example: ("fin001", "f") gives the key "FIN001;F", and ("fin001", "") gives
            // "FIN001;". Because the upper-cased alias is what reaches InternalGetColumnsOfTable,
            // the returned prefix is upper case too.
            string keyColumns = keyTable + ";" + keyAlias;

            // Only a null result goes to the database; a cached empty string, from a table with no
            // listed columns, is returned as is.
            var valueColumns = ColumnsOfTableCache.Get<string>(keyColumns);
            if (valueColumns != null)
                return valueColumns;

            // A null table name reaches InternalGetColumnsOfTable unchanged, which throws when it
            // upper-cases it.
            valueColumns = InternalGetColumnsOfTable(keyTable, keyAlias);
            ColumnsOfTableCache.Put(keyColumns, valueColumns);

            return valueColumns;
        }

        /// <summary>
        /// Maps column name to default text for the given coligada, sistema and table, read from
        /// GDEFCOMPL; rows with a null or empty default are left out.
        /// </summary>
        public virtual Hashtable GetDefaults(string tableName, int coligada, string sistema)
        {
            Hashtable ht = new Hashtable();

            using (DataTable dt = DBS.QuerySelect("GDEFCOMPL",
                @"SELECT NOMECOLUNA, VALORDEFAULT FROM GDEFCOMPL (NOLOCK) WHERE CODCOLIGADA = :1
          AND APLICACAO = :2 AND TABDADOS = :3", coligada, sistema, tableName))
            {
                foreach (DataRow row in dt.Rows)
                {
                    string value = SOLRITRAConvert.ToString(row["VALORDEFAULT"]);
                    // Hashtable.Add throws on a duplicate NOMECOLUNA, so two rows for the same
                    // column make the call fail.
                    if (!String.IsNullOrEmpty(value))
                        ht.Add(row["NOMECOLUNA"], value);
                }
            }

            return ht;
        }

        /// <summary>
        /// Creates a row in tableName for the given key only when none exists, filled with the key
        /// values and the GDEFCOMPL defaults, and saves it through DBS.QueryUpdate.
        /// </summary>
        public virtual void InsertDefaults(string tableName, int coligada, string sistema, string pkFields, params object[] pkValues)
        {
            // Table and column names are placed in the SQL text, so each must be non-empty and
            // made only of letters, digits, underscores and dots.
            if (!IsSafeIdentifier(tableName))
                throw new ArgumentException("Nome de tabela inválido.", "tableName");

            string consulta = string.Format("SELECT * FROM {0} (NOLOCK) WHERE ", tableName);

            string[] pkColumns = pkFields.Split(';');

            for (int i = 0; i < pkColumns.Length; i++)
            {
                if (!IsSafeIdentifier(pkColumns[i]))
                    throw new ArgumentException("Nome de coluna inválido.", "pkFields");

                // Example: pkFields "COL1;COL2" builds "SELECT * FROM T (NOLOCK) WHERE COL1 = :0
                // AND COL2 = :1 AND ", and the next statement cuts the trailing " AND " (five
                // characters).
                consulta += string.Format("{0} = :{1} AND ", pkColumns[i], i.ToString());
            }

            consulta = consulta.Substring(0, consulta.Length - 5);

            using (DataTable dt = DBS.QuerySelect(tableName, consulta, pkValues))
            {
                if (dt.Rows.Count > 0)
                    return;

                DataRow row = dt.NewRow();

                // pkValues are matched to key columns by position, so there must be at least as
                // many values as names in pkFields.
                for (int i = 0; i < pkColumns.Length; i++)
                    row[pkColumns[i]] = pkValues[i];

                // Defaults are text; ToType converts each one to the column's DataType. Columns
                // without a default keep what NewRow gave them.
                Hashtable ht = this.GetDefaults(tableName, coligada, sistema);
                foreach (DataColumn column in dt.Columns)
                    if (ht.Contains(column.ColumnName))
                        row[column] = SOLRITRAConvert.ToType(column.DataType, ht[column.ColumnName]);

                dt.Rows.Add(row);
                DBS.QueryUpdate(dt);
            }
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Lists the table's columns without the four REC audit columns named in the queries. The
        /// Oracle branch also drops hidden columns and orders by COLUMN_ID. The other branch keeps
        /// only the current schema, excludes the schema named by DBS.AuditSchemaName and sets no
        /// order.
        /// </summary>
        internal string InternalGetColumnsOfTable(string tableName, string aliasColumn)
        {
            tableName = tableName.ToUpper().Trim();
            string columns = string.Empty;

            using (DataSet ds = new DataSet())
            {
                if (DBS.IsOracle)
                {
                    DBS.QueryFill(ds, "COLUMNS", @"SELECT COLUMN_NAME 
                                         FROM USER_TAB_COLS 
                                         WHERE TABLE_NAME = :TABELA AND 
                                               COLUMN_NAME NOT IN ('RECCREATEDBY','RECCREATEDON','RECMODIFIEDBY','RECMODIFIEDON') AND HIDDEN_COLUMN <> 'YES' 
                                               ORDER BY COLUMN_ID", tableName);
                }
                else
                {
                    string auditSchemaName = DBS.AuditSchemaName;
                    DBS.QueryFill(ds, "COLUMNS", @"SELECT COLUMN_NAME 
                                         FROM INFORMATION_SCHEMA.COLUMNS 
                                         WHERE TABLE_NAME = :TABELA AND TABLE_SCHEMA = SCHEMA_NAME() AND TABLE_SCHEMA <> :TVTAUDIT AND
                                               COLUMN_NAME NOT IN ('RECCREATEDBY','RECCREATEDON','RECMODIFIEDBY','RECMODIFIEDON')", tableName, auditSchemaName);
                }

                foreach (DataRow dr in ds.Tables["COLUMNS"].Rows)
                {
                    // Example: columns A and B with alias "F" give "F.A, F.B"; with an empty alias
                    // they give "A, B". When no columns are found the result is an empty string.
                    if (!string.IsNullOrEmpty(columns))
                        columns += ", ";
                    if (string.IsNullOrEmpty(aliasColumn))
                        columns += dr["COLUMN_NAME"].ToString();
                    else
                        columns += string.Format("{0}.{1}", aliasColumn, dr["COLUMN_NAME"].ToString());
                }
            }

            return columns;
        }

        /// <summary> TODOS CAMPOS EXTRA E UDF </summary>
        public virtual string GetColumnsOfTable(string nameTable)
        {
            // Uses the empty-alias cache entry, whose key has the form "TABLE;".
            return GetColumnsOfTable(nameTable, string.Empty);
        }

        /// <summary>
        /// Loads the complementary rows for primaryKey into the DataSet, then creates the row when
        /// none came back and the parent table has rows.
        /// </summary>
        public void GetUserFields(DataSet dataSet, string complTableName, object[] primaryKey, int codColigada, string codSistema)
        {
            if (!dataSet.Tables.Contains(complTableName))
                throw new Exception(GARMEREL.Lib.Server.Properties.Resources.ATabelaComplementarInformadaNaoExisteNoDataSet);

            DataTable complTable = dataSet.Tables[complTableName];

            if (complTable.PrimaryKey.Length == 0)
                throw new Exception(GARMEREL.Lib.Server.Properties.Resources.NaoFoiDefinidaNenhumaChavePrimaria);

            //Monta a clausula do where
            string where = string.Empty;
            // Each key column becomes "COL = :COL", joined by AND, and Substring(4) drops the
            // leading " AND". Example: key columns CODCOLIGADA and ID give " CODCOLIGADA =
            // :CODCOLIGADA AND ID = :ID". A null primaryKey uses "0 = 1", which matches no rows.
            if (primaryKey != null)
            {
                foreach (DataColumn column in complTable.PrimaryKey)
                    where += string.Format(" AND {0} = :{0}", column.ColumnName);

                where = where.Substring(4); //Remove o AND da primeira posição	
            }
            else
                where = "0 = 1";

            // The select list comes from the cached column list, so columns added to the table
            // after caching are missing until the entry is removed, expires or is extended with
            // AddColumnsToTableInTheCache.
            string select = string.Format("SELECT {0} FROM {1} (NOLOCK) WHERE {2}", GetColumnsOfTable(complTableName), complTableName, where);

            // The "0 = 1" query has no parameters. Afterwards, ParentRelations[0] is read only
            // when the table is empty and a key was given, because of short-circuit evaluation.
            if (primaryKey == null)
                DBS.QueryFill(dataSet, complTableName, select);
            else
                DBS.QueryFill(dataSet, complTableName, select, primaryKey);

            //Cria um registro para o dataset se ele não existir. 
            if (complTable.Rows.Count == 0 && primaryKey != null && complTable.ParentRelations[0].ParentTable.Rows.Count > 0)
                InsertUserFields(dataSet, complTableName, codColigada, codSistema);
        }

        /// <summary>
        /// Adds one row to an empty complementary table, linked to the first row of its single
        /// parent table and filled with user-field defaults, then saves it and accepts the changes.
        /// Does nothing when the table already has rows.
        /// </summary>
        public virtual void InsertUserFields(DataSet dataSet, string complTableName, int codColigada, string codSistema)
        {
            if (!dataSet.Tables.Contains(complTableName))
                throw new Exception(GARMEREL.Lib.Server.Properties.Resources.ATabelaComplementarInformadaNaoExisteNoDataSet);

            DataTable complTable = dataSet.Tables[complTableName];

            // Exactly one parent relation is required, and the first parent row supplies the link.
            if (complTable.ParentRelations.Count != 1)
                throw new Exception(GARMEREL.Lib.Server.Properties.Resources.ATabelaComplementarNaoPossuiRelation);

            DataTable complParentTable = complTable.ParentRelations[0].ParentTable;

            if (complParentTable.Rows.Count == 0)
                throw new Exception(string.Format(GARMEREL.Lib.Server.Properties.Resources.ATabelaDaRelationPaiNaoPossui, complParentTable.TableName));

            DataRow parentRow = complParentTable.Rows[0];

            // se não existe o registro na tabela complementar
            if (complTable.Rows.Count == 0)
            {
                DataRow newCompl = complTable.NewRow();

                // SetParentRow copies the parent row's key values into the relation's child
                // columns.
                newCompl.SetParentRow(parentRow);

                SOLRITRAContext context = new SOLRITRAContext();
                context.CodColigada = codColigada;
                context.CodSistema = codSistema;

                using (SOLRITRAUserFields ufs = new SOLRITRAUserFields(context))
                {
                    ufs.TableName = complTableName;
                    ufs.CodColigada = codColigada;
                    // CodAplicacao comes from the table's CodSistema property; the codSistema
                    // parameter only goes into the context.
                    ufs.CodAplicacao = Convert.ToString(DataProps.GetProps(complTable, TabProps.CodSistema));
                    ufs.LoadFields(null);

                    foreach (SOLRITRAUserField item in ufs)
                    {
                        // Only fields with a non-null, non-DBNull default whose column exists in
                        // the table are set, and the text $HOJE, compared case-insensitively,
                        // becomes today's date.
                        if (item.DefaultValue != null &&
                          item.DefaultValue != DBNull.Value &&
                           newCompl.Table.Columns.Contains(item.FieldName))
                        {
                            if (String.Compare(Convert.ToString(item.DefaultValue), "$HOJE", true) == 0)
                                newCompl[item.FieldName] = DateTime.Today;
                            else
                                newCompl[item.FieldName] = item.DefaultValue;
                        }
                    }
                }

                // QueryUpdate saves the new row, and AcceptChanges then marks it Unchanged, so it
                // is no longer pending as an insert.
                complTable.Rows.Add(newCompl);
                DBS.QueryUpdate(complTable);
                complTable.AcceptChanges();
            }
        }

        /// <summary>
        /// Removes only the empty-alias entry; entries cached for the same table under an alias
        /// stay until they expire.
        /// </summary>
        public void RemoveTableFromCache(string tableName)
        {
            this.RemoveTableFromCache(tableName, string.Empty);
        }

        public void RemoveTableFromCache(string tableName, string aliasColumn)
        {
            string keyTable = tableName?.ToUpper();
            string keyAlias = aliasColumn?.ToUpper();
            string keyColumns = keyTable + ";" + keyAlias;

            if (ColumnsOfTableCache.Contains<string>(keyColumns))
                ColumnsOfTableCache.Remove(keyColumns);
        }

        public void AddColumnsToTableInTheCache(string[] columnsWillBeAdded, string tableName)
        {
            this.AddColumnsToTableInTheCache(columnsWillBeAdded, tableName, string.Empty);
        }

        /// <summary>
        /// Appends names to an existing cached list without querying the database. Nothing happens
        /// when the names or the table name are empty, or when the entry is missing or empty.
        /// Example: a cached "A, B" plus {"C"} becomes "A, B, C"; added names get no alias prefix,
        /// and duplicates are kept.
        /// </summary>
        public void AddColumnsToTableInTheCache(string[] columnsWillBeAdded, string tableName, string aliasColumn)
        {
            string keyTable = tableName?.ToUpper();
            string keyAlias = aliasColumn?.ToUpper();

            if (columnsWillBeAdded == null || columnsWillBeAdded.Length == 0 || string.IsNullOrEmpty(keyTable?.Trim()))
                return;

            string keyColumns = keyTable + ";" + keyAlias;

            var columnsFromTable = ColumnsOfTableCache.Get<string>(keyColumns);

            if (string.IsNullOrEmpty(columnsFromTable?.Trim()))
                return;

            // Splitting on "," leaves leading spaces, which the Trim below removes.
            var oldArrayColumns = columnsFromTable.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            if (oldArrayColumns == null || oldArrayColumns.Length == 0)
                return;

            var newArrayColumns = oldArrayColumns.Concat(columnsWillBeAdded).Select(p => p?.Trim()).ToArray();

            ColumnsOfTableCache.Put(keyColumns, string.Join(", ", newArrayColumns));
        }

        /// <summary>
        /// Checks the first character, then the length, and reports the message of the first check
        /// that fails.
        /// </summary>
        public bool IsValidColumnName(string columnName, out string errorMessage)
        {
            errorMessage = string.Empty;

            if (!ValidateColumnName(columnName))
            {
                errorMessage = GARMEREL.Lib.Server.Properties.Resources.SLibMsgErrorNomeColunaInvalido;
                return false;
            }

            if (!ValidateColumnNameLength(columnName))
            {
                errorMessage = GARMEREL.Lib.Server.Properties.Resources.SLibMsgErrorNomeColunaTamanhoInvalido;
                return false;
            }

            return true;
        }

        public bool IsValidColumnDescription(string columnDescription, out string errorMessage)
        {
            errorMessage = string.Empty;

            if (!ValidateColumnDescriptionLength(columnDescription))
            {
                errorMessage = GARMEREL.Lib.Server.Properties.Resources.S_buDescricaoTamanhoInvalido;
                return false;
            }

            return true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Accepts names starting with a letter or underscore. A null or blank name passes here but
        /// fails the length check, so IsValidColumnName reports the length message for it.
        /// </summary>
        private bool ValidateColumnName(string columnName)
        {
            if (!string.IsNullOrWhiteSpace(columnName) && columnName.Length > 0)
            {
                return Char.IsLetter(columnName[0]) || columnName[0] == '_';
            }

            return true;
        }

        private bool ValidateColumnNameLength(string columnName)
        {
            // Non-blank and at most 20 characters.
            if (!string.IsNullOrWhiteSpace(columnName) && columnName.Length <= 20) return true;

            return false;
        }

        private bool ValidateColumnDescriptionLength(string columnDescription)
        {
            // Non-blank and at most 150 characters.
            if (!string.IsNullOrWhiteSpace(columnDescription) && columnDescription.Length <= 150) return true;

            return false;
        }

        private static bool IsSafeIdentifier(string name)
        {
            // Char.IsLetterOrDigit accepts any Unicode letter or digit, and the dot lets
            // schema-qualified names through.
            return !string.IsNullOrEmpty(name) && name.All(ch => Char.IsLetterOrDigit(ch) || ch == '_' || ch == '.');
        }

        #endregion
    }
}
