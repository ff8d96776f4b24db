/*
 * Supplies the default SQL fragments for the ORM's database dialects: double quotes around
 * identifiers, '@' for parameters, "1=1" as an empty condition, and no read hint. FormatTableName
 * and FormatColumnName build names through QuoteString, which leaves empty text, already quoted
 * text and "*" unchanged. Because of that, formatting a name twice does not double its quotes.
 * GetPagingSql turns a 1-based page into a 0-based first row and passes it to the subclass's
 * GetSetSql. The sequence methods throw NotSupportedException unless a subclass overrides them.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace GARMEREL.Lib.Data.ORM.SQL
{
    /// <summary>
    /// Base dos dialetos SQL do ORM: aspas de identificadores, prefixo de parâmetros e formatação de nomes.
    /// Cada banco informa o que muda (paginação, identity, data atual, dica de leitura suja).
    /// </summary>
    public abstract class SqlDialectBase : ISqlDialect
    {
        /// <summary>
        /// RightToLeft makes Match return the last ORDER BY in the text, so HasOrderBy judges the
        /// one nearest the end of the statement.
        /// </summary>
        private static readonly Regex OrderByRegex = new Regex(@"\bORDER\s+BY\b", RegexOptions.IgnoreCase | RegexOptions.RightToLeft | RegexOptions.Compiled);

        public virtual char OpenQuote { get { return '"'; } }
        public virtual char CloseQuote { get { return '"'; } }
        public virtual string SubstringStatment { get { return "SUBSTRING"; } }
        public virtual string BatchSeperator { get { return ";" + Environment.NewLine; } }
        public virtual bool SupportsMultipleStatements { get { return true; } }
        public virtual bool UseObjectoToControlIdentity { get { return false; } }
        public virtual char ParameterPrefix { get { return '@'; } }
        public virtual string EmptyExpression { get { return "1=1"; } }
        public virtual string NoLockStatment { get { return string.Empty; } }
        public abstract string CurrentDateTimeSql { get; }

        public virtual string FormatTableName(string schemaName, string tableName, string alias)
        {
            // A blank table name yields null here, while a blank column name in FormatColumnName
            // throws.
            if (string.IsNullOrWhiteSpace(tableName))
                return null;

            string result = QuoteString(tableName);
            // Example with the default quotes: schema "dbo", table "Cliente" and alias "c" give
            // "dbo"."Cliente" AS "c".
            if (!string.IsNullOrWhiteSpace(schemaName))
                result = QuoteString(schemaName) + "." + result;
            if (!string.IsNullOrWhiteSpace(alias))
                result += " AS " + QuoteString(alias);
            return result;
        }

        public virtual string FormatColumnName(string prefix, string columnName, string alias)
        {
            if (string.IsNullOrWhiteSpace(columnName))
                throw new ArgumentNullException("columnName");

            // Expressões (ex.: subconsulta de LookupView) não recebem aspas nem prefixo
            bool isExpression = columnName.IndexOfAny(new[] { '(', ' ' }) >= 0;
            // Text containing '(' or a space is treated as an expression and copied unchanged, and
            // the prefix is dropped. The alias is still quoted, so "(SELECT ...)" with alias "x"
            // becomes (SELECT ...) AS "x".
            string result = isExpression ? columnName : QuoteString(columnName);
            // The prefix is used as given, without quoting. For example, prefix "T" and column
            // "Nome" give T."Nome".
            if (!isExpression && !string.IsNullOrWhiteSpace(prefix))
                result = prefix + "." + result;
            if (!string.IsNullOrWhiteSpace(alias))
                result += " AS " + QuoteString(alias);
            return result;
        }

        public abstract string GetIdentitySql(string tableName);

        public virtual string GetSequenceNameSql(string tableName)
        {
            // Dialects that take keys from sequences must override all five sequence methods,
            // because each default throws.
            throw new NotSupportedException(GetType().Name + ": o banco não usa sequences para a chave.");
        }

        public virtual string GetNextValueFromSequenceSql(string sequenceName)
        {
            throw new NotSupportedException(GetType().Name + ": o banco não usa sequences para a chave.");
        }

        public virtual string GetCurrentValueFromSequenceSql(string sequenceName)
        {
            throw new NotSupportedException(GetType().Name + ": o banco não usa sequences para a chave.");
        }

        public virtual string FormatSequenceWithCurrentVal(string sequenceName)
        {
            throw new NotSupportedException(GetType().Name + ": o banco não usa sequences para a chave.");
        }

        public virtual string FormatSequenceWithNextVal(string sequenceName)
        {
            throw new NotSupportedException(GetType().Name + ": o banco não usa sequences para a chave.");
        }

        /// <summary>
        /// Página <paramref name="page"/> (a primeira é 1) com <paramref name="resultsPerPage"/> linhas.
        /// </summary>
        public virtual string GetPagingSql(string sql, int page, int resultsPerPage, IDictionary<string, object> parameters)
        {
            // Example: page 3 with 20 rows per page gives firstResult 40. A page of 0 or less is
            // treated as page 1.
            int firstResult = Math.Max(page - 1, 0) * resultsPerPage;
            return GetSetSql(sql, firstResult, resultsPerPage, parameters);
        }

        /// <summary>
        /// <paramref name="maxResults"/> linhas a partir da linha <paramref name="firstResult"/> (a primeira é 0).
        /// Os limites vão como parâmetros em <paramref name="parameters"/>.
        /// </summary>
        public abstract string GetSetSql(string sql, int firstResult, int maxResults, IDictionary<string, object> parameters);

        public virtual bool IsQuoted(string value)
        {
            value = value == null ? null : value.Trim();
            // After trimming, the text must have at least two characters, start with OpenQuote and
            // end with CloseQuote. Surrounding whitespace does not count.
            return !string.IsNullOrEmpty(value) && value.Length > 1 && value[0] == OpenQuote && value[value.Length - 1] == CloseQuote;
        }

        public virtual string QuoteString(string value)
        {
            // Null, empty, already quoted and "*" values come back as they were. Anything else is
            // trimmed, so " Nome " becomes "Nome" inside quotes.
            if (string.IsNullOrEmpty(value) || IsQuoted(value) || value == "*")
                return value;
            return OpenQuote + value.Trim() + CloseQuote;
        }

        public virtual string FormatSQL(string sql)
        {
            return sql;
        }

        public virtual string NormalizeParameterName(string parameter)
        {
            if (string.IsNullOrEmpty(parameter))
                return parameter;
            // All leading '@', ':' and '?' characters are removed in any mix before this dialect's
            // prefix is added. For example, ":id" and "@@id" both become "@id".
            string name = parameter.TrimStart('@', ':', '?');
            return ParameterPrefix + name;
        }

        public abstract string GetCurrentDateSql();

        /// <summary>
        /// A sentença já tem ORDER BY no nível principal (fora de subconsultas)?
        /// </summary>
        protected static bool HasOrderBy(string sql)
        {
            Match match = OrderByRegex.Match(sql);
            // With no ORDER BY anywhere in the text, the answer is false.
            if (!match.Success)
                return false;

            // Parentheses are counted from the matched ORDER BY to the end of the text. In "SELECT
            // * FROM (SELECT a FROM t ORDER BY a) x" one ')' follows with no '(', so depth ends at
            // -1.
            int depth = 0;
            for (int i = match.Index; i < sql.Length; i++)
            {
                if (sql[i] == '(') depth++;
                else if (sql[i] == ')') depth--;
            }
            // Balanced parentheses after the match mean the ORDER BY belongs to the outer
            // statement.
            return depth == 0;
        }
    }
}
