/*
 * Rewrites a query that fills a dataset's primary table into a paged form, using ROW_NUMBER and
 * COUNT(*) OVER(), and appends the row range as extra parameter values. Execute first checks that
 * paging applies: the dataset has it on, the table matches, a primary key exists and RowsPerPage
 * is positive. It may then run a search that moves CurrentPage to the first match, and finally
 * replaces SQL and Parameters and sets Active. After the caller runs the rewritten query and fills
 * the table, SavePaginationData turns the TOTAL_DE_LINHAS column into row and page counts on the
 * dataset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using GARMEREL.Lib.Utils;
using GARMEREL.Lib;


namespace GARMEREL.Lib.Data
{
    internal class SOLRITRAPaginationQuery
    {
        #region Members
        /// <summary>
        /// Starts as the caller's query. Execute overwrites it with the paged form, which is built
        /// from this original text.
        /// </summary>
        public string SQL { get; set; }
        public Object[] Parameters { get; set; }
        /// <summary>
        /// True only after Execute has rewritten SQL and Parameters.
        /// </summary>
        public Boolean Active { get; set; }

        private IDbServices _dbs { get; set; }
        private DataSet _dataSet { get; set; }
        private String _tableName { get; set; }
        /// <summary>
        /// Assigned by Execute once usable pagination data is found. SplitSelectAndOrderBy reads
        /// its OrderBy and SavePaginationData writes counts into it, so both rely on Execute
        /// running first.
        /// </summary>
        private SOLRITRAPaginationData PaginationData { get; set; }

        #endregion
        #region Constructors

        public SOLRITRAPaginationQuery(IDbServices dbs, DataSet dataSet, String tableName, String sql, Object[] parameters)
        {
            _dbs = dbs;
            _dataSet = dataSet;
            _tableName = tableName;
            SQL = sql;
            Parameters = parameters;
            Active = false;
        }

        #endregion
        #region Public Methods

        public Boolean Execute()
        {
            // Paging applies only when the dataset has it turned on and this query fills the
            // dataset's primary table, with names compared ignoring case.
            if (SOLRITRADataSetUtils.GetUsesPagination(_dataSet))
            {
                String primaryTableName = SOLRITRADataSetUtils.GetDataSetPrimaryTableName(_dataSet);
                if (String.Compare(primaryTableName, _tableName, true) != 0)
                    return false;

                String[] pks = GetPrimaryKey();
                if (pks == null || pks.Length == 0)
                {
                    // Without a primary key the numbered rows cannot be joined back to the
                    // original ones. Paging is therefore switched off on the dataset itself, not
                    // just for this query.
                    SOLRITRADataSetUtils.SetUsesPagination(_dataSet, false);
                    return false;
                }
                
                SOLRITRAPaginationData data = SOLRITRADataSetUtils.GetPaginationData(_dataSet);
                if (data != null && data.RowsPerPage > 0)
                {
                    PaginationData = data;
                    // The search runs before the range is computed because it may change
                    // CurrentPage.
                    if (data.IsSearch)
                        SearchPage(data);

                    // The range is one-based and inclusive: with 20 rows per page on page 3,
                    // rowFrom is 41 and rowTo is 60. A page of 0 or less gives rowFrom of 0 or
                    // less, and one row per page makes rowTo equal to rowFrom; either way the
                    // query is left unchanged.
                    Int32 rowFrom = ((data.RowsPerPage * (data.CurrentPage - 1)) + 1);
                    Int32 rowTo = (rowFrom + data.RowsPerPage - 1);
                    if (rowFrom > 0 && rowTo > rowFrom)
                    {
                        SQL = CreateSqlToPaginate();
                        Parameters = CreateParamsToPaginate(rowFrom, rowTo);
                        Active = true;
                        return true;
                    }
                }
            }
            return false;
        }

        private Boolean SearchPage(SOLRITRAPaginationData data)
        {
            // When searching from the start, rows 0 up to the last row before the current page are
            // scanned; otherwise the scan runs from the first row after the current page up to
            // RowCount. With 20 rows per page on page 3, that is 0–40 or 61–RowCount.
            Int32 searchRowFrom = ((data.SearchFromStart) ? 0 : (data.RowsPerPage * data.CurrentPage) + 1);
            Int32 searchRowTo = ((data.SearchFromStart) ? (data.RowsPerPage * (data.CurrentPage - 1)) : data.RowCount);
            String searchValue = data.SearchValue;
            // A decimal comma becomes a dot so the value lines up with the number converted to
            // text in the query.
            if (data.SearchFieldType == PaginationSearchColType.Decimal)
                searchValue = searchValue.Replace(',', '.');

            String sql = CreateSqlToSearchPage(data.SearchField, data.SearchFieldType);
            object[] param = CreateParamsToSearchPage(searchValue, searchRowFrom, searchRowTo);

            // Both wrappers keep only the first matching row: SET ROWCOUNT on SQL Server, a rownum
            // filter otherwise.
            if (_dbs.IsSqlServer)
                sql = String.Format("SET ROWCOUNT 1; {0}; SET ROWCOUNT 0;", sql);
            else
                sql = String.Format("SELECT * FROM ({0}) TEMP WHERE rownum <= 1", sql);

            // The skip flags are saved, forced on for this internal lookup, and restored in
            // finally even if the query throws.
            Boolean skipSchemaFromProvider = _dbs.SkipSchemaFromProvider;
            Boolean skipSecurity = _dbs.SkipSecurity;
            Boolean skipSecurityCollumns = _dbs.SkipSecurityCollumns;

            _dbs.SkipSchemaFromProvider = true;
            _dbs.SkipSecurity = true;
            _dbs.SkipSecurityCollumns = true;

            try
            {
                // The lookup returns NUMERO_LINHA of the first match. For example, row 45 with 20
                // rows per page gives page ceil(45/20) = 3.
                int linha = SOLRITRAConvert.ToInt32(_dbs.QueryValue(0, sql, param));

                // A result of 0 or less counts as no match and leaves CurrentPage as it was.
                if (linha > 0)
                {
                    data.SearchFound = true;
                    data.CurrentPage = (int)Math.Ceiling((decimal)linha / data.RowsPerPage);

                    return true;
                }
                else
                    return false;
            }
            finally
            {
                _dbs.SkipSchemaFromProvider = skipSchemaFromProvider;
                _dbs.SkipSecurity = skipSecurity;
                _dbs.SkipSecurityCollumns = skipSecurityCollumns;
            }
        }

        /// <summary>
        /// Must run after the paged query has filled the table, because it reads the
        /// TOTAL_DE_LINHAS value that CreateSqlToPaginate adds to every row.
        /// </summary>
        public void SavePaginationData()
        {
            SOLRITRAPaginationData data = PaginationData;
            if (data != null)
            {
                DataTable table = _dataSet.Tables[_tableName];
                // Every row carries the same window count, so the first row is enough. An empty
                // page gives 0.
                data.RowCount = (table.Rows.Count > 0) ? SOLRITRAConvert.ToInt32(table.Rows[0]["TOTAL_DE_LINHAS"]) : 0;
                int pageCount = (int)Math.Ceiling((double)data.RowCount / (double)data.RowsPerPage);
                // 45 rows at 20 per page give 3 pages. Zero rows still give 1 page.
                data.PageCount = (pageCount == 0) ? 1 : pageCount;
                SOLRITRADataSetUtils.SetPaginationData(_dataSet, data);
                // The helper column is dropped only after the count is saved, so it must be
                // present in the table when this runs.
                table.Columns.Remove("TOTAL_DE_LINHAS");
            }
        }
        
        #endregion
        #region Private and Internal Methods

        /// <summary>
        /// The dataset's key is a semicolon-separated list of columns. The result is null when no
        /// key is set.
        /// </summary>
        private String[] GetPrimaryKey()
        {
            String pk = SOLRITRADataSetUtils.GetDataSetPrimaryKey(_dataSet);
            if (!String.IsNullOrEmpty(pk))
                return pk.Split(';');
            else
                return null;
        }

        /// <summary>
        /// Keeps the text after the first dot of each comma-separated item, so "a.NAME DESC, b.ID"
        /// becomes "NAME DESC, ID". The ORDER BY is used over the SQL_INTERNAL_JOIN alias, where
        /// the original table prefixes are out of scope.
        /// </summary>
        private String RemoveTableNames(String orderBy)
        {
            String result = String.Empty;
            String[] fields = orderBy.Split(',');
            foreach (String field in fields)
            {
                Int32 pos = field.IndexOf('.');
                if (pos > 0)
                    result += ", " + field.Substring(pos + 1);
                else
                    result += ", " + field;
            }
            return result.Substring(2);
        }

        /// <summary>
        /// A right-to-left match finds the last ORDER BY, and its text is cut out of sql because it
        /// moves into ROW_NUMBER's OVER clause. With no ORDER BY the key columns give the order,
        /// and a non-empty PaginationData.OrderBy replaces either one.
        /// </summary>
        private void SplitSelectAndOrderBy(ref String sql, ref String orderBy, String pk)
        {
            System.Text.RegularExpressions.Regex match = new System.Text.RegularExpressions.Regex(@"ORDER[\t \n\r]+BY", System.Text.RegularExpressions.RegexOptions.RightToLeft | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            System.Text.RegularExpressions.Match pos = match.Match(sql);
            int p = ((pos.Success) ? pos.Index : -1);
            if (p < 0)
            {
                orderBy = pk;
            }
            else
            {
                orderBy = sql.Substring(p + pos.Length);
                sql = sql.Substring(0, p);
            }

            if (!String.IsNullOrEmpty(PaginationData.OrderBy))
                orderBy = PaginationData.OrderBy;

            orderBy = RemoveTableNames(orderBy);
        }

        private String CreateBaseSql()
        {
            String sql = SQL;
            // Execute has already checked that a key exists, so pks is not null here.
            String[] pks = GetPrimaryKey();
            String pkFields = String.Empty;
            foreach (String pk in pks)
                pkFields += ", " + pk;
            pkFields = pkFields.Substring(2);

            String orderBy = String.Empty;
            SplitSelectAndOrderBy(ref sql, ref orderBy, pkFields);

            StringBuilder result = new StringBuilder();
            String cBase = @"SELECT /*_CAMPOS_*/ 
          FROM 
              (
                  /*_SQL_*/ 
              ) SQL_ORIGINAL INNER JOIN 
              ( 
                  SELECT 
                      COUNT(*) OVER() TOTAL_DE_LINHAS, 
                      ROW_NUMBER() OVER(PARTITION BY 1 ORDER BY /*_ORDER_BY_*/) NUMERO_LINHA,
                      /*_PKFIELDS_*/ 
                  FROM 
                      (
                          /*_SQL_*/
                      ) SQL_INTERNAL_JOIN
              ) SQL_ROWCOUNT ON /*_JOIN_*/
          WHERE /*_WHERE_*/";

            StringBuilder linking = new StringBuilder();
            // For keys ID and SEQ this yields "SQL_ORIGINAL.ID = SQL_ROWCOUNT.ID AND
            // SQL_ORIGINAL.SEQ = SQL_ROWCOUNT.SEQ".
            for (Int32 k = 0; k < pks.Length; k++)
            {
                if (k > 0)
                    linking.Append(" AND ");

                linking.Append(String.Format("SQL_ORIGINAL.{0} = SQL_ROWCOUNT.{0}", pks[k]));
            }

            result.Append(cBase);
            result = result.Replace("/*_SQL_*/", sql);
            result = result.Replace("/*_PKFIELDS_*/", pkFields);
            result = result.Replace("/*_JOIN_*/", linking.ToString());
            result = result.Replace("/*_ORDER_BY_*/", orderBy);

            return result.ToString();
        }

        private String CreateSqlToPaginate()
        {
            String sql = CreateBaseSql();
            // TOTAL_DE_LINHAS comes back on every row for SavePaginationData. The BETWEEN bounds
            // take the two values that CreateParamsToPaginate appends.
            sql = sql.Replace("/*_CAMPOS_*/", "TOTAL_DE_LINHAS, SQL_ORIGINAL.*");
            sql = sql.Replace("/*_WHERE_*/", "NUMERO_LINHA BETWEEN :PAGINACAOINI AND :PAGINACAOFIM");
            return sql;
        }

        /// <summary>
        /// Only NUMERO_LINHA is selected because SearchPage reads the first value returned. Numbers
        /// are converted to text, and dates use SQL Server style 103 (dd/mm/yyyy), so each handled
        /// type is matched as a prefix through LIKE.
        /// </summary>
        private String CreateSqlToSearchPage(String searchField, PaginationSearchColType searchFieldType)
        {
            String searchWhere = string.Empty;
            if (searchFieldType == PaginationSearchColType.String)
                searchWhere = String.Format("SQL_ORIGINAL.{0} LIKE :PAGINACAOPROCURA", searchField);
            else if (searchFieldType == PaginationSearchColType.Integer || searchFieldType == PaginationSearchColType.Decimal)
                searchWhere = String.Format("CONVERT(VARCHAR, SQL_ORIGINAL.{0}) LIKE :PAGINACAOPROCURA", searchField);
            else if (searchFieldType == PaginationSearchColType.Date)
                searchWhere = String.Format("CONVERT(VARCHAR, SQL_ORIGINAL.{0}, 103) LIKE :PAGINACAOPROCURA", searchField);

            // This filter confines the match to the row window that SearchPage computed.
            searchWhere += " AND SQL_ROWCOUNT.NUMERO_LINHA BETWEEN :PAGINACAOPROCURALINHAMIN AND :PAGINACAOPROCURALINHAMAX";

            String sql = CreateBaseSql();
            sql = sql.Replace("/*_CAMPOS_*/", "NUMERO_LINHA");
            sql = sql.Replace("/*_WHERE_*/", searchWhere);
            return sql;
        }

        private Object[] CreateBaseParams()
        {
            // Copies the caller's values so the appended values go into a separate array.
            Object[] result = new Object[Parameters.Length];
            for (Int32 k = 0; k < Parameters.Length; k++)
                result[k] = Parameters[k];

            return result;
        }

        private Object[] CreateParamsToPaginate(Int32 start, Int32 end)
        {
            Object[] result = CreateBaseParams();

            // The two bounds go last, in the same order in which :PAGINACAOINI and :PAGINACAOFIM
            // follow the caller's own placeholders in the text.
            Array.Resize<Object>(ref result, result.Length + 2);
            result[result.Length - 2] = start;
            result[result.Length - 1] = end;

            return result;
        }

        private Object[] CreateParamsToSearchPage(String searchValue, Int32 searchRowFrom, Int32 searchRowTo)
        {
            Object[] result = CreateBaseParams();

            Array.Resize<Object>(ref result, result.Length + 3);
            // The trailing % makes the search a prefix match. The three values follow the order in
            // which their placeholders appear in the WHERE text.
            result[result.Length - 3] = searchValue + "%";
            result[result.Length - 2] = searchRowFrom;
            result[result.Length - 1] = searchRowTo;

            return result;
        }

        #endregion
    }
}
