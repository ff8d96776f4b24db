/*
 * MySQL dialect: backtick quoting, NOW() for the current date, LAST_INSERT_ID() for generated keys
 * and LIMIT/OFFSET paging. All other members come from SqlDialectBase.
 */
using System.Collections.Generic;

namespace GARMEREL.Lib.Data.ORM.SQL
{
    /// <summary>
    /// Dialeto do MySQL/MariaDB (provider MySql.Data.MySqlClient).
    /// </summary>
    public class MySqlDialect : SqlDialectBase
    {
        public override char OpenQuote { get { return '`'; } }
        public override char CloseQuote { get { return '`'; } }
        public override string CurrentDateTimeSql { get { return "SELECT NOW()"; } }

        public override string GetIdentitySql(string tableName)
        {
            return "SELECT CAST(LAST_INSERT_ID() AS SIGNED) AS `Id`";
        }

        public override string GetSetSql(string sql, int firstResult, int maxResults, IDictionary<string, object> parameters)
        {
            string skip = parameters.AddNewParameterAndNameIt("skipRows", firstResult, this);
            string take = parameters.AddNewParameterAndNameIt("takeRows", maxResults, this);
            // The trailing semicolon and whitespace are trimmed so that LIMIT extends the same
            // statement. For example, firstResult 20 and maxResults 10 give LIMIT 10 OFFSET 20,
            // which is rows 21 to 30.
            return string.Format("{0} LIMIT {1} OFFSET {2}", sql.TrimEnd().TrimEnd(';'), take, skip);
        }

        public override string GetCurrentDateSql()
        {
            return "NOW()";
        }
    }
}
