using System;
using System.Collections;
using GARMEREL.Lib.Cache;
using GARMEREL.Lib.Monitoring.Tracklog;
using GARMEREL.Lib.Utils;
using Devart.Data.Oracle;

namespace GARMEREL.Lib.Data
{
    public class SQLParser
    {
        /// <summary>
        /// Characters that end an unquoted parameter name; the terminating character itself stays
        /// in the SQL.
        /// </summary>
        private static bool NameDelimiter(char curChar)
        {
            return (curChar == ' ' || curChar == ','  || curChar == '\r' || curChar == ';' || 
                    curChar == '\n' || curChar == '\t' || curChar == ')') ? true : false;
        }

        private static bool IsLiteral(char curChar)
        {
            return (curChar == '\'' || curChar == '"' || curChar == '`') ? true : false;
        }

        /// <summary>
        /// Extracts a quoted name such as :"a b". startPos is the 1-based position just after the
        /// colon and endPos the position of the delimiter. When sb[startPos-1] is a quote, the
        /// opening quote is skipped and a closing quote is trimmed. E.g. x=:"a b" followed by a
        /// space gives startPos 4, endPos 9, ToString(4,4) = a b" and then a b.
        /// </summary>
        private static String StripLiterals(System.Text.StringBuilder sb, int startPos, int endPos)
        {
            String result;

            if (IsLiteral(sb[startPos - 1]))
                result = sb.ToString(startPos, endPos - startPos - 1);
            else
                result = sb.ToString(startPos - 1, endPos - startPos);

            if (IsLiteral(result[result.Length - 1]))
                result = result.Substring(0, result.Length - 1);

            return result;
        }

        public static void Parse(string sourceSQL, out string binarySQL, out System.Collections.ArrayList paramNames, ProviderType provider, System.Data.Common.DbConnection connection)
        {
            if (IsMySqlOrODBCWithMySql(provider, connection))
            {
                // O MySqlClient aceita parâmetros nomeados (@NOME); o ODBC, mesmo com o driver do MySQL, só posicionais (?)
                SQLParser.Parse(sourceSQL, out binarySQL, out paramNames, provider == ProviderType.MysqlClient ? ProviderType.MysqlClient : ProviderType.Odbc);
            }
            else
            {
                SQLParser.Parse(sourceSQL, out binarySQL, out paramNames, provider);
            }
        }

