/*
 * Maps each result column of a statement's outer SELECT to its source table column, its expression
 * and whether it is computed. GetSelectList cuts the text between the first top-level SELECT and
 * its FROM into comma-separated expressions. Extract splits a trailing alias off each expression
 * and matches the rest against a simple column reference, resolving the prefix through the tables
 * and aliases that RMSSQLTablesExtractor reads from the same text. Results are cached per database
 * type and statement text in a static concurrent dictionary that all callers share.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace GARMEREL.Lib.Data
{
    /// <summary>
    /// Lê a lista de colunas do SELECT principal de uma sentença e diz, para cada coluna do resultado, de
    /// que coluna de tabela ela vem, se é calculada e que expressão usar para filtrá-la. Complementa o schema
    /// do provider, que não informa a origem de colunas com apelido ou de expressões.
    /// </summary>
    public static class SOLRITRASchemaExtractor
    {
        /// <summary>
        /// Bound on the cache: once this many statements are stored, the whole cache is cleared
        /// before the next one is added, rather than single entries being evicted.
        /// </summary>
        private const int MaxCachedSqls = 2000;
        private static readonly ConcurrentDictionary<string, IReadOnlyDictionary<string, SOLRITRASchemaExtractorItem>> Cache =
            new ConcurrentDictionary<string, IReadOnlyDictionary<string, SOLRITRASchemaExtractorItem>>();

        /// <summary>
        /// Matches a bare column or one prefix plus a column, each part a word or a quoted or
        /// bracketed name, such as 'C.NOME' or '[T].[Valor]'. Anything else counts as computed.
        /// </summary>
        private static readonly Regex ColumnReference = new Regex(@"^((?<prefix>[\w#$]+|""[^""]+""|\[[^\]]+\])\s*\.\s*)?(?<column>[\w#$]+|""[^""]+""|\[[^\]]+\])$", RegexOptions.Compiled);
        /// <summary>
        /// Splits 'expr [AS] alias'. The lazy expression group makes the alias the last token, so
        /// 'SUM(V) AS TOTAL' gives SUM(V) and TOTAL.
        /// </summary>
        private static readonly Regex TrailingAlias = new Regex(@"^(?<expr>.*?[^\s])\s+((?i:AS)\s+)?(?<alias>[A-Za-z_#$][\w#$]*|""[^""]+""|\[[^\]]+\])$", RegexOptions.Compiled | RegexOptions.Singleline);
        /// <summary>
        /// Words that can end an expression without being an alias, such as the END of a CASE.
        /// </summary>
        private static readonly HashSet<string> NotAnAlias = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "END", "NULL", "AND", "OR", "NOT", "ELSE", "THEN", "AS" };

        /// <summary>
        /// Colunas do SELECT principal de <paramref name="sql"/>, indexadas pelo nome no resultado em maiúsculas.
        /// </summary>
        /// <param name="dbs">DbServices da conexão: o tipo de banco faz parte da chave do cache.</param>
        /// <param name="sql">Sentença SELECT.</param>
        public static IReadOnlyDictionary<string, SOLRITRASchemaExtractorItem> GetSQLSchema(IDbServices dbs, string sql)
        {
            // Blank input returns a fresh empty map that is not cached.
            if (string.IsNullOrWhiteSpace(sql))
                return new Dictionary<string, SOLRITRASchemaExtractorItem>();

            // A null dbs leaves out the type but keeps the '|', so the key still differs from any
            // typed key for the same text.
            string key = (dbs == null ? string.Empty : dbs.DatabaseType.ToString()) + "|" + sql;
            IReadOnlyDictionary<string, SOLRITRASchemaExtractorItem> result;
            // A cache hit returns the same dictionary instance that earlier callers received.
            if (Cache.TryGetValue(key, out result))
                return result;

            result = Extract(sql);
            // If two threads miss on the same key, both run the extraction and TryAdd keeps the
            // first result stored.
            if (Cache.Count >= MaxCachedSqls)
                Cache.Clear();
            Cache.TryAdd(key, result);
            return result;
        }

        private static IReadOnlyDictionary<string, SOLRITRASchemaExtractorItem> Extract(string sql)
        {
            // Keys are compared case-insensitively, and the first expression that produces a name
            // wins.
            Dictionary<string, SOLRITRASchemaExtractorItem> result = new Dictionary<string, SOLRITRASchemaExtractorItem>(StringComparer.OrdinalIgnoreCase);

            Hashtable aliases = new Hashtable(StringComparer.OrdinalIgnoreCase);
            // Tables and aliases come from the whole statement, subqueries included.
            SortedSet<string> tables = RMSSQLTablesExtractor.Extract(sql, aliases);

            foreach (string expression in GetSelectList(sql))
            {
                string expr = expression;
                string name = null;

                Match aliasMatch = TrailingAlias.Match(expr);
                // The alias is refused when the text before it ends in '.' or an operator, so 'A +
                // B' stays one expression instead of A aliased as B.
                if (aliasMatch.Success && !NotAnAlias.Contains(aliasMatch.Groups["alias"].Value) && !aliasMatch.Groups["expr"].Value.EndsWith(".")
                    && "+-*/%|&^=<>~".IndexOf(aliasMatch.Groups["expr"].Value[aliasMatch.Groups["expr"].Value.Length - 1]) < 0)
                {
                    expr = aliasMatch.Groups["expr"].Value.Trim();
                    name = Unquote(aliasMatch.Groups["alias"].Value);
                }

                // Star columns cannot be tied to single names and are left out.
                if (expr == "*" || expr.EndsWith(".*"))
                    continue;

                string origin = null;
                // Any expression that is not a plain column reference is treated as computed and
                // gets no origin.
                bool isFunction = true;
                Match column = ColumnReference.Match(expr);
                if (column.Success)
                {
                    isFunction = false;
                    string columnName = Unquote(column.Groups["column"].Value);
                    if (name == null)
                        name = columnName;

                    string table = null;
                    if (column.Groups["prefix"].Success)
                    {
                        string prefix = Unquote(column.Groups["prefix"].Value);
                        // The prefix is looked up as an alias; when it is not one, it is taken as
                        // the table name itself.
                        table = aliases.ContainsKey(prefix) ? (string)aliases[prefix] : prefix;
                    }
                    else if (tables.Count == 1)
                        table = tables.First();

                    if (table != null)
                        origin = table.ToUpperInvariant() + "." + columnName.ToUpperInvariant();
                }

                // A computed expression with no alias has no result name and is skipped.
                if (string.IsNullOrEmpty(name))
                    continue;

                string key = name.ToUpperInvariant();
                if (!result.ContainsKey(key))
                    result.Add(key, new SOLRITRASchemaExtractorItem(key, origin, expr, isFunction));
            }

            return result;
        }

        /// <summary>
        /// Expressões da lista de colunas do primeiro SELECT de nível zero (sem DISTINCT/TOP).
        /// </summary>
        private static List<string> GetSelectList(string sql)
        {
            List<string> items = new List<string>();
            StringBuilder current = null;
            // Parenthesis depth, so that SELECT, FROM and commas inside subqueries or calls are
            // ignored. In 'WITH X AS (SELECT ...) SELECT A FROM X', collection starts at the
            // second SELECT.
            int depth = 0;
            int i = 0;

            while (i < sql.Length)
            {
                char c = sql[i];

                if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    while (i < sql.Length && sql[i] != '\n')
                        i++;
                    continue;
                }
                if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? sql.Length : end + 2;
                    // A block comment becomes one space so the words around it do not merge.
                    if (current != null)
                        current.Append(' ');
                    continue;
                }
                // Strings and quoted identifiers are copied whole, so a comma, parenthesis or FROM
                // inside them neither splits nor ends the list.
                if (c == '\'' || c == '"' || c == '[' || c == '`')
                {
                    char close = c == '[' ? ']' : c;
                    int start = i++;
                    while (i < sql.Length)
                    {
                        if (sql[i] == close && close == '\'' && i + 1 < sql.Length && sql[i + 1] == '\'')
                            i += 2;
                        else if (sql[i++] == close)
                            break;
                    }
                    if (current != null)
                        current.Append(sql, start, i - start);
                    continue;
                }

                if (char.IsLetter(c) || c == '_')
                {
                    int start = i;
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '#' || sql[i] == '$'))
                        i++;
                    string word = sql.Substring(start, i - start);
                    // A word right after a letter, digit, '.', ':' or '@' belongs to a name or
                    // parameter, so 'T.FROM' or ':SELECT' neither starts nor ends the list.
                    bool boundary = start == 0 || !(char.IsLetterOrDigit(sql[start - 1]) || sql[start - 1] == '.' || sql[start - 1] == ':' || sql[start - 1] == '@');

                    if (depth == 0 && boundary)
                    {
                        // Only the first top-level SELECT starts collection, and modifiers such as
                        // DISTINCT and TOP are skipped so they do not join the first expression.
                        if (current == null && string.Equals(word, "SELECT", StringComparison.OrdinalIgnoreCase))
                        {
                            current = new StringBuilder();
                            i = SkipSelectModifiers(sql, i);
                            continue;
                        }
                        // The top-level FROM ends the list; without one, collection runs to the
                        // end of the text.
                        if (current != null && string.Equals(word, "FROM", StringComparison.OrdinalIgnoreCase))
                            break;
                    }
                    if (current != null)
                        current.Append(word);
                    continue;
                }

                if (c == '(')
                    depth++;
                else if (c == ')')
                    depth--;

                if (current != null)
                {
                    // A comma at depth zero closes the current expression.
                    if (c == ',' && depth == 0)
                    {
                        items.Add(current.ToString().Trim());
                        current.Clear();
                    }
                    else
                        current.Append(char.IsWhiteSpace(c) ? ' ' : c);
                }
                i++;
            }

            // The last expression has no trailing comma and is added here.
            if (current != null && current.ToString().Trim().Length > 0)
                items.Add(current.ToString().Trim());

            // Runs of whitespace collapse to one space, so the alias and column patterns see
            // normalised text.
            return items.Where(s => s.Length > 0).Select(s => Regex.Replace(s, @"\s+", " ")).ToList();
        }

        private static int SkipSelectModifiers(string sql, int i)
        {
            // Anchored right after SELECT and needs whitespace first, so 'SELECT DISTINCT TOP (10)
            // A' moves i to A. With no match, Length is 0 and i stays where it was.
            Match modifiers = Regex.Match(sql.Substring(i), @"^\s+((DISTINCT|ALL)\s+)?(TOP\s*(\(\s*[^)]*\)|\d+)(\s+PERCENT)?(\s+WITH\s+TIES)?\s+)?", RegexOptions.IgnoreCase);
            return i + modifiers.Length;
        }

        private static string Unquote(string text)
        {
            // Strips delimiters the same way as the table extractor.
            if (text.Length >= 2 && (text[0] == '"' || text[0] == '[' || text[0] == '`'))
                return text.Substring(1, text.Length - 2);
            return text;
        }
    }
}
