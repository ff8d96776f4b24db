/*
 * Builds the column definitions for a table's user-defined fields, and keeps copies of them in a
 * shared timed cache keyed by table name. LoadUserFieldsDefs either swaps a cached copy into the
 * caller's DataSet or fills the supplied table. To fill it, it reads the live column schema with a
 * query that returns no rows, then sets active flag, type code and size on each row. With
 * includeInactive it also adds rows for schema columns the table lacks. Each cache entry is a list
 * of copies told apart by the coligadaSistemaTabela string, and copies are made both when storing
 * and when reading, so callers get their own DataTable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

using GARMEREL.Lib.Data;
using System.Collections;
using GARMEREL.Lib.Cache;

namespace GARMEREL.Lib.Server
{
    public class SOLRITRAUserFieldsSchema
    {
        private IDbServices _Dbs;

        public SOLRITRAUserFieldsSchema(IDbServices dbs)
        {
            _Dbs = dbs;
        }

        /// <summary>
        /// Static, so every instance and every call reads and writes the same store; each key is a
        /// table name holding a list of definition copies, and entries are created with a 20-minute
        /// timespan.
        /// </summary>
        static readonly IRMSCacheService __userFields = CacheService.CreateTimedCache(typeof(List<UserFieldsSchemaData>), "SOLRITRAUserFieldsSchema", TimeSpan.FromMinutes(20), false, CacheIsolation.IsolatedByDataBase, true);
        /// <summary>
        /// Appends each value's ToString followed by ';', so { 1, "A" } gives "1;A;"; a null or
        /// empty array gives an empty string.
        /// </summary>
        public static string ArrayObjectToString(object[] values)
        {
            StringBuilder key = new StringBuilder();
            if (values != null && values.Length > 0)
                foreach (object value in values)
                {
                    key.Append(value.ToString());
                    key.Append(";");
                }
            return key.ToString();
        }

        public static readonly string USECACHE = "USECACHE";

        /// <summary>
        /// Pairs a copy of a definitions table with the key string that separates entries stored
        /// under the same table name.
        /// </summary>
        class UserFieldsSchemaData
        {
            public DataTable Table { get; set; }
            public string ColigadaSistemaTabela { get; set; }
        }

        /// <summary>
        /// Drops the whole list for the table name, so every coligadaSistemaTabela variant goes at
        /// once; Remove is only called when an entry exists.
        /// </summary>
        public void ClearCache(string tableName)
        {
            List<UserFieldsSchemaData> uSchemaData = __userFields.Get<List<UserFieldsSchemaData>>(tableName);

            if (uSchemaData != null) __userFields.Remove(tableName);
        }

        /// <summary>
        /// The cached path needs useCache, a non-empty key, a non-null DataSet, a cached copy and a
        /// DataSet table named like table; it then replaces that DataSet table and leaves table
        /// itself unfilled.
        /// </summary>
        public void LoadUserFieldsDefs(DataTable table, string tableName, bool includeInactive, bool useCache = false, string coligadaSistemaTabela = "", DataSet dsModifiedByCache = null)
        {
            if (useCache)
                if ((!string.IsNullOrEmpty(coligadaSistemaTabela))&&(dsModifiedByCache != null))
                {
                    DataTable cached = GetTableCache(tableName, coligadaSistemaTabela);

                    if (cached != null)
                    {
                        // If the DataSet lacks this table, control falls through to a fresh load,
                        // and PutCache then appends a second entry under the same key; lookups
                        // take the first match.
                        if (dsModifiedByCache.Tables.Contains(table.TableName))
                        {
                            dsModifiedByCache.Tables.Remove(table.TableName);
                            dsModifiedByCache.Tables.Add(cached);
                            return;
                        }
                    }
                }

            LoadUserFieldsDefsInternal(table, tableName, includeInactive);
            // Stores a copy even when coligadaSistemaTabela is empty.
            if (useCache) PutCache(table, tableName, coligadaSistemaTabela);
        }

        private DataTable GetTableCache(string tableName, string coligadaSistemaTabela)
        {
            List<UserFieldsSchemaData> uSchemaData = GetCache(tableName);

            if (uSchemaData == null) return null;

            // Keys are compared after ToUpper on both sides, so case does not matter.
            UserFieldsSchemaData cached = uSchemaData
                                              .FirstOrDefault(y => y.ColigadaSistemaTabela.ToUpper() == coligadaSistemaTabela.ToUpper());
            if (cached == null) return null;
            // Returns a fresh copy so edits by the caller do not reach the cached table.
            if (cached != null) return GetNewTable(cached.Table);

            return null;
        }

        private List<UserFieldsSchemaData> GetCache(string tableName)
        {
            List<UserFieldsSchemaData> uSchemaData = __userFields.Get<List<UserFieldsSchemaData>>(tableName);

            // An empty list is treated as missing, so callers only have to test for null.
            if ((uSchemaData == null) || (uSchemaData.Count == 0)) return null;

            return uSchemaData;
        }

        /// <summary>
        /// Clone copies structure only; nulls are allowed and constraints cleared so copying the
        /// rows by ItemArray cannot fail on not-null, unique or key rules. The copied rows are in
        /// the Added state.
        /// </summary>
        private DataTable GetNewTable(DataTable oldTable)
        {
            DataTable newTable = oldTable.Clone();

            foreach (DataColumn column in newTable.Columns) column.AllowDBNull = true;

            newTable.Constraints.Clear();

            for (int i = 0; i < oldTable.Rows.Count; i++)
            {
                DataRow newRow = newTable.NewRow();
                newRow.ItemArray = oldTable.Rows[i].ItemArray;
                newTable.Rows.Add(newRow);
            }
            return newTable;
        }

        /// <summary>
        /// Reads the current list (or starts one), appends a copy of table and puts the list back
        /// under the table name.
        /// </summary>
        private void PutCache(DataTable table, string tableName, string ColigadaSistemaTabela)
        {
            List<UserFieldsSchemaData> uSchemaData = GetCache(tableName);

            if (uSchemaData == null) uSchemaData = new List<UserFieldsSchemaData>();

            UserFieldsSchemaData curSchemaData = new UserFieldsSchemaData();
            curSchemaData.ColigadaSistemaTabela = ColigadaSistemaTabela;
            curSchemaData.Table = GetNewTable(table);
            uSchemaData.Add(curSchemaData);
            __userFields.Put(tableName, uSchemaData);
        }

        /// <summary>
        /// Names is a table name, or "table;column" to limit the inactive rows to one column; table
        /// must already have rows with NOMECOLUNA and TABDADOS.
        /// </summary>
        private void LoadUserFieldsDefsInternal(DataTable table, string Names, bool includeInactive)
        {
            // ATIVO is taken as the sign that TIPO and TAMANHO exist too, because the three are
            // only added together.
            if (!table.Columns.Contains("ATIVO"))
            {
                table.Columns.Add("ATIVO", typeof(bool));
                table.Columns.Add("TIPO", typeof(int));
                table.Columns.Add("TAMANHO", typeof(int));
            }
            // Sets HideAlways and ReadOnly to false on the helper columns; the three data-privacy
            // columns also get captions from resources.
            DataProps.SetProps(table, "ATIVO", ColProps.HideAlways, false, ColProps.ReadOnly, false);
            DataProps.SetProps(table, "TIPO", ColProps.HideAlways, false, ColProps.ReadOnly, false);
            DataProps.SetProps(table, "TAMANHO", ColProps.HideAlways, false, ColProps.ReadOnly, false);
            DataProps.SetProps(table, "ANONIMIZAVEL", ColProps.LookupCaption, Properties.Resources.SLibCaptionGdicAnonimizavel,
                                                        ColProps.ReadOnly, false);
            DataProps.SetProps(table, "SENSIVEL", ColProps.LookupCaption, Properties.Resources.SLibCaptionGdicSensivel,
                                                        ColProps.ReadOnly, false);
            DataProps.SetProps(table, "PESSOAL", ColProps.LookupCaption, Properties.Resources.SLibCaptionGdicPessoal, 
                                                        ColProps.ReadOnly, false);

            // "TAB;COL" gives tableNames "TAB" and singleColumnName "COL"; "A;B;C" has three
            // parts, so the whole string becomes tableNames and fails the check below.
            string[] pNames = Names.Split(new char[] { ';' });
            string singleColumnName = "";
            string tableNames = "";
            if (pNames.Length == 2)
            {
                tableNames = pNames[0];
                singleColumnName = pNames[1];
            }
            else tableNames = Names;
            // The name is formatted straight into SQL text, so only letters, digits and
            // underscores are accepted.
            if (!tableNames.All(c => char.IsLetterOrDigit(c) || c == '_'))
                throw new SOLRITRAApplicationException("Nome de tabela inválido.");
            // The 1 = 2 condition returns no rows, so only column metadata is read.
            string sqlStatement = string.Format("Select * From {0} (NOLOCK) Where 1 = 2 /*NOCACHE*/", tableNames);

            // Obtém informações do schema da tabela com o do metadado do produto
            IList ignoreColumns = new List<string> { "RECCREATEDBY", "RECCREATEDON", "RECMODIFIEDBY", "RECMODIFIEDON" };

            SOLRITRASchemaSet tableSchema = null;
            // The connection is closed in finally even when GetSchema throws.
            _Dbs.OpenConnection();
            try
            {
                tableSchema = _Dbs.GetSchema(sqlStatement);

                // Audit columns are dropped, so they get no type information and never appear as
                // inactive rows.
                tableSchema = new SOLRITRASchemaSet(tableSchema.Where(x => !ignoreColumns.Contains(x.ColumnName)));

                // On Oracle, whole-number decimals are narrowed: precision 5 becomes short (TIPO
                // 5), 9 becomes int (TIPO 3), while 12 stays decimal (TIPO 2).
                if (_Dbs.IsOracle)
                    foreach (SOLRITRASchemaItem schemaRow in tableSchema)
                    {
                        if (schemaRow.DataType == typeof(decimal))
                        {
                            int precision = schemaRow.NumericPrecision;
                            int scale = schemaRow.NumericScale;
                            if (precision > 0)
                                if (scale == 0)
                                    if (precision <= 5) schemaRow.DataType = typeof(short);
                                    else if (precision <= 10) schemaRow.DataType = typeof(int);
                        }
                    }
            }
            finally
            {
                _Dbs.CloseConnection();
            }

            // Every existing row must match a schema column, ignoring case; the first row without
            // one throws, after earlier rows have already been marked active.
            foreach (DataRow userFieldRow in table.Rows)
            {
                string columnName = Convert.ToString(userFieldRow["NOMECOLUNA"]);
                SOLRITRASchemaItem schemaRow = GetSchemaRow(tableSchema, columnName);
                
                userFieldRow["ATIVO"] = true;
                if (schemaRow != null) SetComplRowType(userFieldRow, schemaRow);
                else throw new SOLRITRAApplicationException(string.Format(Properties.Resources.SLibComplFieldNotFound, columnName, userFieldRow["TABDADOS"]));
            }

            if (includeInactive)
            {
                // Campos não registrados em GDEFCOMPL aparecem inativos
                foreach (SOLRITRASchemaItem schemaRow in tableSchema)
                {
                    string columnName = schemaRow.ColumnName;

                    // Key columns are skipped, as are columns already present in table under any
                    // letter case.
                    if (!schemaRow.IsKey && GetComplRow(table, columnName) == null)
                    {
                        // filtra pelo campo passado como parâmetro
                        if ((singleColumnName != "") && 
                             !String.Equals(singleColumnName, columnName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            continue;
                        }

                        // registra com inativo
                        DataRow tableRow = table.NewRow();
                        tableRow["ATIVO"] = false;
                        tableRow["NOMECOLUNA"] = columnName;
                        tableRow["DESCRICAO"] = _Dbs.QueryValue(columnName, "SELECT DESCRICAO FROM GDIC (NOLOCK) WHERE TABELA = :TAB AND COLUNA = :COL", new object[] { tableNames, columnName });

                        int codColTabDinam;
                        string codTabDinam, aplicTabDinam;

                        // Reads dynamic-table settings from the GDEFCOMPL definition, if one
                        // exists.
                        SetComplFromTabDinam(tableNames, columnName, out codColTabDinam, out codTabDinam, out aplicTabDinam);

                        // -1 means no GDEFCOMPL row was found, and is stored as DBNull.
                        if (codColTabDinam == -1) tableRow["CODCOLTABDINAM"] = DBNull.Value;
                        else tableRow["CODCOLTABDINAM"] = codColTabDinam;

                        tableRow["CODTABDINAM"] = codTabDinam;
                        tableRow["APLICTABDINAM"] = aplicTabDinam;

                        SetComplRowType(tableRow, schemaRow);

                        table.Rows.Add(tableRow);
                    }
                }
            }
        }

        /// <summary>
        /// Linear scan that returns the first row whose NOMECOLUNA matches after ToUpper, or null.
        /// </summary>
        private DataRow GetComplRow(DataTable complTable, string columnName)
        {
            foreach (DataRow row in complTable.Rows)
            {
                if (Convert.ToString(row["NOMECOLUNA"]).ToUpper() == columnName.ToUpper())
                    return row;
            }
            return null;
        }

        /// <summary>
        /// The query filters on CODCOLTABDINAM = 0, so a found row yields 0 and no row leaves -1
        /// and two empty strings; only the first row is read.
        /// </summary>
        private void SetComplFromTabDinam(string tableName, string fieldName, out int codColTbDinam, out string codTbDinam, out string aplicTbDinam)
        {
            codColTbDinam = -1;
            codTbDinam = string.Empty;
            aplicTbDinam = string.Empty;

            string sql = @"SELECT CODCOLTABDINAM, CODTABDINAM, APLICTABDINAM
                     FROM GDEFCOMPL (NOLOCK)
                     WHERE TABDADOS = :TABDADOS AND
                           NOMECOLUNA = :NOMECOLUNA AND
                           CODCOLTABDINAM = :CODCOLTABDINAM";

            DataTable DT = _Dbs.QuerySelect(tableName, sql, new object[] { tableName, fieldName, 0 });

            // Registro GDEFCOMPL com dados de tabela dinâmica
            if (!DT.Rows.Count.Equals(0))
            {
                codColTbDinam = SOLRITRAConvert.ToInt32(DT.Rows[0][0]);
                codTbDinam = DT.Rows[0][1].ToString();
                aplicTbDinam = DT.Rows[0][2].ToString();
            }
        }

        /// <summary>
        /// Maps the schema type to a TIPO code: DateTime 1, int 3, short 5; double or decimal 2, or
        /// 7, 8 or 9 for scale 1, 2 or 3 (scale 4 stays 2); other types keep 0. TAMANHO is only set
        /// for strings.
        /// </summary>
        private void SetComplRowType(DataRow complRow, SOLRITRASchemaItem schemaRow)
        {
            complRow["TAMANHO"] = 0;
            complRow["TIPO"] = 0;
            if (schemaRow == null) return;

            Type type = schemaRow.DataType;

            if (type == typeof(DateTime)) complRow["TIPO"] = 1;
            else if ((type == typeof(double)) || (type == typeof(decimal)))
            {
                int scale = 0;
                complRow["TIPO"] = 2; // Real
                if (schemaRow.NumericScale != 0)
                {
                    scale = schemaRow.NumericScale;
                    if (scale.Equals(1)) complRow["TIPO"] = 7;
                    else if (scale.Equals(2)) complRow["TIPO"] = 8;
                    else if (scale.Equals(3)) complRow["TIPO"] = 9;
                }
            }
            else if (type == typeof(int)) complRow["TIPO"] = 3; //Inteiro - Integer
            else if (type == typeof(short)) complRow["TIPO"] = 5; // Inteiro - Int
            else if (type == typeof(string))
            {
                string typeName = null;
                // The type name comes from DataTypeName, then TypeName, then provider type 3 as
                // "char".
                if (!string.IsNullOrEmpty(schemaRow.DataTypeName)) typeName = schemaRow.DataTypeName;
                else if (!string.IsNullOrEmpty(schemaRow.TypeName)) typeName = schemaRow.TypeName;
                else if (schemaRow.ProviderType == 3) typeName = "char"; // SqlDbType.NChar

                int columnSize = schemaRow.ColumnSize;

                // Size is tested first, so a 100-character string becomes TIPO 4 even if it is
                // char, while a char(1) becomes 6 and a varchar(50) keeps 0 with TAMANHO 50.
                if (columnSize > 80)
                {
                    complRow["TIPO"] = 4; // Memo
                }
                else if ((String.Compare(typeName, "char", true) == 0) && (columnSize == 1))
                {
                    complRow["TIPO"] = 6; // Logico
                }
                complRow["TAMANHO"] = columnSize;
            }
        }

        /// <summary>
        /// Returns the first column matching by current-culture, case-insensitive comparison, or
        /// null when none does.
        /// </summary>
        private SOLRITRASchemaItem GetSchemaRow(SOLRITRASchemaSet schemaTable, string columnName)
        {
            return
                schemaTable.FirstOrDefault(x => string.Compare(x.ColumnName, columnName, StringComparison.CurrentCultureIgnoreCase) == 0);
        }
    }
}
