/*
 * Finds the tables a SQL statement reads or writes. It first turns the text into tokens, reducing
 * comments, string literals, parameters and numbers to placeholders, and then walks the tokens
 * once with a small state machine. FROM, JOIN, APPLY, INTO and UPDATE set the current parenthesis
 * level to expect a table, and the next name read is recorded with its optional alias; commas
 * reopen that slot only inside FROM and JOIN lists. Each parenthesis opens a fresh level on a
 * stack, which is how subqueries are covered. The public methods reshape the scan's list into a
 * sorted unique set, an alias map or per-occurrence items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GARMEREL.Lib.Data
{
    /// <summary>
    /// Extrai as tabelas referenciadas por uma sentença SQL (FROM, JOIN, UPDATE, INSERT INTO, DELETE FROM),
    /// inclusive as de subconsultas, com os seus apelidos. Comentários, literais, dicas como (NOLOCK) e
    /// funções de tabela são ignorados.
    /// </summary>
    public static class RMSSQLTablesExtractor
    {
        #region Palavras reservadas

        /// <summary>
        /// Words that end a table source. They clear both the list flag and the pending-table flag,
        /// so a comma after WHERE or inside a SET clause does not start a new table, and none of
        /// them is ever taken as an alias.
        /// </summary>
        private static readonly HashSet<string> EndOfSourceWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "WHERE", "GROUP", "ORDER", "HAVING", "UNION", "EXCEPT", "INTERSECT", "MINUS", "SELECT", "SET", "VALUES",
            "OPTION", "FOR", "CONNECT", "START", "LIMIT", "FETCH", "OFFSET", "RETURNING", "OUTPUT"
        };

        /// <summary>
        /// Join words other than JOIN only cancel a pending table and keep the list flag: in 'LEFT
        /// JOIN', LEFT clears the slot and JOIN reopens it. None of these words is accepted as an
        /// alias.
        /// </summary>
        private static readonly HashSet<string> JoinWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "INNER", "LEFT", "RIGHT", "FULL", "OUTER", "CROSS", "NATURAL", "JOIN", "APPLY", "ON", "USING"
        };

        /// <summary>
        /// A parenthesis right after a recorded table whose first token is one of these words is
        /// skipped as a table hint rather than treated as a subquery. The words are also refused as
        /// aliases, so 'T NOLOCK' gives T no alias.
        /// </summary>
        private static readonly HashSet<string> HintWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "NOLOCK", "NOWAIT", "READUNCOMMITTED", "READCOMMITTED", "ROWLOCK", "UPDLOCK", "HOLDLOCK", "TABLOCK",
            "TABLOCKX", "PAGLOCK", "XLOCK", "READPAST", "INDEX", "NOEXPAND", "SERIALIZABLE", "REPEATABLEREAD"
        };

        #endregion

        #region Métodos públicos

        /// <summary>
        /// Tabelas (sem repetição, em maiúsculas) referenciadas pela sentença.
        /// </summary>
        public static SortedSet<string> Extract(string sql)
        {
            return Extract(sql, null);
        }

        /// <summary>
        /// Tabelas (sem repetição, em maiúsculas) referenciadas pela sentença; <paramref name="tableAlias"/>
        /// recebe cada apelido (em maiúsculas) com o nome da tabela correspondente.
        /// </summary>
        public static SortedSet<string> Extract(string sql, Hashtable tableAlias)
        {
            // Case-insensitive and sorted, so a table referenced several times appears once; the
            // scan has already upper-cased the names.
            SortedSet<string> result = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (TableRef table in Scan(sql))
            {
                result.Add(table.Name);
                // When two occurrences share an alias, the later one overwrites the entry.
                if (tableAlias != null && !string.IsNullOrEmpty(table.Alias))
                    tableAlias[table.Alias] = table.Name;
            }
            return result;
        }

        /// <summary>
        /// Cada ocorrência de tabela, na ordem do texto. Uma tabela que aparece duas vezes gera dois itens,
        /// com <see cref="RMSSQLTablesExtractorItem.Occurrences"/> = 2 e CurrentOccurrence 0 e 1.
        /// </summary>
        public static List<RMSSQLTablesExtractorItem> ExtractFull(string sql)
        {
            List<TableRef> tables = Scan(sql);
            // Totals per name are computed before the loop so that every item of the same table
            // carries the same Occurrences value.
            Dictionary<string, int> counts = tables.GroupBy(t => t.Name, StringComparer.OrdinalIgnoreCase)
                                                   .ToDictionary(g => g.Key, g => g.Count(), StringComparer.OrdinalIgnoreCase);
            Dictionary<string, int> seen = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

            List<RMSSQLTablesExtractorItem> result = new List<RMSSQLTablesExtractorItem>();
            foreach (TableRef table in tables)
            {
                int current;
                // A name not seen yet gives 0, so the first occurrence has index 0. For example,
                // 'FROM A JOIN B JOIN A' yields A(2,0), B(1,0), A(2,1).
                seen.TryGetValue(table.Name, out current);
                seen[table.Name] = current + 1;
                // With no alias, the table name is passed as the alias.
                result.Add(new RMSSQLTablesExtractorItem(table.Name, table.Alias ?? table.Name, counts[table.Name], current));
            }
            return result;
        }

        #endregion

        #region Varredura

        /// <summary>
        /// One table occurrence: the upper-case last part of a dotted name, and the upper-case
        /// unquoted alias, or null when none follows.
        /// </summary>
        private sealed class TableRef
        {
            public string Name;
            public string Alias;
        }

        /// <summary>
        /// Quoted covers identifiers in double quotes, brackets or backticks. Literals, parameters
        /// and numbers become Symbol placeholders, so none of them can match a keyword.
        /// </summary>
        private enum TokenKind { Word, Quoted, Symbol }

        private struct Token
        {
            public TokenKind Kind;
            public string Text;
        }

        private static List<TableRef> Scan(string sql)
        {
            List<TableRef> result = new List<TableRef>();
            // A null statement is scanned as empty and yields no tables.
            List<Token> tokens = Tokenize(sql ?? string.Empty);

            // Estado por nível de parênteses: se o nível está numa lista de tabelas e se espera uma tabela
            Stack<bool[]> levels = new Stack<bool[]>();
            bool[] state = new bool[2]; // [0] = lista de tabelas (FROM), [1] = espera tabela
            // The table last recorded on this level. A '(' right after it may be a hint group;
            // commas, keywords, semicolons and level changes clear it.
            TableRef last = null;

            for (int i = 0; i < tokens.Count; i++)
            {
                Token token = tokens[i];
                string word = token.Kind == TokenKind.Word ? token.Text.ToUpperInvariant() : null;

                if (token.Kind == TokenKind.Symbol)
                {
                    if (token.Text == "(")
                    {
                        // Dica de tabela: "(NOLOCK)", "WITH (NOLOCK, INDEX(...))"
                        if (!state[1] && last != null && IsHintGroup(tokens, i))
                        {
                            // Resume at the matching ')' so the hint's words and commas never
                            // reach the state machine, e.g. 'T WITH (NOLOCK, INDEX(IX))'.
                            i = SkipGroup(tokens, i);
                            continue;
                        }
                        // Save the outer level's flags. The inner level starts with no list and no
                        // pending table, so it finds tables only through its own FROM or JOIN.
                        levels.Push(state);
                        state = new bool[2];
                        last = null;
                    }
                    else if (token.Text == ")")
                    {
                        // An unmatched ')' falls back to a blank state instead of popping an empty
                        // stack.
                        bool[] parent = levels.Count > 0 ? levels.Pop() : new bool[2];
                        state = parent;
                        last = null;
                        // If the outer level was still waiting for a table when '(' opened, the
                        // group was a derived table that filled the slot. The slot is closed and
                        // the alias after ')' is stepped over, so 'FROM (SELECT A FROM T) X'
                        // yields only T.
                        if (state[1])
                        {
                            // Subconsulta usada como tabela: o apelido que a segue não é tabela
                            state[1] = false;
                            i = SkipAlias(tokens, i);
                        }
                    }
                    else if (token.Text == ",")
                    {
                        last = null;
                        // A comma announces another table only inside a FROM or JOIN list; in an
                        // INSERT column list or a select list it changes nothing.
                        if (state[0])
                            state[1] = true;
                    }
                    else if (token.Text == ";")
                    {
                        // A semicolon starts a new statement on a clean level; the stack of outer
                        // levels is kept.
                        state = new bool[2];
                        last = null;
                    }
                    continue;
                }

                if (word == "FROM" || word == "JOIN" || word == "INTO" || word == "UPDATE" || word == "APPLY")
                {
                    // INTO and UPDATE take a single table, so they leave the list flag off and a
                    // later comma opens no slot.
                    state[0] = word != "INTO" && word != "UPDATE";
                    state[1] = true;
                    last = null;
                    continue;
                }

                // The second lookup in EndOfSourceWords decides whether the list ends too; other
                // join words only cancel the pending slot.
                if (word != null && (EndOfSourceWords.Contains(word) || (JoinWords.Contains(word) && word != "JOIN")))
                {
                    if (EndOfSourceWords.Contains(word))
                        state[0] = false;
                    state[1] = false;
                    last = null;
                    continue;
                }

                // Whatever token comes while a table is pending is read as the name, including a
                // quoted identifier.
                if (state[1])
                {
                    // Advances i to the last part, e.g. 'srv.db.dbo.CLIENTES' gives CLIENTES with
                    // i on that token.
                    string name = ReadDottedName(tokens, ref i);

                    // Função de tabela: "dbo.FN(...)"
                    if (i + 1 < tokens.Count && tokens[i + 1].Kind == TokenKind.Symbol && tokens[i + 1].Text == "(")
                    {
                        state[1] = false;
                        // A name followed by '(' is a table function: its arguments and any alias
                        // are skipped, and nothing is recorded.
                        i = SkipGroup(tokens, i + 1);
                        i = SkipAlias(tokens, i);
                        continue;
                    }

                    last = new TableRef { Name = name.ToUpperInvariant() };
                    result.Add(last);
                    // The slot is consumed; a later comma in a FROM list reopens it.
                    state[1] = false;

                    // An optional AS is stepped over before the next token is tested as an alias.
                    int aliasIndex = i + 1;
                    if (aliasIndex < tokens.Count && tokens[aliasIndex].Kind == TokenKind.Word && string.Equals(tokens[aliasIndex].Text, "AS", StringComparison.OrdinalIgnoreCase))
                        aliasIndex++;
                    if (aliasIndex < tokens.Count && IsAlias(tokens[aliasIndex]))
                    {
                        last.Alias = Unquote(tokens[aliasIndex].Text).ToUpperInvariant();
                        // i is left on the alias so the loop resumes after it. With no alias, i
                        // stays on the name and the next token is handled normally.
                        i = aliasIndex;
                    }
                    continue;
                }
            }

            return result;
        }

        private static bool IsAlias(Token token)
        {
            // Quoted identifiers always count as aliases. Bare words count unless they are a
            // keyword, WITH, AS or a hint, and symbols, including the literal and parameter
            // placeholders, never do.
            if (token.Kind == TokenKind.Quoted)
                return true;
            if (token.Kind != TokenKind.Word)
                return false;

            string word = token.Text.ToUpperInvariant();
            return !EndOfSourceWords.Contains(word) && !JoinWords.Contains(word) && word != "WITH" && word != "AS" && !HintWords.Contains(word);
        }

        /// <summary>
        /// Nome com partes separadas por ponto ("ESQUEMA.TABELA"): retorna a última parte.
        /// </summary>
        private static string ReadDottedName(List<Token> tokens, ref int i)
        {
            string name = Unquote(tokens[i].Text);
            // Each step moves past a '.' and the word or quoted part after it; the loop stops when
            // no '.' follows.
            while (i + 2 < tokens.Count && tokens[i + 1].Kind == TokenKind.Symbol && tokens[i + 1].Text == "." &&
                   tokens[i + 2].Kind != TokenKind.Symbol)
            {
                i += 2;
                name = Unquote(tokens[i].Text);
            }
            return name;
        }

        private static int SkipAlias(List<Token> tokens, int i)
        {
            // Returns the alias index, with an optional AS before it, or i unchanged, so the
            // caller's i++ lands just after whatever was consumed.
            int next = i + 1;
            if (next < tokens.Count && tokens[next].Kind == TokenKind.Word && string.Equals(tokens[next].Text, "AS", StringComparison.OrdinalIgnoreCase))
                next++;
            if (next < tokens.Count && IsAlias(tokens[next]))
                return next;
            return i;
        }

        private static bool IsHintGroup(List<Token> tokens, int open)
        {
            return open + 1 < tokens.Count && tokens[open + 1].Kind == TokenKind.Word && HintWords.Contains(tokens[open + 1].Text);
        }

        /// <summary>
        /// A partir de um "(", retorna a posição do ")" correspondente.
        /// </summary>
        private static int SkipGroup(List<Token> tokens, int open)
        {
            // Counts nesting from the '(' at open. An unbalanced group returns the last index,
            // which ends the caller's loop.
            int depth = 0;
            for (int i = open; i < tokens.Count; i++)
            {
                if (tokens[i].Kind != TokenKind.Symbol)
                    continue;
                if (tokens[i].Text == "(")
                    depth++;
                else if (tokens[i].Text == ")" && --depth == 0)
                    return i;
            }
            return tokens.Count - 1;
        }

        private static string Unquote(string text)
        {
            // Drops the first and last character when the text starts with a quote, bracket or
            // backtick, so '[dbo]' gives dbo; bare words come back unchanged.
            if (text.Length >= 2 && (text[0] == '"' || text[0] == '[' || text[0] == '`'))
                return text.Substring(1, text.Length - 2);
            return text;
        }

        /// <summary>
        /// Palavras, identificadores entre aspas/colchetes/crases e símbolos; descarta comentários, literais
        /// de texto e parâmetros (:NOME, @NOME).
        /// </summary>
        private static List<Token> Tokenize(string sql)
        {
            List<Token> tokens = new List<Token>();
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    // A line comment runs up to the newline, which the whitespace branch then
                    // skips.
                    while (i < sql.Length && sql[i] != '\n')
                        i++;
                }
                else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    // An unclosed block comment swallows the rest of the text.
                    i = end < 0 ? sql.Length : end + 2;
                }
                else if (c == '\'')
                {
                    i++;
                    while (i < sql.Length)
                    {
                        // Two quotes in a row are an escaped quote inside the literal. The
                        // literal's contents are dropped and one "'" symbol stands for it, so
                        // words in strings never look like keywords.
                        if (sql[i] == '\'' && i + 1 < sql.Length && sql[i + 1] == '\'')
                            i += 2;
                        else if (sql[i++] == '\'')
                            break;
                    }
                    tokens.Add(new Token { Kind = TokenKind.Symbol, Text = "'" });
                }
                else if (c == '"' || c == '[' || c == '`')
                {
                    char close = c == '[' ? ']' : c;
                    int end = sql.IndexOf(close, i + 1);
                    // An unclosed quoted identifier runs to the end of the text.
                    if (end < 0)
                        end = sql.Length - 1;
                    // The token keeps its delimiters; Unquote strips them when a name or alias is
                    // read.
                    tokens.Add(new Token { Kind = TokenKind.Quoted, Text = sql.Substring(i, end - i + 1) });
                    i = end + 1;
                }
                else if (char.IsLetter(c) || c == '_' || c == '#' || c == '$')
                {
                    int start = i;
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '#' || sql[i] == '$'))
                        i++;
                    tokens.Add(new Token { Kind = TokenKind.Word, Text = sql.Substring(start, i - start) });
                }
                else if ((c == ':' || c == '@' || c == '?') && i + 1 < sql.Length && (char.IsLetterOrDigit(sql[i + 1]) || sql[i + 1] == '_'))
                {
                    // Parameters such as :NOME or @NOME, dots included, become a '?' symbol, so
                    // their names can match neither a keyword nor an alias.
                    i++;
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '.'))
                        i++;
                    tokens.Add(new Token { Kind = TokenKind.Symbol, Text = "?" });
                }
                else if (char.IsDigit(c))
                {
                    // A number, with any letters or dots attached to it, becomes a single '0'
                    // symbol.
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '.'))
                        i++;
                    tokens.Add(new Token { Kind = TokenKind.Symbol, Text = "0" });
                }
                else
                {
                    // Every other character, such as '(', ')', ',', '.' or ';', becomes a
                    // one-character symbol that the scanner compares by text.
                    tokens.Add(new Token { Kind = TokenKind.Symbol, Text = c.ToString() });
                    i++;
                }
            }
            return tokens;
        }

        #endregion
    }
}
