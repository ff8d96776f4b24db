/*
 * SQL Server dialect. It quotes names in square brackets, offers " (NOLOCK)" as the read hint and
 * uses GETDATE() for the current date. It reads the generated key with SCOPE_IDENTITY cast to
 * BIGINT, and pages with OFFSET/FETCH, whose row counts are passed as parameters.
 */
using System.Collections.Generic;

namespace GARMEREL.Lib.Data.ORM.SQL
{
    /// <summary>
    /// Dialeto do SQL Server (2012 ou superior).
    /// </summary>
    public class SqlServerDialect : SqlDialectBase
    {
        public override char OpenQuote { get { return '['; } }
        public override char CloseQuote { get { return ']'; } }
        public override string NoLockStatment { get { return " (NOLOCK)"; } }
        public override string CurrentDateTimeSql { get { return "SELECT GETDATE()"; } }

        public override string GetIdentitySql(string tableName)
        {
            return "SELECT CAST(SCOPE_IDENTITY() AS BIGINT) AS [Id]";
        }

        public override string GetSetSql(string sql, int firstResult, int maxResults, IDictionary<string, object> parameters)
        {
            string skip = parameters.AddNewParameterAndNameIt("skipRows", firstResult, this);
            string take = parameters.AddNewParameterAndNameIt("takeRows", maxResults, this);
            // SQL Server accepts OFFSET/FETCH only after an ORDER BY. When none is found at the
            // top level, ORDER BY (SELECT NULL) is added, which fixes no particular row order.
            string orderBy = HasOrderBy(sql) ? string.Empty : " ORDER BY (SELECT NULL)";
            // Trailing whitespace and semicolons are removed so the paging clause attaches to the
            // same statement.
            return string.Format("{0}{1} OFFSET {2} ROWS FETCH NEXT {3} ROWS ONLY", sql.TrimEnd().TrimEnd(';'), orderBy, skip, take);
        }

        public override string GetCurrentDateSql()
        {
            return "GETDATE()";
        }
    }
}