        /// <summary>
        /// Only the ODBC driver name is inspected, and the "myodbc" prefix match is case-sensitive;
        /// a connection that is not an OdbcConnection yields false unless the provider is
        /// MysqlClient.
        /// </summary>
        private static bool IsMySqlOrODBCWithMySql(ProviderType provider, System.Data.Common.DbConnection connection)
        {
            if (provider == ProviderType.MysqlClient)
            {
                return true;
            }
            else
            {
                if (provider == ProviderType.Odbc && connection != null && connection is System.Data.Odbc.OdbcConnection)
                {
                    String driver = ((System.Data.Odbc.OdbcConnection)connection).Driver;
                    if (!String.IsNullOrWhiteSpace(driver) && driver.Length >= 6 && driver.Substring(0, 6) == "myodbc")
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Output is always non-null: empty or null SQL yields an empty string and an empty list
        /// without touching the cache.
        /// </summary>
        public static void Parse(String sourceSQL, out String binarySQL, out System.Collections.ArrayList paramNames, ProviderType provider)
        {
            binarySQL = "";
            paramNames = new System.Collections.ArrayList();

            if (sourceSQL == null || sourceSQL.Length == 0)
                return;

            // The provider is part of the key because the same SQL is rewritten differently per
            // provider.
            String key = sourceSQL + provider.ToString();
            SqlCacheData cacheData = SqlCacheData.Get(key);
            // An entry whose Parameters is null counts as a miss and is filled in place after
            // parsing.
            if (cacheData != null && cacheData.Parameters != null)
            {
                binarySQL = cacheData.SqlBinary;
                // The caller receives the same ArrayList held in the cache, so changes to it
                // affect later calls with the same key.
                paramNames = cacheData.Parameters;
            }
            else
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder(sourceSQL);
                int len = sourceSQL.Length;
                // byteCount is a 1-based position: the current character is sb[byteCount - 1] and
                // sb[byteCount] is the next one.
                int byteCount = 1;
                bool literal = false;
                bool inComment = false;
                bool waitStartBlockComment = false;
                bool waitStartLineComment = false;
                bool inBlockComment = false;
                bool inLineComment = false;
                bool isComment = false;
                bool inSingleQuotes = false;
                char curChar;

                System.Collections.Generic.List<string> lstParamNames = new System.Collections.Generic.List<string>();

                do
                {
                    curChar = sb[byteCount - 1];

                    // A '/' or '-' seen on the previous step opens a comment only if this
                    // character is '*' or '-'; either way the wait flag is cleared.
                    if (waitStartBlockComment)
                    {
                        if (curChar == '*')
                        {
                            inBlockComment = true;
                            inComment = true;
                        }
                        waitStartBlockComment = false;
                    }
                    else if (waitStartLineComment)
                    {
                        if (curChar == '-')
                        {
                            inLineComment = true;
                            inComment = true;
                        }
                        waitStartLineComment = false;
                    }

                    isComment = inLineComment || inBlockComment;

                    // Recomputes both wait flags for the next step; they are set only outside
                    // comments and quoted text.
                    ShouldWaitCommentStart(literal, isComment, curChar, out waitStartLineComment, out waitStartBlockComment);

                    if (!isComment)
                    {
                        inSingleQuotes = InSingleQuotes(inSingleQuotes, curChar);

                        // A ':' outside quotes that is not the last character and is not followed
                        // by another ':' starts a parameter name; the position check keeps
                        // sb[byteCount] in bounds.
                        if (ShouldHandleParser(inSingleQuotes, curChar, literal, byteCount, len - 1) && sb[byteCount] != ':')
                        {
                            String name;
                            bool isDelimiter = false;
                            int pos = byteCount;

                            // Scans forward to a delimiter outside quotes; a quote toggles literal
                            // so a quoted name may contain spaces, and isDelimiter marks a quote
                            // right after the colon.
                            while ((curChar != 0) && (byteCount < len) && (literal || !NameDelimiter(curChar)))
                            {
                                byteCount += 1;
                                curChar = sb[byteCount - 1];

                                if (IsLiteral(curChar))
                                {
                                    literal = !(literal);
                                    if (byteCount == (pos + 1))
                                        isDelimiter = true;
                                }
                            }

                            // When the name runs to the end of the text there is no delimiter, so
                            // the position moves one past the end to keep the last character. E.g.
                            // a=:id (len 5): pos 3, the loop stops at 5 on 'd', byteCount becomes
                            // 6, and ToString(3, 2) gives id.
                            if (byteCount == len && !NameDelimiter(curChar))
                                byteCount += 1;

                            if (isDelimiter)
                                name = StripLiterals(sb, pos + 1, byteCount);
                            else
                                name = sb.ToString(pos, byteCount - pos - 1);

                            // Providers not named in either branch keep the :name text as written
                            // and get the bare name in the list.
                            if (provider == ProviderType.SqlClient || provider == ProviderType.DB2 || provider == ProviderType.Custom || provider == ProviderType.MysqlClient)
                            {
                                // Replaces the colon in place, so the text length and later
                                // positions don't change; the listed name also gets the '@'.
                                sb[pos - 1] = '@';
                                name = "@" + name;
                            }
                            else if (provider == ProviderType.Odbc)
                            {
                                // Removes the colon and the name and puts one '?' in their place,
                                // shrinks len by the name length, and resets byteCount so scanning
                                // resumes after the delimiter once the step's increment runs. E.g.
                                // a=:id and (len 9): pos 3, byteCount 6, three characters removed,
                                // len 7, text a=? and.
                                sb.Remove(pos - 1, (byteCount - pos));
                                sb.Insert(pos - 1, '?');
                                len -= (byteCount - pos - 1);
                                byteCount = pos + 1;
                            }

                            name = name?.Trim();
                            // Names are compared case-insensitively, so :Id and :ID add one entry,
                            // kept in first-seen order, while every marker is still rewritten.
                            if (!lstParamNames.Exists(delegate (string x) { return x.ToUpper() == name.ToUpper(); }))
                            {
                                lstParamNames.Add(name);
                            }
                        }
                        else if (ShouldHandleParser(inSingleQuotes, curChar, literal, byteCount, len - 1) && sb[byteCount] == ':')
                        {
                            // "::" becomes a single ':' in the text; the remaining colon now sits
                            // at the current index and the step's increment skips it, so it never
                            // starts a parameter.
                            sb.Remove(byteCount - 1, 1);
                            len -= 1;
                        }
                        else if (IsLiteral(curChar))
                            literal = !literal;
                    }

                    // A '*' followed by '/' ends a block comment, and byteCount is advanced so the
                    // '/' isn't read again as a possible comment start.
                    if (inComment && inBlockComment)
                    {
                        if (curChar == '*')
                        {
                            if (byteCount <= (len - 1) && sb[byteCount] == '/')
                            {
                                inComment = false;
                                inBlockComment = false;
                                byteCount += 1;
                            }
                        }
                    }
                    else if (inComment && inLineComment)
                    {
                        // Line comments end at '\n'; one running to the end of the text simply
                        // ends with the loop.
                        if (curChar == '\n')
                        {
                            inComment = false;
                            inLineComment = false;
                        }
                    }

                    byteCount += 1;

                }
                while (!(curChar == 0 || byteCount > len));

                binarySQL = sb.ToString();
                paramNames = new System.Collections.ArrayList(lstParamNames);

                // A cached entry that had null Parameters is updated in place; otherwise a new
                // entry is stored.
                if (cacheData != null)
                {
                    cacheData.SqlBinary = binarySQL;
                    cacheData.Parameters = paramNames;
                }
                else
                    SqlCacheData.Put(key, sourceSQL, binarySQL, paramNames);
            }
        }

        private static bool ShouldHandleParser(bool inSingleQuotes, char curChar, bool literal, int curPos, int expPos)
        {
            // expPos is passed as len - 1, so curPos <= expPos guarantees a following character
            // exists.
            return (!inSingleQuotes && curChar == ':' && !literal && curPos <= expPos);
        }

        private static void ShouldWaitCommentStart(bool literal, bool isComment, char curChar, out bool waitStartLineComment, out bool waitStartBlockComment)
        {
            waitStartBlockComment = false;
            waitStartLineComment = false;

            if (!isComment && !literal)
            {
                if (curChar == '/')
                    waitStartBlockComment = true;
                else if (curChar == '-')
                    waitStartLineComment = true;
            }
        }

        /// <summary>
        /// Tracks only single quotes, whereas literal also flips on double quotes and backticks.
        /// </summary>
        private static bool InSingleQuotes(bool inSingleQuotes, char curChar)
        {
            if (curChar == '\'')
            {
                inSingleQuotes = !inSingleQuotes;
            }
            return inSingleQuotes;
        }
    }

    /// <summary>
    /// Cached result of one parse: Sql holds the source text, SqlBinary the rewritten text and
    /// Parameters the distinct names.
    /// </summary>
    public class SqlCacheData
    {
        /// <summary>
        /// One static cache serves every caller of Get and Put.
        /// </summary>
        private static readonly IRMSCacheService Cache = CacheService.CreateLimitedSizeCache(typeof(SqlCacheData), "Cache", 1000, CacheIsolation.NoIsolation, true);

        public String Sql;
        public String SqlBinary;
        public ArrayList Parameters;

        public static SqlCacheData Get(String key)
        {
            return Cache.Get<SqlCacheData>(key);
        }

        public static void Put(String key, String sql, String sqlBinary = "", ArrayList parameters = null)
        {
            SqlCacheData data = new SqlCacheData();
            data.Sql = sql;
            data.SqlBinary = sqlBinary;
            data.Parameters = parameters;

            Cache.Put<SqlCacheData>(key, data);
        }
    }
}
