/*
 * Dialect read by the adapter to use sequence-based keys and one statement per command. It also
 * supplies Oracle syntax for parameters, table aliases, substrings, the current date and ROWNUM
 * paging, and takes the remaining members from SqlDialectBase.
 */
using System.Collections.Generic;

namespace GARMEREL.Lib.Data.ORM.SQL
{
    /// <summary>
    /// Dialeto do Oracle: parâmetros com ':', chave gerada por sequence (o valor é lido antes do INSERT)
    /// e um comando por vez.
    /// </summary>
    public class OracleDialect : SqlDialectBase
    {
        public override char ParameterPrefix { get { return ':'; } }
        /// <summary>
        /// Together with the next flag, this makes the adapter's Insert fetch the key from the
        /// sequence in a separate command instead of reading it back from the INSERT.
        /// </summary>
        public override bool SupportsMultipleStatements { get { return false; } }
        public override bool UseObjectoToControlIdentity { get { return true; } }
        public override string SubstringStatment { get { return "SUBSTR"; } }
        public override string EmptyExpression { get { return "1=1"; } }
        public override string CurrentDateTimeSql { get { return "SELECT SYSDATE FROM DUAL"; } }

        public override string FormatTableName(string schemaName, string tableName, string alias)
        {
            // The base formatter is called without the alias, and the alias is appended after a
            // space with no AS, which is the form Oracle accepts for table aliases.
            string result = base.FormatTableName(schemaName, tableName, null);
            if (result != null && !string.IsNullOrWhiteSpace(alias))
                result += " " + QuoteString(alias);
            return result;
        }

        /// <summary>
        /// Complemento do INSERT que devolve a chave gerada (a coluna entra em {0}).
        /// </summary>
        public override string GetIdentitySql(string tableName)
        {
            // {0} is left for the caller to fill with the key column, and the value comes back
            // through the IdOutParam output parameter.
            return " RETURNING {0} INTO " + ParameterPrefix + "IdOutParam";
        }

        public override string GetSequenceNameSql(string tableName)
        {
            // Single quotes in the table name are doubled. The name gets the suffix _SEQ and is
            // upper-cased by UPPER in the query, so table "order" looks up ORDER_SEQ.
            return "SELECT SEQUENCE_NAME FROM USER_SEQUENCES WHERE SEQUENCE_NAME = UPPER('" + tableName.Replace("'", "''") + "_SEQ')";
        }

        public override string GetNextValueFromSequenceSql(string sequenceName)
        {
            return "SELECT " + FormatSequenceWithNextVal(sequenceName) + " FROM DUAL";
        }

        public override string GetCurrentValueFromSequenceSql(string sequenceName)
        {
            return "SELECT " + FormatSequenceWithCurrentVal(sequenceName) + " FROM DUAL";
        }

        public override string FormatSequenceWithCurrentVal(string sequenceName)
        {
            return sequenceName + ".CURRVAL";
        }

        public override string FormatSequenceWithNextVal(string sequenceName)
        {
            return sequenceName + ".NEXTVAL";
        }

        public override string GetSetSql(string sql, int firstResult, int maxResults, IDictionary<string, object> parameters)
        {
            string first = parameters.AddNewParameterAndNameIt("firstRow", firstResult, this);
            string last = parameters.AddNewParameterAndNameIt("lastRow", firstResult + maxResults, this);
            // firstResult 20 and maxResults 10 give lastRow 30. The inner query keeps rows with
            // ROWNUM <= 30 and the outer one keeps PAGED_ROWNUM > 20, which is rows 21 to 30.
            // PAGED_ROWNUM is added to each row as an extra column.
            return string.Format("SELECT * FROM (SELECT PAGED_SQL.*, ROWNUM PAGED_ROWNUM FROM ({0}) PAGED_SQL WHERE ROWNUM <= {1}) WHERE PAGED_ROWNUM > {2}",
                sql.TrimEnd().TrimEnd(';'), last, first);
        }

        public override string GetCurrentDateSql()
        {
            // Without "SELECT ... FROM DUAL", so it can be embedded in other statements, unlike
            // CurrentDateTimeSql.
            return "SYSDATE";
        }
    }
}
