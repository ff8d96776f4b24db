/*
 * Runs stored SQL queries, looked up through SOLRITRAConsSQLItem, and ad-hoc SQL against DBS or an
 * external connection, after rewriting the text: dotted parameter names, date expressions, double
 * quotes and Oracle TO_DATE parameters. For a stored query, ExecSQL(ConsSQLExecArgs) calls
 * Execute, which binds values in parameter order and runs the before procedures, the query and the
 * after procedures; captions, row filters and column security are then applied to the result.
 * Shared DBS flags and the isolation level are changed per step and restored in finally blocks.
 * Other members validate SQL, read schemas, infer parameter types, format SQL and call stored
 * procedures.
 */
using gudusoft.gsqlparser;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.GParams;
using GARMEREL.Lib.Interfaces;
using GARMEREL.Lib.Monitoring.Tracklog;
using GARMEREL.Lib.SensitiveArtifacts;
using GARMEREL.Lib.Server.Properties;
using GARMEREL.Lib.Server.SqlProceduresTreatment;
using GARMEREL.Lib.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Text.RegularExpressions;
using static gudusoft.gsqlparser.Units.lzbasetype;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Database access goes through the DBS services object or a clone made from it. This instance
    /// also keeps its own TGSqlParser and the DbServicesIsReadCommittedAlready flag, so state left
    /// by one call carries over to later calls on the same instance.
    /// </summary>
    public class SOLRITRAConsSQLModule : SOLRITRAModule
    {
        /// <summary>
        /// GetSQLClause and GetNextClause index this array by the integer value of SQLClause, so
        /// its entries must stay aligned with the SQLClause values used to pick them (Select with
        /// SELECT, From with FROM, and so on).
        /// </summary>
        private readonly string[] sqlStringClause = new string[] { "SELECT", "FROM", "WHERE", "GROUP BY", "ORDER BY" };
        /// <summary>
        /// Characters that GetOperatorInformation gathers into a comparison operator; a run of them
        /// forms a two-character operator such as &gt;=, &lt;= or &lt;&gt;.
        /// </summary>
        private readonly char[] sqlStringOperators = new char[] { '=', '>', '<' };

        /// <summary>
        /// When true, every method here that would switch the connection to ReadUncommitted and
        /// back to ReadCommitted leaves the isolation level alone instead.
        /// </summary>
        public bool DbServicesIsReadCommittedAlready { get; internal set; }

        #region Date Expression Processing

        /// <summary>
        /// Expands each date expression name listed by SOLRITRAContextVarResolver.DateExpressions,
        /// one name at a time, and each pass rewrites all occurrences of that name. It is reached
        /// through InternalProcessDateExpressions before a query runs and before a SQL Server
        /// schema read.
        /// </summary>
        public virtual string ProcessDateExpressions(string sentenca)
        {
            foreach (string dateExpr in SOLRITRAContextVarResolver.DateExpressions)
                sentenca = ProcessDateExpression(sentenca, dateExpr);
            return sentenca;
        }

        /// <summary>
        /// Rewrites each comparison against one date expression into a comparison against literal
        /// dates. The operator before the expression picks the form: = becomes BETWEEN start AND
        /// end, &lt;&gt; becomes NOT BETWEEN, &gt; and &lt;= compare with the end of the range,
        /// &lt; and &gt;= with its start. For example A = $(TODAY)+2 turns into A  BETWEEN
        /// &lt;start&gt; AND &lt;end&gt;, both literals built by GetDateExpression for the current
        /// database.
        /// </summary>
        private string ProcessDateExpression(string sentenca, string dateExpr)
        {
            int exprIndex = FindExpressionIndexInSentence(sentenca, dateExpr, 0);
            while (ExpressionExistsInSentence(exprIndex))
            {
                // A colon right before the name marks it as a parameter reference rather than a
                // date expression, so it is left untouched and the search continues one character
                // later.
                if (sentenca[exprIndex - 1] == ':')
                {
                    exprIndex = FindExpressionIndexInSentence(sentenca, dateExpr, exprIndex + 1);
                }
                else
                {
                    var opIndex = -1;
                    // The operator is read before anything is replaced. If none precedes the
                    // expression, op comes back empty and GetNewExpression reports the
                    // invalid-operator resource.
                    var op = GetOperatorInformation(sentenca, exprIndex, out opIndex);
                    // expEnd is inclusive and covers trailing +N or -N offsets, so
                    // GetDateFromExpression receives the offset as part of the expression text.
                    var expEnd = GetDateExpressionEnd(sentenca, dateExpr, exprIndex);
                    var expr = GetDateExpressionInSentence(sentenca, exprIndex, expEnd);

                    DateTime dtIni, dtFin;
                    SOLRITRAContextVarResolver.GetDateFromExpression(expr, out dtIni, out dtFin);

                    var newOp = op;
                    var newExpr = expr;
                    // Moves the end of the range to the last millisecond of its day, so a one-day
                    // range runs from its start to 23:59:59.999; GetDateExpression prints seconds
                    // only, so the literal reads 23:59:59. dtIni is used as returned.
                    dtFin = dtFin.Date.AddDays(1).AddMilliseconds(-1);
                    newExpr = GetNewExpression(op, dtIni, dtFin, newExpr);
                    newOp = GetNewOperator(op, newOp);
                    // Padding with one space on each side keeps BETWEEN from fusing with the
                    // column or the literal. It also makes newOp differ from op for every
                    // operator, so ReplaceOperator always rewrites it, and the resulting length
                    // change is what ReplaceExpression uses to shift its indexes.
                    newOp = PreventAdjacentOperators(newOp);
                    // The operator is replaced before the expression because it sits to the left:
                    // the expression indexes can then be shifted by newOp.Length - op.Length
                    // instead of being searched for again.
                    sentenca = ReplaceOperator(sentenca, opIndex, op, newOp);
                    sentenca = ReplaceExpression(sentenca, exprIndex, op, expEnd, expr, newOp, newExpr);
                    // Searching resumes one character after the old start index, in the rewritten
                    // sentence.
                    exprIndex = FindExpressionIndexInSentence(sentenca, dateExpr, exprIndex + 1);
                }
            }
            return sentenca;
        }

        /// <summary>
        /// Only = and &lt;&gt; change keyword, to BETWEEN and NOT BETWEEN; the other operators keep
        /// their text because they compare against a single literal.
        /// </summary>
        private static string GetNewOperator(string op, string newOp)
        {
            switch (op)
            {
                case "=":
                    newOp = "BETWEEN";
                    break;

                case "<>":
                    newOp = "NOT BETWEEN";
                    break;
            }
            return newOp;
        }

        /// <summary>
        /// Builds the right-hand side: a start AND end pair for = and &lt;&gt;, the end of the
        /// range for &gt; and &lt;= (so &gt; means after the whole range and &lt;= includes all of
        /// it), and the start for &lt; and &gt;=. Any other operator text, such as an empty string
        /// or =&gt;, goes to SOLRITRAException.Throw with the invalid-operator resource.
        /// </summary>
        private string GetNewExpression(string op, DateTime dtIni, DateTime dtFin, string newExpr)
        {
            switch (op)
            {
                case "=":
                    newExpr = string.Format("{0} AND {1}", GetDateExpression(dtIni), GetDateExpression(dtFin));
                    break;

                case "<>":
                    newExpr = string.Format("{0} AND {1}", GetDateExpression(dtIni), GetDateExpression(dtFin));
                    break;

                case ">":
                case "<=":
                    newExpr = GetDateExpression(dtFin);
                    break;

                case "<":
                case ">=":
                    newExpr = GetDateExpression(dtIni);
                    break;

                default:
                    SOLRITRAException.Throw(Resources.SLibValidOperadorInvalidoExpressaoData);
                    break;
            }
            return newExpr;
        }

        /// <summary>
        /// Splices newExpr over the old expression, shifting both ends by the operator length
        /// change. Example: op = (1 char) became " BETWEEN " (9 chars), so an expression that sat
        /// at 10..17 is now at 18..25, and the kept text starts at 26. Skipped when old and new
        /// expressions match ignoring case.
        /// </summary>
        private static string ReplaceExpression(string sentenca, int exprStartIndex, string op, int expEndIndex, string expr, string newOp, string newExpr)
        {
            if (string.Compare(expr, newExpr, true) != 0)
                sentenca = sentenca.Substring(0, exprStartIndex + (newOp.Length - op.Length)) + newExpr + sentenca.Substring(expEndIndex + (newOp.Length - op.Length) + 1);
            return sentenca;
        }

        /// <summary>
        /// Splices newOp over the op.Length characters that start at opIndex; skipped when both
        /// match ignoring case.
        /// </summary>
        private static string ReplaceOperator(string sentenca, int opIndex, string op, string newOp)
        {
            if (string.Compare(op, newOp, true) != 0)
                sentenca = sentenca.Substring(0, opIndex) + newOp + sentenca.Substring(opIndex + op.Length);
            return sentenca;
        }

        private static string PreventAdjacentOperators(string newOp)
        {
            return " " + newOp + " ";
        }

        /// <summary>
        /// expEnd is inclusive, hence the +1: a start of 4 and an end of 9 give six characters.
        /// </summary>
        private static string GetDateExpressionInSentence(string sentenca, int exprIndex, int expEnd)
        {
            return sentenca.Substring(exprIndex, expEnd - exprIndex + 1);
        }

        /// <summary>
        /// Metodo que retorna o indice de finalização da expressão de data que esta na sentença.
        /// </summary>
        /// <param name="sentenca">
        /// Sentença que contem a expressão.
        /// </param>
        /// <param name="dateExpr">
        /// Expressão que esta na sentenca.
        /// </param>
        /// <param name="exprStartIndex">
        /// Ondide inicia a expressão.
        /// </param>
        /// <returns>
        /// Indice de termino da expressão. O metodo adiciona os caracteres da expressão posterior ao nome 
        /// da expressão de data até encontrar um caractere que não pertence a expressão.
        /// </returns>
        private static int GetDateExpressionEnd(string sentenca, string dateExpr, int exprStartIndex)
        {
            // Example: in A = $(TODAY)+2 AND B the scan starts at the +,
            // GetExpressionEndIfDateExpressionHasOperations stops at the A of AND, and
            // ReturnIndexToEndOfExpression steps back over the blank to the 2.
            var i = exprStartIndex + dateExpr.Length;
            i = GetExpressionEndIfDateExpressionHasOperations(sentenca, i);
            i = ReturnIndexToEndOfExpression(sentenca, i);
            return i;
        }

        /// <summary>
        /// Metodo que verifica se a expressão de data presente na sentença possui operações 
        /// ex: $(TODAY)+2
        /// </summary>
        /// <param name="sentenca">
        /// Sentença que contém a expressão.
        /// </param>
        /// <param name="expEnd">
        /// Índicie onde termina a expressão.
        /// </param>
        /// <returns>
        /// Índice onde a expressão termina, se a expressão tiver operações o índice é atualizado.
        /// </returns>
        private static int GetExpressionEndIfDateExpressionHasOperations(string sentenca, int expEnd)
        {
            // Walks forward over blanks, +, - and digits and returns the first other character,
            // which lies just past the expression. A +, - or digit in the last position counts as
            // an end, so that last index is returned and kept by the caller. When the loop finds
            // nothing, for example when the name closes the sentence, the start index comes back
            // unchanged.
            for (int j = expEnd; j < sentenca.Length; j++)
            {
                var chr = sentenca[j];
                if (IsComplexExpressionEnd(sentenca, j, chr) && !IsBlankChar(chr))
                    return j;
            }
            return expEnd;
        }

        /// <summary>
        /// Metodo que retorna o índice onde termina a expressão. o indice retornado 
        /// não possui espaços em branco ao final, sendo o index de um caractere que pertence a expressão.
        /// </summary>
        /// <param name="sentenca">
        /// Sentença que contém a expressão.
        /// </param>
        /// <param name="currentEndIndex">
        /// Indice de término da expressão.
        /// </param>
        /// <returns>
        /// Período de término da expressão sem espaços em brancos no final da mesma, 
        /// o sistema aceita espaço entre a os parenteses e parametros de uma função fornecidos na expressão.
        /// </returns>
        private static int ReturnIndexToEndOfExpression(string sentenca, int currentEndIndex)
        {
            // The forward scan points at the first character outside the expression, so one step
            // back lands inside it. The step is skipped when the index is already the final
            // character, because that character may belong to the expression, as the 2 does in a
            // sentence ending with +2.
            int expEndIndexWithoutBlankChars = currentEndIndex;
            //o -1 é para evitar que sempre seja adicionado um espaço depois da expressão no length.
            if (expEndIndexWithoutBlankChars != (sentenca.Length - 1))
                expEndIndexWithoutBlankChars = expEndIndexWithoutBlankChars - 1;
            // Steps back over blanks so spaces between the operand and the next word stay outside
            // the replaced text. With A = $(TODAY) AND B the forward scan stops at the A of AND,
            // one step back is the blank, and this loop lands on the closing parenthesis.
            for (int i = expEndIndexWithoutBlankChars; i >= 0; i--)
            {
                if (!IsBlankChar(sentenca[i]))
                    return i;
            }
            // Reached only when every character from the adjusted index down to the start of the
            // sentence is blank.
            return expEndIndexWithoutBlankChars; //Não possui espaços.
        }

        /// <summary>
        /// <para>Não aparece em branco, mas é como elemento 0x32.</para>
        /// <para>Para alguns consultas feitas, a caractere: Chr(0x32) 
        /// aparece no final da sentenca, para impedir que a rotina de expressões de data 
        /// entenda como sendo parte da expressão foi criado este novo teste.</para>
        /// </summary>
        /// <param name="chr">
        /// Caractere que será testado.
        /// </param>
        /// <returns>
        /// True: caso o caractere seja 0x32 ou espaço, newline, etc...
        /// </returns>
        private static bool IsBlankChar(char chr)
        {
            // Only space, carriage return, line feed and tab count as blank here.
            return chr == ' ' || chr == '\r' || chr == '\n' || chr == '\t';
        }

        /// <summary>
        /// Metodo que verifica se o caractere, se for um operador e sendo ele o último da sentença 
        /// a expressão de data não é uma operação e representa apenas negação.
        /// </summary>
        /// <param name="sentenca">
        /// Sentença que esta no fim da expressão.
        /// </param>
        /// <param name="i">
        /// Índice do caractere que esta final.
        /// </param>
        /// <param name="chr">
        /// Caractere que esta no final após a expressão.
        /// </param>
        /// <returns>
        /// True:
        /// Caso o caractere seja um operador que não esta sendo usado para fazer operações de data.
        /// </returns>
        private static bool IsComplexExpressionEnd(string sentenca, int i, char chr)
        {
            // Returns true for any character outside the +, - and numeric set (char.IsNumber), and
            // for one of those only when it sits in the last position, which closes an expression
            // that ends the sentence.
            switch (chr)
            {
                case '+':
                case '-':
                case char c when char.IsNumber(c):
                    return i == (sentenca.Length - 1);
            }
            return true;
        }

        /// <summary>
        /// Scans left from just before the expression, passing over any character, not only blanks,
        /// until the first =, &gt; or &lt; appears, then keeps prepending operator characters; the
        /// first non-operator after that fixes opIndex. Example: in A &gt;= $(TODAY) the blank is
        /// passed, = and then &gt; are prepended giving &gt;=, and the blank before &gt; sets
        /// opIndex to the position of &gt;. With no operator to the left, op is empty and opIndex
        /// stays -1.
        /// </summary>
        private string GetOperatorInformation(string sentenca, int exprIndex, out int opIndex)
        {
            string op = "";
            opIndex = -1;
            for (int i = exprIndex - 1; i >= 0; i--)
            {
                char chr = sentenca[i];
                if (Array.IndexOf(sqlStringOperators, chr) >= 0)
                    op = chr + op;
                else if (!string.IsNullOrEmpty(op))
                {
                    opIndex = i + 1;
                    break;
                }
            }
            return op;
        }

        private static bool ExpressionExistsInSentence(int exprIndex)
        {
            return exprIndex >= 0;
        }

        /// <summary>
        /// Case-insensitive search. A start at or past the end returns -1 directly, which ends the
        /// caller's loop without calling IndexOf.
        /// </summary>
        private static int FindExpressionIndexInSentence(string sentenca, string dateExpr, int startIndex)
        {
            if (startIndex >= sentenca.Length)
                return -1;
            return sentenca.IndexOf(dateExpr, startIndex, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Produces a vendor-specific literal at second precision: convert(datetime2, '...', 120)
        /// on SQL Server, whose style 120 reads yyyy-mm-dd hh:mi:ss, TO_DATE with the matching mask
        /// on Oracle, and a bare quoted string for any other database type. Milliseconds are
        /// dropped.
        /// </summary>
        private string GetDateExpression(DateTime value)
        {
            string res = value.ToString("yyyy-MM-dd HH:mm:ss");
            switch (DBS.DatabaseType)
            {
                case DatabaseType.SqlServer:
                    return string.Format("convert(datetime2, '{0}', 120)", res);
                case DatabaseType.Oracle:
                    return string.Format("TO_DATE('{0}', 'yyyy-mm-dd hh24:mi:ss')", res);
            }
            //Por padrão para representar uma data em string.
            return string.Format("'{0}'", res);
        }

        #endregion Date Expression Processing

        #region ExecSQL Method's

        /// <summary>
        /// Reads the stored query for the key and hands back its connection string and security
        /// provider type; an empty connection string means Execute runs the query on DBS itself.
        /// </summary>
        internal string GetSentencaSQLConnStr(int codColigada, string codAplicacao, string codSentenca, out Type securityProviderType)
        {
            SOLRITRAConsSQLItem consSQL = SOLRITRAConsSQLItem.Get(DBS, codColigada, codAplicacao, codSentenca);
            securityProviderType = consSQL.SecurityProviderType;
            return consSQL.ConnectionString;
        }

        /// <summary>
        /// Reads connection settings from GDBCONNECTION by id and converts the row through
        /// SOLRITRAConsSQLItem.GetConnStrFromDataTable. DBS.SkipParser is set for this statement
        /// and the caller's value is put back in finally, even when the query throws.
        /// </summary>
        public string GetSentencaSQLConnStr(int idDbConnection, out Type securityProviderType)
        {
            const string SQL_SELECT_SECURITY_PROVIDER = @"SELECT SECURITYPROVIDER, DATAPROVIDER, CONNECTIONSTRING
                       FROM GDBCONNECTION (NOLOCK) 
                      WHERE ID = :IDDBCONNECTION";

            bool skipParser = DBS.SkipParser;
            DBS.SkipParser = true;
            try
            {
                {
                    using (DataTable dtSecProvider = DBS.QuerySelect("", SQL_SELECT_SECURITY_PROVIDER, idDbConnection))
                    {
                        return SOLRITRAConsSQLItem.GetConnStrFromDataTable(DBS, dtSecProvider, out securityProviderType);
                    }
                }
            }
            finally
            {
                DBS.SkipParser = skipParser;
            }
        }

        /// <summary>
        /// Metodo que recupera os parametros de uma consulta SQL caso a consulta não possa ser executada,
        /// o mesmo recupera os parametros baseados nos parâmetro R0_1.
        /// </summary>
        /// <param name="codColigada"></param>
        /// <param name="codAplicacao"></param>
        /// <param name="codSentenca"></param>
        /// <param name="getParasTypeFromDB">Traz os tipos do parâmetro de acordo com a DataTable da consulta.</param>
        /// <returns></returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities")]
        public virtual DataTable GetSQLParameters(int codColigada, string codAplicacao, string codSentenca, bool getParasTypeFromDB = true)
        {
            // Returns the parameter rows of the main sentence followed by those of every before
            // procedure and then every after procedure; ParamsToTable relies on this order to map
            // positional values. The table is copied first, so appending rows leaves the item's
            // own table unchanged.
            SOLRITRAConsSQLItem consSQL = SOLRITRAConsSQLItem.Get(DBS, codColigada, codAplicacao, codSentenca);
            DataTable dtParameters = consSQL.GetParameters(DBS, getParasTypeFromDB).Copy();
            foreach (KeyValuePair<StoredProcedures, ParameterItem[]> spBefore in consSQL.GetStoredProceduresBefore(DBS))
            {
                foreach (ParameterItem parameter in spBefore.Value)
                    parameter.AppendDataRowInTable(dtParameters, true);
            }
            foreach (KeyValuePair<StoredProcedures, ParameterItem[]> spAfter in consSQL.GetStoredProceduresAfter(DBS))
            {
                foreach (ParameterItem parameter in spAfter.Value)
                    parameter.AppendDataRowInTable(dtParameters, true);
            }

            return dtParameters;
        }

        /// <summary>
        /// Overload with an empty sentence code; the code only appears in the messages raised when
        /// a filter cannot be applied.
        /// </summary>
        private DataTable ApplyUserFilterAndFieldSecurity(DataTable table, int codColigada, string codAplicacao, string codUsuario, Type securityProvider, bool skipSecurity, bool skipSecurityColumns)
        {
            return ApplyUserFilterAndFieldSecurity(table, codColigada, codAplicacao, codUsuario, securityProvider, skipSecurity, skipSecurityColumns, "");
        }

        /// <summary>
        /// Applies security to a result in a fixed order. It returns untouched when
        /// DBS.SkipControlColumns is set or the Usasegconssql parameter is off; otherwise, unless
        /// skipSecurity, it adds coligada, user and profile row filters to DefaultView.RowFilter
        /// for each origin table, then, unless skipSecurityColumns, removes columns through
        /// ApplyFieldsSecurity. A null provider falls back to SOLRITRASecurityUtilsMod.
        /// </summary>
        private DataTable ApplyUserFilterAndFieldSecurity(DataTable table, int codColigada, string codAplicacao, string codUsuario, Type securityProvider, bool skipSecurity, bool skipSecurityColumns, string codSentenca)
        {
            if(DBS.SkipControlColumns)
                return table;

            if (securityProvider == null)
                securityProvider = typeof(SOLRITRASecurityUtilsMod);
            // Origin tables are read before ApplyFieldsSecurity can remove columns, since a
            // removed column takes its Origin property with it.
            var originTables = GetOriginTables(table);

            if (!IsSecurityEnabled())
                return table;

            var skipParser = DBS.SkipParser;
            // SkipParser stays on while the filter steps run and is restored in finally; queries
            // they send through ExecSQL(sql, connStr) still switch it off for themselves.
            DBS.SkipParser = true;
            try
            {
                if (!skipSecurity)
                {
                    // Runs once per distinct origin table from GetOriginTables; a result with no
                    // dotted Origin property gets no row filter at all.
                    foreach (var tableName in originTables)
                    {
                        ApplyColigadaFilterSecurity(table, codUsuario);
                        ApplyUserFilterSecurity(table, codColigada, codAplicacao, codUsuario, tableName, codSentenca);
                        ApplyProfileFilterSecurity(table, codColigada, codAplicacao, codUsuario, tableName, codSentenca);
                    }
                }
                if (!skipSecurityColumns)
                    ApplyFieldsSecurity(table, codColigada, codUsuario, securityProvider);
            }
            finally
            {
                DBS.SkipParser = skipParser;
            }

            // A non-empty RowFilter is made real by copying the visible rows into a new table, so
            // callers receive only the rows that passed; with no filter the original table is
            // returned.
            if (!string.IsNullOrEmpty(table.DefaultView.RowFilter))
                table = table.DefaultView.ToTable();
            return table;
        }

        /// <summary>
        /// Aplica a securança de coligada. Usasegcodcoligadaconssql if sim, ele irá deletar as colunas da consutla cujas colunas CODCOLIGADA não estejam presentes na GPERMIS.
        /// </summary>
        /// <param name="table">DataTable da consuta.</param>
        /// <param name="codUsuario">Códigousuário atual.</param>
        private void ApplyColigadaFilterSecurity(DataTable table, string codUsuario)
        {
            // Adds a coligada row filter when the Usasegcodcoligadaconssql parameter is on and the
            // result has a column whose $SecField extended property is CODCOLIGADA (compared
            // upper-cased) and which is not flagged to ignore security; the first such column is
            // used.
            if (!IsSecurityColigadaEnabled()) return;

            bool contemSegCodColigada = false;
            string nomeColuna = string.Empty;
            string sql;
            DataTable permisTable;
            string codColigada;

            //Varre as colunas e valida se existe uma coluna CODCOLIGADA com a flag $SecurityField preenchida.
            foreach (DataColumn col in table.Columns)
            {
                // The ?. makes a column without the property compare as null, so it never matches.
                if (col.ExtendedProperties["$SecField"]?.ToString().ToUpper() == "CODCOLIGADA" &&
                    !SOLRITRAConvert.ToBoolean(col.GetProps(ColProps.SecurityIgnoringColumn)))
                {
                    contemSegCodColigada = true;
                    nomeColuna = col.ColumnName;
                    break;
                }
            }

            if (!contemSegCodColigada)
                return;

            // DataView filter syntax needs brackets around a column name with a space, so COD
            // COLIGADA becomes [COD COLIGADA].
            if (nomeColuna.Contains(" "))
                nomeColuna = "[" + nomeColuna + "]";

            //Busca codColigada do usuario.
            sql = "SELECT DISTINCT CODCOLIGADA FROM GPERMIS(NOLOCK) WHERE CODUSUARIO = :CODUSUARIO";
            // Distinct coligadas the user has rows for in GPERMIS, sent through the full ExecSQL
            // rewriting path.
            permisTable = ExecSQL(sql, new object[] { codUsuario });
            // Builds a quoted IN list that starts with '0': rows 1 and 5 give '0','1','5' after
            // the closing quote is added, and a user with no rows gets '0' only.
            codColigada = "'0";
            foreach (DataRow Linha in permisTable.Rows)
                codColigada += "','" + SOLRITRAConvert.ToString(Linha[0]);
            codColigada = codColigada + "'";

            //Aplica o filtro na query.
            table.DefaultView.RowFilter = string.Format("({0}{1}{2})"
                , table.DefaultView.RowFilter
                , string.IsNullOrEmpty(table.DefaultView.RowFilter) ? "" : " )AND( "
                , nomeColuna + " IN (" + codColigada + ") OR " + nomeColuna + " IS NULL");
        }

        /// <summary>
        /// Lets the provider mark columns, then removes every column whose KeepColumn property is
        /// not true; that property must hold a bool on each column, since it is unboxed directly.
        /// The default provider is created as a module, others through their parameterless
        /// constructor, and each must implement IRMSSecurityProvider or the cast fails.
        /// </summary>
        private void ApplyFieldsSecurity(DataTable table, int codColigada, string codUsuario, Type securityProvider)
        {
            var fieldToRemove = new List<DataColumn>();
            object securityProviderObj;
            if (securityProvider == typeof(SOLRITRASecurityUtilsMod)) securityProviderObj = this.CreateModule<SOLRITRASecurityUtilsMod>();
            else securityProviderObj = Activator.CreateInstance(securityProvider);
            ((IRMSSecurityProvider)securityProviderObj).ApplySecurity(table, codColigada, codUsuario);
            foreach (DataColumn col in table.Columns)
                if (!(bool)((object)col.GetProps(ColProps.KeepColumn))) fieldToRemove.Add(col);
            // Columns are collected first and removed afterwards, because removing from the
            // collection while enumerating it would break the enumeration.
            foreach (DataColumn col in fieldToRemove)
                table.Columns.Remove(col);
        }

        /// <summary>
        /// Adds one row filter per profile filter item for the given origin table. Items join the
        /// current RowFilter with )AND( or )OR( depending on the
        /// ConcatProfileFilterWithAndOnConsSQL system parameter, and that join also applies against
        /// the coligada and user filters already in place. The RunSqlWithoutProfileFilterOnSystems
        /// parameter, false when missing, is passed on to GetProfileFilterItem.
        /// </summary>
        private void ApplyProfileFilterSecurity(DataTable table, int codColigada, string codAplicacao, string codUsuario, string tableName, string codSentenca)
        {
            var systemParameterAplyFilter = SOLRITRASystemParameter<Boolean>.GetCachedParameter(SystemParameters.RunSqlWithoutProfileFilterOnSystems);
            var ReturnProfileFilterWithLinesFilteredOut = systemParameterAplyFilter != null && systemParameterAplyFilter.Value;
            List<SOLRITRAFilterItem> profileFilter = SOLRITRAUserFilter.GetProfileFilterItem(DBS, codColigada, codAplicacao, codUsuario, table, tableName, null, ReturnProfileFilterWithLinesFilteredOut);

            if (profileFilter != null)
            {
                string returnOperator;
                if (ConcatProfileFilterWithAnd()) returnOperator = " )AND( ";
                else returnOperator = " )OR( ";

                foreach (var filtro in profileFilter)
                {
                    if (filtro is null)
                        continue;//Ignora o registro pois não consta permissão para o mesmo.

                    var applyFilter = true;
                    // Collects the field names that could not be matched, each followed by a
                    // comma, for the error message.
                    var badFields = string.Empty;
                    var hasNoLockException = false;
                    var replaceQueryStatement = false;
                    var replacedQueryStatements = new Dictionary<string, string>();

                    // Every expression of the item is checked: join expressions have their
                    // subquery run and remembered for substitution, and any expression whose field
                    // is not a column of this table's result disables the whole item.
                    foreach (SOLRITRAFilterExpression exp in filtro.Expression)
                    {
                        if (exp.Operator == SOLRITRAExpressionOperator.InnerJoin || exp.Operator == SOLRITRAExpressionOperator.LeftJoin)
                        {
                            var parameters = new List<object>();
                            var resultReplaceQueryStatement = string.Empty;
                            try
                            {
                                exp.GetDisplayExpression(); //chama a rotina para destrinchar a expressao. Ao fazer isso o valor de CODAPLICACAO e CODCOLIGADA esta alterado. Caso modifique algo aqui, é necessário chamar a rotina anterior exp.GetDisplayExpression();
                                var queryStatement = exp.QueryStatement;
                                // Only statements containing $ go through ContextVarResolver,
                                // which strips the $ from $CODCOLIGADA, $CODUSUARIO and
                                // $CODSISTEMA and collects their values for positional binding.
                                if (queryStatement.Contains("$"))
                                    queryStatement = ContextVarResolver(queryStatement, parameters, codAplicacao);
                                // The subquery goes through ExecSQL(sql, connStr), so it gets the
                                // same date-expression, quote and parameter rewriting as a user
                                // query.
                                var resultQueryStatement = ExecSQL(queryStatement, parameters.ToArray());
                                foreach (DataRow row in resultQueryStatement.Rows)
                                    resultReplaceQueryStatement += (resultReplaceQueryStatement != string.Empty ? "'," : "") + "'" + SOLRITRAConvert.ToString(row[0]);
                            }
                            catch
                            {
                                throw; // a subconsulta do filtro que falha é erro: sem ela o filtro não se aplica e viriam linhas que o perfil não pode ver
                            }
                            resultReplaceQueryStatement += resultReplaceQueryStatement != string.Empty ? "'" : "''";
                            // Dictionary.Add throws ArgumentException if two join expressions in
                            // one item share the same statement text.
                            replacedQueryStatements.Add(exp.QueryStatement, resultReplaceQueryStatement);
                            replaceQueryStatement = true;
                        }

                        // The check runs first and, on a match, rewrites exp.FieldName to the
                        // result's column name; only then is the name's length tested, so an
                        // expression with an empty field never disables the item.
                        if (!CheckForFilteredFieldInsideColumnSecField(table, tableName, exp) && exp.FieldName.Length > 0)
                        {
                            //Nâo da pra aplicar segurança => aborta
                            applyFilter = false;
                            badFields += exp.FieldName + ",";
                        }
                    }

                    if (applyFilter)
                    {
                        // GetDataSetExpression is called after the field names were rewritten, so
                        // the expression refers to DataTable column names.
                        String filter = filtro.Expression.GetDataSetExpression();
                        if (replaceQueryStatement)
                        {
                            // Each subquery text is replaced wherever it appears by its quoted
                            // list, so a field tested against the subquery ends up tested against
                            // 'X','Y'.
                            foreach (var replacedQry in replacedQueryStatements)
                                filter = filter.Replace(replacedQry.Key, replacedQry.Value);
                        }

                        // DataView filter expressions have no BETWEEN operator, so a filter
                        // containing it is refused with SLibErrorInvalidOperator instead of being
                        // applied.
                        if (filter.ToUpper().Contains(" BETWEEN "))
                            throw new SOLRITRAApplicationException(Resources.SLibErrorInvalidOperator);

                        if (!hasNoLockException)
                            table.DefaultView.RowFilter = string.Format("({0}{1}{2})"
                            , table.DefaultView.RowFilter
                            , string.IsNullOrEmpty(table.DefaultView.RowFilter) ? "" : returnOperator
                            , filter);
                    }
                    else if (WarnUserIfUnableToApplySecurity())
                    {
                        // An item that cannot be applied is skipped silently unless the
                        // Usabloqsegconssql parameter asks for an error. badFields is never empty
                        // on this branch, because disabling the item also appends a field, and
                        // Substring drops its trailing comma.
                        throw new SOLRITRAApplicationException(string.Format(Resources.SLibCaptionProfileFilterError
                            , codSentenca
                            , tableName
                            , badFields.Substring(0, badFields.Length - 1)));
                    }
                }
            }
        }

        /// <summary>
        /// Looks for a column whose OriginName equals the filter's table and whose
        /// OriginalColumnName equals the filter field, both exact and case-sensitive, and that is
        /// not flagged to ignore security. On a match it renames exp.FieldName to the column's name
        /// in the result, so a field NOME exposed under the alias CLIENTE is filtered as CLIENTE.
        /// </summary>
        private bool CheckForFilteredFieldInsideColumnSecField(DataTable table, string tableName, SOLRITRAFilterExpression exp)
        {
            foreach (DataColumn col in table.Columns)
            {
                string fieldName = SOLRITRAConvert.ToString(col.GetProps(ColProps.OriginalColumnName));
                if (SOLRITRAConvert.ToString(col.GetProps(ColProps.OriginName)) == tableName && fieldName == exp.FieldName && !SOLRITRAConvert.ToBoolean(col.GetProps(ColProps.SecurityIgnoringColumn)))
                {
                    exp.FieldName = col.ColumnName;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same flow as ApplyProfileFilterSecurity for the user's single filter item, always joined
        /// with )AND(; a null item means the user has no filter.
        /// </summary>
        private void ApplyUserFilterSecurity(DataTable table, int codColigada, string codAplicacao, string codUsuario, string tableName, string codSentenca)
        {
            var filtro = SOLRITRAUserFilter.GetFilterItem(DBS, codColigada, codAplicacao, codUsuario, table, tableName, null);

            if (filtro != null)
            {
                var applyFilter = true;
                var badFields = string.Empty;
                var hasNoLockException = false;
                var replaceQueryStatement = false;
                var replacedQueryStatements = new Dictionary<string, string>();

                foreach (SOLRITRAFilterExpression exp in filtro.Expression)
                {
                    if (exp.Operator == SOLRITRAExpressionOperator.InnerJoin || exp.Operator == SOLRITRAExpressionOperator.LeftJoin)
                    {
                        var parameters = new List<object>();
                        var resultReplaceQueryStatement = string.Empty;
                        try
                        {
                            exp.GetDisplayExpression(); //chama a rotina para destrinchar a expressao.
                            var queryStatement = exp.QueryStatement;
                            if (queryStatement.Contains("$"))
                                queryStatement = ContextVarResolver(queryStatement, parameters, codAplicacao);
                            var resultQueryStatement = ExecSQL(queryStatement, parameters.ToArray());
                            foreach (DataRow row in resultQueryStatement.Rows)
                                resultReplaceQueryStatement += (resultReplaceQueryStatement != string.Empty ? "'," : "") + "'" + SOLRITRAConvert.ToString(row[0]);
                        }
                        catch
                        {
                            throw; // a subconsulta do filtro que falha é erro: sem ela o filtro não se aplica e viriam linhas que o usuário não pode ver
                        }
                        resultReplaceQueryStatement += resultReplaceQueryStatement != string.Empty ? "'" : "''";
                        replacedQueryStatements.Add(exp.QueryStatement, resultReplaceQueryStatement);
                        replaceQueryStatement = true;
                    }

                    // IsNullOrEmpty is used here, so a null or empty field name does not disable
                    // the filter.
                    if (!CheckForFilteredFieldInsideColumnSecField(table, tableName, exp) && !string.IsNullOrEmpty(exp.FieldName))
                    {
                        //Nâo da pra aplicar segurança => aborta
                        applyFilter = false;
                        badFields += exp.FieldName + ",";
                    }
                }

                if (applyFilter)
                {
                    String filter = filtro.Expression.GetDataSetExpression();
                    if (replaceQueryStatement)
                    {
                        foreach (var replacedQry in replacedQueryStatements)
                            filter = filter.Replace(replacedQry.Key, replacedQry.Value);
                    }

                    if (filter.ToUpper().Contains(" BETWEEN "))
                        throw new SOLRITRAApplicationException(Resources.SLibErrorInvalidOperator);

                    if (!hasNoLockException)
                    {
                        // Joined to the current filter with )AND(, so the user filter narrows
                        // whatever the coligada step left.
                        var resultFilter = string.Format("({0}{1}{2})"
                            , table.DefaultView.RowFilter
                            , string.IsNullOrEmpty(table.DefaultView.RowFilter) ? "" : " )AND( "
                            , filter);
                        // Field names with spaces are bracketed for DataView syntax, e.g. NOME
                        // PESSOA becomes [NOME PESSOA], but only while the combined filter
                        // contains no bracket at all.
                        foreach (SOLRITRAFilterExpression fltrExp in filtro.Expression)
                        {
                            if (fltrExp.FieldName.Contains(" ") && !fltrExp.FieldName.Contains("[") && !fltrExp.FieldName.Contains("]")
                                && !resultFilter.Contains("[") && !resultFilter.Contains("]"))
                            {
                                resultFilter = resultFilter.Replace(fltrExp.FieldName, "[" + fltrExp.FieldName + "]");
                            }
                        }
                        table.DefaultView.RowFilter = resultFilter;
                    }
                }
                else if (WarnUserIfUnableToApplySecurity())
                {
                    throw new SOLRITRAApplicationException(string.Format(Resources.SLibCaptionUserFilterError
                        , codSentenca
                        , tableName
                        , badFields.Substring(0, badFields.Length - 1)));
                }
            }
        }

        /// <summary>
        /// Context values come from the current principal, which must be a ClaimsPrincipal for the
        /// user name; $CODSISTEMA takes the system code of the running query.
        /// </summary>
        private void GetValidContextVars(Dictionary<string, dynamic> contextVars, string codAplicacao)
        {
            contextVars.Add("$CODCOLIGADA", SOLRITRAContextManager.Principal.CodColigada);
            contextVars.Add("$CODUSUARIO", ((ClaimsPrincipal)SOLRITRAContextManager.Principal).Identity.Name);
            contextVars.Add("$CODSISTEMA", codAplicacao);
        }

        /// <summary>
        /// Resolve as variáveis de contexto sendo elas: 
        ///  $CODCOLIGADA, $CODUSUARIO e $CODSISTEMA.
        /// </summary>
        /// <param name="query">Query que vai ser alterada.</param>
        /// <param name="parameters">Parametros da query.</param>
        /// <param name="codAplicacao">Código do sistema da execução da consulta.</param>
        /// <returns>Query do como alterada.</returns>
        private string ContextVarResolver(string query, List<dynamic> parameters, string codAplicacao)
        {
            var contextVars = new Dictionary<string, dynamic>();
            int index = 0;
            int currentIndex = 0;
            string currentVar = string.Empty;
            dynamic currentVarValue = null;

            GetValidContextVars(contextVars, codAplicacao);

            //Encontra as variáveis.
            while (query.Contains("$") && index >= 0)
            {
                foreach (KeyValuePair<string, dynamic> var in contextVars)
                {
                    // IndexOf on the upper-cased query makes the match case-insensitive, since the
                    // keys are upper-case.
                    currentIndex = query.ToUpper().IndexOf(var.Key);
                    // index 0 means nothing has been picked yet; a later candidate replaces the
                    // pick only when it appears earlier in the text.
                    if (((index == 0 && currentIndex > index) || (currentIndex > 0 && currentIndex < index)))
                    {
                        index = currentIndex;
                        currentVar = var.Key;
                        currentVarValue = var.Value;
                    }
                }
                if (index > 0)//Achou alguma variável
                {
                    //Substitui (Ciente de outras expressões regulares então faço deste modo pois na técnica antiga dava problema).
                    query = Regex.Replace(query, @"\" + currentVar, currentVar.Remove(0, 1) ?? "", RegexOptions.IgnoreCase);
                    parameters.Add(currentVarValue);
                    index = 0;
                }
                else
                    index = -1;
            }
            return query;
        }

        /// <summary>
        /// Collects distinct table names from each column's Origin property, taking the text before
        /// the first dot, so TABELA.CAMPO gives TABELA; an Origin without a dot adds nothing.
        /// </summary>
        private List<string> GetOriginTables(DataTable table)
        {
            List<string> originTables = new List<string>();
            foreach (DataColumn col in table.Columns)
            {
                // Convert.ToString turns a missing property into an empty string, which has no
                // dot.
                string origin = Convert.ToString(col.GetProps(ColProps.Origin));
                if (origin.Contains("."))
                {
                    origin = origin.Substring(0, origin.IndexOf('.'));
                    if (!originTables.Contains(origin))
                    {
                        originTables.Add(origin);
                    }
                }
            }
            return originTables;
        }

        /// <summary>
        /// Metodo para verificar se a aplicação deve lançar uma exceção caso a segurança da consulta
        /// por tabela falhe.
        /// </summary>
        /// <returns>true: caso deva emitir um erro ou false caso deva mostrar uma caption na tela</returns>
        private bool WarnUserIfUnableToApplySecurity()
        {
            using (var GPARAMMOD = this.CreateModule<IGParamsModule>("GParamsModule"))
            {
                var gParams = GPARAMMOD.CachedGParams;
                return gParams.Usabloqsegconssql == 1;
            }
        }

        /// <summary>
        /// Master switch: when off, ApplyUserFilterAndFieldSecurity returns the result without row
        /// filters or column removal.
        /// </summary>
        private bool IsSecurityEnabled()
        {
            using (var GPARAMMOD = this.CreateModule<IGParamsModule>("GParamsModule"))
            {
                var gParams = GPARAMMOD.CachedGParams;
                return gParams.Usasegconssql == 1;
            }
        }

        /// <summary>
        /// Enables the coligada filter that ApplyColigadaFilterSecurity builds from GPERMIS.
        /// </summary>
        private bool IsSecurityColigadaEnabled()
        {
            using (var GPARAMMOD = this.CreateModule<IGParamsModule>("GParamsModule"))
            {
                var gParams = GPARAMMOD.CachedGParams;
                return gParams.Usasegcodcoligadaconssql == 1;
            }
        }

        public virtual DataTable ExecSQL(string sql, int coligada, string sistema, string codUsuario, params object[] parameters)
        {
            // Ad-hoc SQL with security on and the default provider.
            return ExecSQL(sql, coligada, sistema, codUsuario, false, typeof(SOLRITRASecurityUtilsMod), parameters);
        }

        /// <summary>
        /// Runs ad-hoc SQL, not a stored query, with DBS.SkipSecurity set to skipSecurity for the
        /// duration and restored in finally. Without skipSecurity, the default provider gets the
        /// full filter and column pass, while any other provider only gets its ApplySecurity call
        /// and no KeepColumn removal. The time spent is stored in the ##ExecSqlServerSecurity
        /// extended property as a TimeSpan string.
        /// </summary>
        public virtual DataTable ExecSQL(string sql, int coligada, string sistema, string codUsuario, bool skipSecurity, Type securityProviderType, params object[] parameters)
        {
            bool oldValue = DBS.SkipSecurity;

            try
            {
                DBS.SkipSecurity = skipSecurity;
                DataTable table = null;

                table = ExecSQL(sql, parameters);

                if (!skipSecurity)
                {
                    DateTime t = DateTime.Now;
                    if (securityProviderType == typeof(SOLRITRASecurityUtilsMod))
                        table = ApplyUserFilterAndFieldSecurity(table, coligada, sistema, codUsuario, securityProviderType, skipSecurity, DBS.SkipSecurityCollumns);//Remove as colunas do DataTable relacionadas ao codColigada caso o mesmo não esteja vinculado a segurança.
                    else
                    {
                        // Activator needs a parameterless constructor, and as yields null for a
                        // type that does not implement IRMSSecurityProvider.
                        IRMSSecurityProvider provider = Activator.CreateInstance(securityProviderType) as IRMSSecurityProvider;
                        provider.ApplySecurity(table, coligada, codUsuario);
                    }
                    table.AddExtendedProperty("##ExecSqlServerSecurity", (DateTime.Now - t).ToString());
                }

                return table;
            }
            finally
            {
                DBS.SkipSecurity = oldValue;
            }
        }

        /// <summary>
        /// Runs a stored query with positional values: ParamsToTable puts value i on parameter row
        /// i, and the skip flags come from DBS. A null or empty user code is replaced by the
        /// current principal's name inside ExecSQL(ConsSQLExecArgs).
        /// </summary>
        public virtual DataTable ExecSQL(int coligada, string sistema, string codSentenca, string codUsuario, params object[] parameters)
        {
            // TrimEnd then TrimStart strips surrounding whitespace from the key, the same as Trim.
            codSentenca = codSentenca.TrimEnd().TrimStart();

            DataTable table = null;
            DataTable parametros = ParamsToTable(coligada, sistema, codSentenca, parameters);
            table = ExecSQL(new ConsSQLExecArgs()
            {
                CodColigada = coligada,
                CodSistema = sistema,
                CodSentenca = codSentenca,
                SkipSecurity = DBS.SkipSecurity,
                SkipSecurityColumns = DBS.SkipSecurityCollumns,
                Parameters = parametros,
                CodUsuario = codUsuario
            });
            
            return table;
        }

        /// <summary>
        /// Runs a stored query with Nome=Valor parameters. A coligada of 0 may be replaced by a
        /// CODCOLIGADA entry in context; that value is written to the principal's CodColigada and
        /// used for the permission check. The query itself runs with the coligada passed in, and
        /// when the context coligada is 0 the result is filtered once per coligada the user may
        /// access.
        /// </summary>
        public virtual DataTable ExecSQLWithParamsNameValue(int coligada, string sistema, string codSentenca, string codUsuario, string context, params object[] parameters)
        {
            codSentenca = codSentenca.TrimEnd().TrimStart();
            var codColigada = GetColigadaContext(coligada, context);
            SOLRITRAContextManager.Principal.CodColigada = codColigada;
            CheckSecurityExecConsSql(codColigada, coligada, sistema, codSentenca, codUsuario);
            DataTable parametros = ParamsToTableWithNameValue(parameters);
            DataTable table = ExecSQL(new ConsSQLExecArgs()
            {
                CodColigada = coligada,
                CodSistema = sistema,
                CodSentenca = codSentenca,
                SkipSecurity = DBS.SkipSecurity,
                SkipSecurityColumns = DBS.SkipSecurityCollumns,
                Parameters = parametros,
                CodUsuario = codUsuario
            });
            // Only the context coligada decides this, so a call with coligada 0 and no context
            // also takes this path.
            if (codColigada == 0)
                table = ApplySecurityForAllowedColigadas(table, sistema, codUsuario, codSentenca);

            return table;
        }

        /// <summary>
        /// Reapplies filter and column security for each coligada returned by GetAllowedColigadas,
        /// with both skip flags off. Each pass works on the table left by the previous one, so the
        /// filters narrow the rows cumulatively; with no allowed coligada the table comes back as
        /// given.
        /// </summary>
        private DataTable ApplySecurityForAllowedColigadas(DataTable dtResultConsSql, string codSistema, string codUsuario, string codSentenca)
        {
            using (var apiServer = SOLRITRABroker.CreateServer<IRMSApiServer>("SOLRITRAApiServer"))
            {
                var allowedColigadas = apiServer.GetAllowedColigadas(0, codUsuario);
                if (allowedColigadas.Any())
                {
                    foreach (var codColigada in allowedColigadas)
                    {
                        dtResultConsSql = ApplyUserFilterAndFieldSecurity(dtResultConsSql, codColigada, codSistema, codUsuario, typeof(SOLRITRASecurityUtilsMod), false, false, codSentenca);
                    }
                }
            }

            return dtResultConsSql;
        }

        /// <summary>
        /// Checks the generic permission for the context coligada, then reads the GCONSSQL row for
        /// the key through the GlbConsSqlData server. No row leads to one of two not-found messages
        /// depending on whether the context coligada is above 0; with context 0 the row also passes
        /// through the allowed-coligada security, and an empty result is reported as not
        /// executable. A null data set skips these checks.
        /// </summary>
        private void CheckSecurityExecConsSql(int coligadaContexto, int codColigadaSentenca, string codSistema, string codSentenca, string codUsuario)//Pegar GCONSSQL.SEGCODCOLIGADA, GCONSSQL.SEGAPLICACAO, GCONSSQL.SEGURANCA, GCONSSQL.SEGCODUSUARIO
        {
            var solritraSecurity = SOLRITRASecurity.Factory(coligadaContexto, codUsuario, 800000014, codSistema, 0);
            solritraSecurity.CheckPermission();
            using (var dsData = SOLRITRABroker.CreateServer<IRMSDataServer>("GlbConsSqlData"))
            {
                // The filter's placeholders bind positionally to the coligada as text, the system
                // code and the sentence code.
                var dataSet = dsData.ReadView(new SOLRITRAContext()
                 {
                     CodColigada = coligadaContexto,
                     CodSistema = codSistema,
                     CodUsuario = codUsuario
                 }, new object[] { "GCONSSQL.CODCOLIGADA = :CODCOLIGADA AND GCONSSQL.APLICACAO = :CODSISTEMA AND GCONSSQL.CODSENTENCA = :CODSENTENCA", codColigadaSentenca.ToString(), codSistema, codSentenca }
                     , null);
                if (dataSet != null)
                {
                    var dt = dataSet.Tables[0];
                    if (dt.Rows.Count < 1 && coligadaContexto > 0)
                        SOLRITRAException.Throw(string.Format(Resources.S_buConsultaSQLNaoPodeSerExecutadaOuNaoEncontrada, codColigadaSentenca, codSistema, codSentenca));
                    else if (dt.Rows.Count < 1 && !(coligadaContexto > 0))
                        SOLRITRAException.Throw(string.Format(Resources.S_buNaoFoiPossivelEncontrarConsultaSQL, codColigadaSentenca, codSistema, codSentenca));
                    if (coligadaContexto == 0)
                        dt = ApplySecurityForAllowedColigadas(dt, codSistema, codUsuario, codSentenca);
                    if (dt.Rows.Count < 1)
                    {
                        SOLRITRAException.Throw(Resources.S_buConsultaSQLNaoPodeSerExecutada);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the coligada from a ;-separated key=value context only when the caller passed 0;
        /// the first entry whose upper-cased text contains CODCOLIGADA wins, so
        /// CODSISTEMA=G;CODCOLIGADA=3 gives 3. Any exception while reading it, such as an entry
        /// with no =, becomes SOLRITRAValidateException; a non-zero codColigada is returned without
        /// reading context.
        /// </summary>
        private int GetColigadaContext(int codColigada, string context)
        {
            try
            {
                if (codColigada == 0 && !string.IsNullOrEmpty(context))
                {
                    var contexts = context.Split(';');
                    foreach (var item in contexts)
                    {
                        if (item.ToUpper().Contains("CODCOLIGADA"))
                        {
                            var keyValue = item.Split('=');
                            // Only the part right after the first = is read, so CODCOLIGADA=3=4
                            // gives 3.
                            return SOLRITRAConvert.ToInt32(keyValue[1]);
                        }
                    }
                }
                return codColigada;
            }
            catch
            {
                throw new SOLRITRAValidateException(Resources.S_buFavorConferirContextoInformadoPoisMesmo);
            }
        }

        public virtual DataTable ExecSQL(int coligada, string sistema, string codSentenca, string codUsuario, string filter, object[] parameters)
        {
            codSentenca = codSentenca.TrimEnd().TrimStart();
            DataTable table = null;
            DataTable parametros = ParamsToTable(coligada, sistema, codSentenca, parameters);
            table = ExecSQL(new ConsSQLExecArgs()
            {
                CodColigada = coligada,
                CodSistema = sistema,
                CodSentenca = codSentenca,
                SkipSecurity = DBS.SkipSecurity,
                SkipSecurityColumns = DBS.SkipSecurityCollumns,
                Parameters = parametros,
                Filter = filter,
                CodUsuario = codUsuario
            });
            return table;
        }

        /// <summary>
        /// Internal shortcut that targets DBS, since a null connection string selects it.
        /// </summary>
        internal DataTable ExecSQL(string sql, params object[] parameters)
        {
            return ExecSQL(sql, null, parameters);
        }

        /// <summary>
        /// Prepares and runs SQL. The text is rewritten in a fixed order: dotted parameter names,
        /// date expressions, double quotes (main database only) and, for Oracle with Devart, TRUNC
        /// inside TO_DATE. On DBS the query runs with the parser and upper-casing not skipped; on
        /// an external connection both are skipped on a temporary clone that is disposed
        /// afterwards.
        /// </summary>
        public virtual DataTable ExecSQL(string sql, string connStr, params object[] parameters)
        {
            DateTime prepareTime = DateTime.Now;

            sql = FixParamNames(sql, DBS.ProviderType);
            sql = InternalProcessDateExpressions(sql);

            // Quote conversion is left out for external connections, so their double quotes stay
            // as written.
            if (!IsExternalDatabase(connStr))
            {
                StringBuilder builder = ParseAspas(sql);
                sql = builder.ToString();
            }
            
            sql = IncludeTRUNCClauseOnTO_DATEExpressions(sql);

            var resultData = new DataTable();

            if (string.IsNullOrEmpty(connStr))
            {
                var skipSchemaFromProvider = DBS.SkipSchemaFromProvider;
                // Schema reading from the provider is skipped only for Oracle without Devart; the
                // previous value returns in finally.
                DBS.SkipSchemaFromProvider = DBS.IsOracle && !DbServices.UseDevart;

                if (DBS.IsOracle)
                {
                    // Remove who quotes (":") from parameters names in the SQL.
                    // Oracle doesn't use this quotes.
                    foreach (var contextVar in SOLRITRAContextVarResolver.GetVarList())
                        sql = sql.Replace(":" + contextVar, ":" + contextVar.Remove(0, 1));
                }

                bool skipUpperCase = DBS.SkipUpperCase;
                bool skipParser = DBS.SkipParser;
                DBS.SkipUpperCase = false;
                DBS.SkipParser = false;
                DateTime baseTime = DateTime.Now;
                try
                {
                    // Reads run under ReadUncommitted unless the instance was told isolation is
                    // already handled; finally switches back to ReadCommitted, not to whatever
                    // level was active before.
                    if (!DbServicesIsReadCommittedAlready)
                        DBS.ChangeIsolationLevel(RMSDBIsolationLevel.ReadUncommited);
                    // Values bind positionally in array order, which BindParameters arranges to
                    // match the sentence.
                    resultData = DBS.QuerySelect("Resultado", sql, parameters);
                    // ##ExecSqlServerPrepare2 holds the time from entry to the start of the query,
                    // ##ExecSqlServerSelectDbOnly the time the query itself took, both as TimeSpan
                    // strings.
                    resultData.AddExtendedProperty("##ExecSqlServerPrepare2", (baseTime - prepareTime).ToString());
                    resultData.AddExtendedProperty("##ExecSqlServerSelectDbOnly", (DateTime.Now - baseTime).ToString());
                    SOLRITRADataUtils.SetDateTimeFormatTable(resultData);
                    return resultData;
                }
                catch (OverflowException)
                {
                    // An OverflowException raised by the query is replaced by a plain Exception
                    // carrying the SLibErrorOverflowException message, without the original as
                    // inner exception.
                    throw new Exception(Resources.SLibErrorOverflowException);
                }
                finally
                {
                    if (!DbServicesIsReadCommittedAlready)
                        DBS.ChangeIsolationLevel(RMSDBIsolationLevel.ReadCommited);
                    DBS.SkipParser = skipParser;
                    DBS.SkipUpperCase = skipUpperCase;
                    DBS.SkipSchemaFromProvider = skipSchemaFromProvider;
                }
            }
            // GetCustomDBSFromConnectionString opens a connection on a clone each time; using
            // disposes it once the result is read.
            using (IDbServices DBTemp = GetCustomDBSFromConnectionString(DBS, connStr, DbServicesIsReadCommittedAlready))
            {
                // The external clone skips DBS's parser and upper-casing, so its SQL is sent with
                // the casing and parameter syntax left by the rewrites above.
                DBTemp.SkipParser = true;
                DBTemp.SkipUpperCase = true;
                resultData = DBTemp.QuerySelect("Resultado", sql, parameters);
                SOLRITRADataUtils.SetDateTimeFormatTable(resultData);
                return resultData;
            }
        }

        private string InternalProcessDateExpressions(string sql)
        {
            // Null or empty SQL is returned as is, so ProcessDateExpressions never sees it.
            return !string.IsNullOrEmpty(sql) ? ProcessDateExpressions(sql) : sql;
        }

        /// <summary>
        /// With Oracle and Devart only, wraps a lone date parameter inside TO_DATE in TRUNC:
        /// TO_DATE(:DATA_D) becomes TO_DATE(TRUNC(:DATA_D)). The argument must be exactly one name
        /// starting with : and ending in _D, with no blanks; a call whose argument holds a nested
        /// parenthesis is left alone. The replacement uses the casing found in the text and changes
        /// every identical occurrence at once.
        /// </summary>
        private string IncludeTRUNCClauseOnTO_DATEExpressions(string sql)
        {
            var toDateString = "TO_DATE";
            // The upper-cased Contains check only gates the scan; the scan itself tests each
            // position.
            if (DBS.IsOracle && DbServices.UseDevart && sql.ToUpper().Contains(toDateString + "("))
            {
                for (int i = 0; i < sql.Length; i++)
                {
                    if ((sql[i] == 'T' || sql[i] == 't') && sql.ToUpper().SafeSubstring(i, 7) == toDateString)
                    {
                        toDateString = sql.SafeSubstring(i, 7);
                        i += 7;
                        int beginParameterIndex = i + 1;
                        string parameter = string.Empty;
                        while (sql[i] != ')')
                        {
                            i++;
                            if (sql[i] == '(')
                            {
                                // A nested ( means the argument is an expression rather than a
                                // lone parameter: the index goes back eight positions and the
                                // outer loop carries on from there, skipping this call.
                                i -= 8;
                                break;
                            }
                            if (sql[i] == ')')
                                parameter = sql.SafeSubstring(beginParameterIndex, i - beginParameterIndex);
                        }
                        // _D is the date suffix that GetParamType maps to DateTime.
                        if (!string.IsNullOrEmpty(parameter) && parameter.StartsWith(":") && parameter.EndsWith("_D"))
                        {
                            string originalToDateClause = toDateString + "(" + parameter + ")";
                            sql = sql.Replace(originalToDateClause, toDateString + "(TRUNC(" + parameter + "))");
                        }                        
                    }
                }
            }

            return sql;
        }

        private bool IsExternalDatabase(string externalConnectionString)
        {
            if (!string.IsNullOrEmpty(externalConnectionString))
                return true;
            return false;
        }

        /// <summary>
        /// Turns double quotes into single quotes outside single-quoted strings, except after AS,
        /// where they mark an alias and stay. A comma between the previous double quote and this
        /// one resets the decision; with neither AS nor a comma in between, the previous decision
        /// carries over, so both quotes of a pair are handled alike. A backslash before a double
        /// quote keeps the quote and the backslash is removed. Example: SELECT A, "X" becomes
        /// SELECT A, 'X', while SELECT NOME AS "APELIDO" stays.
        /// </summary>
        internal static StringBuilder ParseAspas(string sql)
        {
            bool isQuotedString = false; // identifica strings quotadas
            bool isWTO = false; // indica se WHERE, THEN ou OR encontrado antes de " na string
            int bound = -1; // indica o limite (delimitado por virgula) para validar se uma " esta em WHERE, THEN ou OR
            var builder = new StringBuilder(sql);

            List<int> idxs = new List<int>(); // lista auxiliar para indexar as barras invertidas a serem removidas
            for (var i = 0; i < builder.Length; i++)
            {
                // A single quote toggles the in-string state unless it is the last character or is
                // followed by another single quote.
                if (builder[i] == '\'' && builder.Length != (i + 1) && builder[i + 1] != '\'')
                    isQuotedString = !isQuotedString;

                if (builder[i] == '"')
                {
                    if (!isQuotedString)
                    {
                        // verificar cada condição para atualizar valores de isWTO e bound
                        for (var j = i; j > bound; j--)
                        {
                            // Finds the nearest a-s letter pair to the left, in any case, which
                            // ends the search and marks the quote as part of an alias.
                            if (j - 1 > bound && builder[j - 1].ToString().ToLower().Equals("a") && builder[j].ToString().ToLower().Equals("s")) // indica que existe uma palavra "AS" antes de "
                            {
                                isWTO = true;
                                bound = i;
                                break;
                            }
                            if (builder[j] == ',') // indica que encontrou uma virgula antes de "
                            {
                                isWTO = false;
                                bound = i;
                                break;
                            }

                            // A backslash right before the current quote is recorded once for
                            // removal, whatever decision follows.
                            if (((i - 1) >= 0) && (builder[i - 1] == '\\')) // caso a barra invertida antes da aspa esteja fora do range da virgula
                            {
                                int idx = (i - 1);
                                if (!idxs.Contains(idx)) idxs.Add(idx); // indexa o indice da barra invertida indevida
                            }
                        }

                        // se nao for string definida pelo border e a aspa não for definida como referencia a sistemas (ex: MEMPLOYEE."NOME")
                        if (!isWTO && (((i - 1) >= 0) && (builder[i - 1] != '\\')))
                        {
                            // Only an unescaped quote outside an alias is converted; a quote at
                            // index 0 is never converted, because the previous-character check
                            // needs index 1 or more.
                            builder[i] = '\'';
                        }
                        // caso a barra invertida esteja antes da aspa dupla
                        else if (((i - 1) >= 0) && (builder[i - 1] == '\\'))
                        {
                            idxs.Add((i - 1)); // indexa o indice da barra invertida
                        }
                    }
                    else if (((i - 1) >= 0) && (builder[i - 1] == '\\')) // caso a barra invertida antes da aspa esteja dentro de uma string quotada
                    {
                        int idx = (i - 1);
                        if (!idxs.Contains(idx)) idxs.Add(idx); // indexa o indice da barra invertida indevida
                    }
                }
            }

            // caso exista barras invertidas que devem ser excluidas
            if (idxs.Any())
            {
                // Removal runs from the highest index down so earlier indexes stay valid while
                // characters are taken out.
                foreach (int id in idxs.OrderByDescending(x => x))
                {
                    builder = builder.Remove(id, 1); // remove o indice antes da aspa dupla indevida
                }
            }

            return builder;
        }

        /// <summary>
        /// Builds a connection from a two-line string: the provider's invariant name first and the
        /// connection string second, split on CR and LF with empty entries dropped, so CRLF and LF
        /// both work; fewer than two lines throws IndexOutOfRangeException. The clone is opened
        /// with no transaction, marked external and set to skip security and provider schema, and
        /// the caller must dispose it.
        /// </summary>
        public static IDbServices GetCustomDBSFromConnectionString(IDbServices sourceDBS, string connectionString, bool setReadUncommited)
        {
            string[] lines = connectionString.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            string dbs = lines[0];
            string connectionStr = lines[1];
            IDbServices DBTemp = sourceDBS.Clone();
            // Provider names are compared exactly, case included; SqlClient, the two Oracle names,
            // MySql and Odbc map to their ProviderType and any other name to Ole, and Oracle
            // strings go through DbServices.AppendDevartConnectionString.
            if (dbs == "System.Data.SqlClient")
                DBTemp.SetProviderType(ProviderType.SqlServer);
            else if (dbs == "Devart.Data.Oracle" || dbs == "System.Data.OracleClient")
            {
                DBTemp.SetProviderType(ProviderType.Oracle);
                connectionStr = DbServices.AppendDevartConnectionString(connectionStr);
            }
            else if (dbs == "MySql.Data.MySqlClient")
                DBTemp.SetProviderType(ProviderType.MySql);
            else if (dbs == "System.Data.Odbc")
                DBTemp.SetProviderType(ProviderType.Odbc);
            else
                DBTemp.SetProviderType(ProviderType.Ole);
            DBTemp.ReloadConnection();
            DBTemp.SetTransaction(null);
            DBTemp.Connection.ConnectionString = connectionStr;
            DBTemp.OpenConnection();
            DBTemp.SkipSchemaFromProvider = true;
            DBTemp.SkipSecurity = true;
            DBTemp.SkipSecurityCollumns = true;
            DBTemp.IsExternalBase = true;
            return DBTemp;
        }

        /// <summary>
        /// Runs a stored query with positional values and no skip requested by the caller (the
        /// item's own skip flags still apply), also returning its security provider type; the item
        /// is loaded here for that type and again inside ExecSQL(ConsSQLExecArgs).
        /// </summary>
        internal DataTable ExecSQL(int coligada, string sistema, string codSentenca, out Type securityProviderType, params object[] parameters)
        {
            DataTable table = null;

            SOLRITRAConsSQLItem consSQL = SOLRITRAConsSQLItem.Get(DBS, coligada, sistema, codSentenca);
            securityProviderType = consSQL.SecurityProviderType;
            DataTable parametros = ParamsToTable(coligada, sistema, codSentenca, parameters);
            table = ExecSQL(coligada, sistema, codSentenca, false, false, parametros);

            return table;
        }

        /// <summary>
        /// Metodo que recupera os parametros da consulta SQL e os preenche com os valores do array params.
        /// </summary>
        /// <param name="coligada"></param>
        /// <param name="sistema"></param>
        /// <param name="codSentenca"></param>
        /// <param name="parameters"></param>
        /// <returns>
        /// DataTable com os parametros(nome e valor) na ordem em que aparecem na consulta SQL.
        /// </returns>
        private DataTable ParamsToTable(int coligada, string sistema, string codSentenca, object[] parameters)
        {
            // Maps values by position onto the rows from GetSQLParameters, whose order is main
            // sentence parameters, then before and after procedure parameters. Extra values are
            // ignored, rows beyond the array keep their Valor, and a null array changes nothing.
            // Example: rows A, B, C with values [1, 2] set A=1 and B=2 and leave C.
            DataTable resultValue = GetSQLParameters(coligada, sistema, codSentenca);
            for (int i = 0; i < resultValue.Rows.Count; i++)
            {
                if (parameters != null && i < parameters.Length)
                    resultValue.Rows[i]["Valor"] = parameters[i];
            }
            return resultValue;
        }

        /// <summary>
        /// Metodo que monta a tabela de parametros a partir do array params.
        /// </summary>
        /// <param name="parameters">Parametros como Nome=Valor</param>
        /// <returns>
        /// DataTable com os parametros(nome e valor) na ordem em que foram informados.
        /// </returns>
        private DataTable ParamsToTableWithNameValue(object[] parameters)
        {
            // Builds a Nome/Valor table of strings in the order given.
            DataTable resultValue = new DataTable();
            resultValue.Columns.Add("Nome");
            resultValue.Columns.Add("Valor");

            if (parameters != null)
            {
                foreach (var p in parameters)
                {
                    // Elements are split on =; fewer than two parts skips the element, and only
                    // the second part becomes the value, so A=B=C gives name A and value B.
                    string[] param = p.ToString().Split('=');

                    if (param.Length < 2)
                        continue;

                    DataRow nameValueRow = resultValue.NewRow();

                    nameValueRow["Nome"] = param[0];
                    nameValueRow["Valor"] = param[1];

                    resultValue.Rows.Add(nameValueRow);
                }
            }

            return resultValue;
        }

        /// <summary>
        /// Executa uma consulta passando os parametros.
        /// </summary>
        /// <param name="coligada"></param>
        /// <param name="sistema"></param>
        /// <param name="codSentenca"></param>
        /// <param name="skipSecurity">Desativa a segurança da consulta por usuário.</param>
        /// <param name="skipSecurityColumns">Desativa o filtro de colunas de segurança.</param>
        /// <param name="parameters">Tabela de parametros que será usada em "ExecSQL(sql, parameters);".</param>
        /// <returns></returns>
        internal DataTable ExecSQL(int coligada, string sistema, string codSentenca, bool skipSecurity, bool skipSecurityColumns, DataTable parameters, string codUsuario = null)
        {
            return ExecSQL(new ConsSQLExecArgs()
            {
                CodColigada = coligada,
                CodSistema = sistema,
                CodSentenca = codSentenca,
                SkipSecurity = skipSecurity,
                SkipSecurityColumns = skipSecurityColumns,
                Parameters = parameters,
                CodUsuario = codUsuario
            });
        }

        /// <summary>
        /// Argument bag for ExecSQL(ConsSQLExecArgs). CodSentenca must not be null because it is
        /// trimmed there, and a null or empty CodUsuario is replaced by the current principal's
        /// name.
        /// </summary>
        internal class ConsSQLExecArgs
        {
            public int CodColigada { get; set; }
            public string CodSistema { get; set; }
            public string CodSentenca { get; set; }
            public bool SkipSecurity { get; set; }
            public bool SkipSecurityColumns { get; set; }
            public DataTable Parameters { get; set; }
            public string Filter { get; set; }
            public string CodUsuario { get; set; }
        }

        /// <summary>
        /// Central stored-query run: loads the item by trimmed key, combines the caller's skip
        /// flags with the item's, runs it through Execute, records timings and the key in extended
        /// properties, applies captions and then security. A log item is filled throughout and
        /// pushed in finally, with error details set before rethrowing.
        /// </summary>
        internal DataTable ExecSQL(ConsSQLExecArgs args)
        {
            SOLRITRAServerLogItem logItem = SOLRITRAServerLogItem.Factory(false);
            logItem.ServerName = GetType().Name;
            logItem.ServerOperation = "ExecSQL";
            if (DBS != null && DBS.Connection != null)
                logItem.DatabaseName = DBS.Connection.Database + DBS.Connection.DataSource;
            DateTime t = DateTime.Now;
            try
            {
                // Nested calls set ReadCommitted again in their own finally blocks, so after
                // Execute returns the security steps below run under ReadCommitted.
                if (!DbServicesIsReadCommittedAlready)
                    DBS.ChangeIsolationLevel(RMSDBIsolationLevel.ReadUncommited);
                DataTable table = null;
                string codSentenca = args.CodSentenca.TrimEnd().TrimStart();
                SOLRITRAConsSQLItem consSQL = SOLRITRAConsSQLItem.Get(DBS, args.CodColigada, args.CodSistema, codSentenca);
                logItem.LogData = consSQL.Sentenca;
                logItem.ContextData = string.Format("{0}{1}{2}", consSQL.CodColigada, consSQL.CodSistema, consSQL.CodSentenca);

                string codUsuario = args.CodUsuario;
                if (string.IsNullOrEmpty(codUsuario))
                    codUsuario = ((ClaimsPrincipal)SOLRITRAContextManager.GetContextData()).Identity.Name;

                // Either side can turn a check off; neither can turn one back on.
                bool skipSecurity = args.SkipSecurity || consSQL.SkipSecurity;
                bool skipSecurityColumns = args.SkipSecurityColumns || consSQL.SkipSegColunas;

                DataTable parameters = args.Parameters;

                DateTime executionBaseTime = DateTime.Now;
                table = Execute(consSQL, args.Filter, skipSecurity, skipSecurityColumns, ref parameters);
                // ##ExecSqlServerPrepare holds the time from entry to the start of Execute,
                // ##ExecSqlServerSelect the time Execute took.
                table.AddExtendedProperty("##ExecSqlServerPrepare", (executionBaseTime - t).ToString());
                table.AddExtendedProperty("##ExecSqlServerSelect", (DateTime.Now - executionBaseTime).ToString());
                // The key uses the arguments as passed, so an untrimmed sentence code keeps its
                // spaces here.
                var key = string.Format(@"{0},{1},{2}", args.CodColigada, args.CodSistema, args.CodSentenca);
                table.AddExtendedProperty("##ConsSQLID", key);
                table = consSQL.ApplyCaptions(DBS, table);

                Type securityProvider = consSQL.SecurityProviderType;
                // Null is passed as the provider, which ApplyUserFilterAndFieldSecurity replaces
                // with SOLRITRASecurityUtilsMod; another provider type only gets its ApplySecurity
                // call, without row filters.
                if (securityProvider == typeof(SOLRITRASecurityUtilsMod))
                    table = ApplyUserFilterAndFieldSecurity(table, args.CodColigada, args.CodSistema, codUsuario, null, skipSecurity, skipSecurityColumns, consSQL.CodSentenca); //Remove as colunas do DataTable relacionadas ao codColigada caso o mesmo não esteja vinculado a segurança.
                else
                {
                    IRMSSecurityProvider provider = Activator.CreateInstance(securityProvider) as IRMSSecurityProvider;
                    provider.ApplySecurity(table, args.CodColigada, codUsuario);
                }
                logItem.Elapsed = DateTime.Now - t;
                logItem.ResultData = SOLRITRAServerLogItemHelper.GetResult(table);
                return table;
            }
            catch (Exception e)
            {
                // The error is recorded on the log item and then rethrown unchanged; finally still
                // pushes the log.
                logItem.HasErrors = true;
                logItem.Elapsed = DateTime.Now - t;
                logItem.ErrorMessage = e.Message;
                logItem.ErrorDetails = e.ToString();
                throw;
            }
            finally
            {
                if (!DbServicesIsReadCommittedAlready)
                    DBS.ChangeIsolationLevel(RMSDBIsolationLevel.ReadCommited);
                SOLRITRAServerLogItemHelper.PushLog(logItem);
            }
        }

        /// <summary>
        /// Runs the before procedures, the main sentence and the after procedures. A non-empty item
        /// connection string means an external database: a clone is opened for the procedures and
        /// disposed at the end, while the main sentence receives the same string and opens its own
        /// connection inside ExecSQL. Skip flags are saved and restored on whichever services
        /// object is used.
        /// </summary>
        private DataTable Execute(SOLRITRAConsSQLItem consSQL, string filter, bool skipSecurity, bool skipSecurityCollumns, ref DataTable parametros)
        {
            var useExternalConnection = !string.IsNullOrEmpty(consSQL.ConnectionString);
            IDbServices dbSource = useExternalConnection ? GetCustomDBSFromConnectionString(DBS, consSQL.ConnectionString, DbServicesIsReadCommittedAlready) : DBS;
            bool dbServicesSkipSecurity = dbSource.SkipSecurity;
            bool dbServicesSkipSecurityColumns = dbSource.SkipSecurityCollumns;
            DataTable data = null;
            // On an external clone both skip flags are forced to true; on DBS they take the
            // caller's values until finally puts the saved ones back.
            dbSource.SkipSecurity = useExternalConnection ? true : skipSecurity;
            dbSource.SkipSecurityCollumns = useExternalConnection ? true : skipSecurityCollumns;

            try
            {
                if (!DbServicesIsReadCommittedAlready)
                    DBS.ChangeIsolationLevel(RMSDBIsolationLevel.ReadUncommited);
                // Both dictionaries are read from DBS even when the sentence targets an external
                // connection.
                Dictionary<StoredProcedures, ParameterItem[]> storedProcBefore = consSQL.GetStoredProceduresBefore(DBS);
                Dictionary<StoredProcedures, ParameterItem[]> storedProcAfter = consSQL.GetStoredProceduresAfter(DBS);
                // BindParameters also writes the values into the procedures' parameter items,
                // which is why it runs before any procedure executes; the returned array holds the
                // main sentence values in parameter order.
                object[] Params = BindParameters(consSQL, parametros, storedProcBefore, storedProcAfter);

                foreach (KeyValuePair<StoredProcedures, ParameterItem[]> spBefore in storedProcBefore)
                    spBefore.Key.Execute(dbSource, spBefore.Value);

                String commandText = consSQL.Sentenca;
                if (!string.IsNullOrEmpty(filter))
                    commandText = InsertFilterCondition(commandText, filter);
                // If the main sentence throws, the after procedures are not run; finally still
                // restores flags and disposes an external connection.
                data = ExecSQL(commandText, consSQL.ConnectionString, Params);

                // Sensitive-field access is recorded only after the sentence succeeded.
                ValidateSensitiveAccessField(consSQL);

                foreach (KeyValuePair<StoredProcedures, ParameterItem[]> spAfter in storedProcAfter)
                    spAfter.Key.Execute(dbSource, spAfter.Value);
            }
            finally
            {
                if (!DbServicesIsReadCommittedAlready)
                    DBS.ChangeIsolationLevel(RMSDBIsolationLevel.ReadCommited);
                dbSource.SkipSecurity = dbServicesSkipSecurity;
                dbSource.SkipSecurityCollumns = dbServicesSkipSecurityColumns;
                if (useExternalConnection)
                {
                    dbSource.Dispose();
                }
            }
            return data;
        }

        /// <summary>
        /// Records access to sensitive fields for the item's key; a failure is written to the trace
        /// log only and never stops the query.
        /// </summary>
        private void ValidateSensitiveAccessField(SOLRITRAConsSQLItem consSQL)
        {
            try
            {
                using (IRMSSensitiveAccessModule sensitiveModule = this.CreateModule<IRMSSensitiveAccessModule>("SOLRITRASensitiveAccessModule"))
                {
                    sensitiveModule.SaveSqlAcessSensitiveField(consSQL.CodColigada, consSQL.CodSistema, consSQL.CodSentenca);
                }
            }
            catch (Exception e)
            {
                SOLRITRATracklog.Error(LogOption.TraceOutputOnly, GARMEREL.Lib.TargetLog.RmLib.Lib.ServerLog, "Ocorreu um erro ao salvar acesso a dados sensíveis da PlanilhaNet", e);
            }
        }

        private static string InsertFilterCondition(string sqlText, string condition)
        {
            string WHERE = "/*WHERE*/";
            string AND = "/*AND*/";
            string OR = "/*OR*/";
            if (!string.IsNullOrEmpty(condition))
            {
                if (sqlText.IndexOf(WHERE, StringComparison.OrdinalIgnoreCase) >= 0)
                    sqlText = ReplaceClause(sqlText, WHERE, string.Format("WHERE ({0}) {1}", condition, AND));
                else if (sqlText.IndexOf(AND, StringComparison.OrdinalIgnoreCase) >= 0)
                    sqlText = ReplaceClause(sqlText, AND, string.Format("AND ({0}) {1}", condition, AND));
                else if (sqlText.IndexOf(OR, StringComparison.OrdinalIgnoreCase) >= 0)
                    sqlText = ReplaceClause(sqlText, OR, string.Format("OR ({0}) {1}", condition, OR));
                else
                {
                    return sqlText;
                }

            }
            return sqlText;
        }

        /// <summary>
        /// Searching resumes after the inserted text, so a marker written back inside value is not
        /// replaced again and the loop ends.
        /// </summary>
        private static string ReplaceClause(string sqlText, string clause, string value)
        {
            int startIndex = sqlText.IndexOf(clause, StringComparison.OrdinalIgnoreCase);
            while (startIndex >= 0)
            {
                sqlText = sqlText.Remove(startIndex, clause.Length);
                sqlText = sqlText.Insert(startIndex, value);
                startIndex = sqlText.IndexOf(clause, startIndex + value.Length, StringComparison.OrdinalIgnoreCase);
            }
            return sqlText;
        }

        /// <summary>
        /// Orders the supplied rows by where their names sit in the main sentence's parameter list,
        /// then feeds each value to matching procedure parameters and to the main list. Names not
        /// in the main list get index -1 and sort first, but add nothing to the main list; OrderBy
        /// keeps the supplied order among equal positions. Example: main parameters A, B with
        /// supplied rows B=2, A=1 give [1, 2].
        /// </summary>
        internal object[] BindParameters(SOLRITRAConsSQLItem consSQL, DataTable parametros, Dictionary<StoredProcedures, ParameterItem[]> storedProceduresBefore, Dictionary<StoredProcedures, ParameterItem[]> storedProceduresAfter)
        {
            DataTable mainQueryParameters = consSQL.GetParameters(DBS, true);
            ArrayList mainQueryParametersValues = new ArrayList();
            // Main names are taken without trimming, while supplied names are trimmed before
            // lookup.
            List<string> mainQueryParameterNames = mainQueryParameters.Rows.Cast<DataRow>().Select(p => Convert.ToString(p["Nome"])).ToList();

            // Os valores vão na ordem em que os parâmetros aparecem na consulta, e não na ordem em que foram informados
            foreach (DataRow row in parametros.Rows.Cast<DataRow>().OrderBy(r => mainQueryParameterNames.IndexOf(SOLRITRAConvert.ToString(r["Nome"]).Trim())))
            {
                string parameterName = SOLRITRAConvert.ToString(row["Nome"]).Trim();
                object parameterValue = row["Valor"]; //Pega o valor.
                BindStoredProcParameters(parameterName, parameterValue, storedProceduresBefore, storedProceduresAfter); //Vínculo dos parâmetros(novos: com valor do formulário(Provavelmente) e já existentes: do arquivo .cons com os novos parâmetros da stored procedure.).
                mainQueryParametersValues = FilterMainQueryParameters(mainQueryParametersValues, mainQueryParameters, parameterName, parameterValue);//Serão enviados apenas os parametros definidos na consulta SQL.
            }
            return mainQueryParametersValues.ToArray();
        }

        /// <summary>
        /// Adds the value once per main parameter row with the same name (ordinal, case-sensitive),
        /// so a name listed twice contributes twice and an unlisted name adds nothing.
        /// </summary>
        private static ArrayList FilterMainQueryParameters(ArrayList mainQueryParametersValues, DataTable mainQueryParameters, string parameterName, dynamic parameterValue)
        {
            if (mainQueryParametersValues == null)
                mainQueryParametersValues = new ArrayList();
            foreach (DataRow param in mainQueryParameters.Rows)
                if (parameterName.Equals(param["Nome"]))
                    mainQueryParametersValues.Add(parameterValue);
            return mainQueryParametersValues;
        }

        /// <summary>
        /// Sets the value on every before and after procedure parameter with exactly this name;
        /// unmatched procedure parameters keep their current values.
        /// </summary>
        private static void BindStoredProcParameters(string parameterName, dynamic parameterValue, Dictionary<StoredProcedures, ParameterItem[]> storedProceduresBefore, Dictionary<StoredProcedures, ParameterItem[]> storedProceduresAfter)
        {
            foreach (KeyValuePair<StoredProcedures, ParameterItem[]> spBefore in storedProceduresBefore)
            {
                foreach (ParameterItem spParameter in spBefore.Value)
                    if (spParameter.Name.Equals(parameterName))
                        spParameter.Value = parameterValue;
            }
            foreach (KeyValuePair<StoredProcedures, ParameterItem[]> spAfter in storedProceduresAfter)
            {
                foreach (ParameterItem spParameter in spAfter.Value)
                    if (spParameter.Name.Equals(parameterName))
                        spParameter.Value = parameterValue;
            }
        }

        #endregion ExecSQL Method's

        #region GetParamType Method's

        // Obtém os Tipos dos parametros declarados na Query
        public virtual void GetParamsType(string sql, ref DataTable tParams, bool getTypesFromDB = true)
        {
            // Fills Tipo and TipoDesc of each parameter row, first from the name suffix and then,
            // when that gives nothing and getTypesFromDB is set, from the column the parameter is
            // compared with. The SQL is upper-cased and flattened once, the referenced tables are
            // loaded as empty schemas into dsTables, and GetFieldNames maps each :NAME to its
            // field. A null or empty tParams returns at once.
            using (DataSet dsTables = new DataSet())
            {
                bool tableList = false;
                string sqlTeste = string.Empty;

                if (tParams == null || tParams.Rows.Count == 0)
                    return;

                Type type = null;
                Dictionary<string, string> fieldNames = null;
                Hashtable dicTableAlias = new Hashtable();

                foreach (DataRow row in tParams.Rows)
                {
                    string paramName = row["Nome"].ToString();
                    // The suffix result is written first, so a parameter with a suffix never
                    // reaches the database lookup, and one without keeps null and the unknown
                    // caption unless a column is found.
                    type = GetParamType(paramName);
                    row["Tipo"] = type;
                    row["TipoDesc"] = GetTipoDesc(type);
                    if (type == null && getTypesFromDB)
                    {
                        if (!tableList)
                        {
                            // GetFieldNames matches keywords in upper case and uses blanks as
                            // separators, hence upper-casing and turning CR, LF and tab into
                            // blanks.
                            sql = sql.ToUpper();
                            sql = sql.Replace("\r\n", " ");
                            sql = sql.Replace("\n", " ");
                            sql = sql.Replace("\r", " ");
                            sql = sql.Replace("\t", " ");
                            sqlTeste = sql;

                            GetTableList(sqlTeste, dsTables, dicTableAlias);
                            tableList = true;
                        }

                        bool fieldFound = false;
                        if (fieldNames == null)
                            fieldNames = GetFieldNames(sqlTeste);

                        // The indexer throws KeyNotFoundException when GetFieldNames did not
                        // record this parameter. A value such as T.DATA gives alias T and field
                        // DATA; one without a dot gives just a field, searched in every loaded
                        // table.
                        string[] fieldProps = fieldNames[string.Format(":{0}", paramName.ToUpper())].Split('.');

                        string fieldName = fieldProps.Length > 1 ? fieldProps[1] : fieldProps[0];
                        string tableName = fieldProps.Length > 1 ? fieldProps[0] : string.Empty;

                        // Aliases captured by the strict table extractor map back to real table
                        // names; the loose fallback records none.
                        if (dicTableAlias.ContainsKey(tableName.ToUpper()))
                        {
                            tableName = (string)dicTableAlias[tableName.ToUpper()];
                        }

                        foreach (DataTable table in dsTables.Tables)
                        {
                            // With a known table, other tables are skipped; with none, the loaded
                            // tables are searched in order.
                            if (!string.IsNullOrEmpty(tableName) && !tableName.Equals(table.TableName, StringComparison.InvariantCultureIgnoreCase))
                                continue;

                            foreach (DataColumn col in table.Columns)
                            {
                                // Exact, case-sensitive comparison with the upper-cased field
                                // name; the first match in table order wins.
                                if (col.ColumnName == fieldName)
                                {
                                    fieldFound = true;
                                    row["Tipo"] = col.DataType;
                                    row["TipoDesc"] = GetTipoDesc(col.DataType);
                                    break;
                                }
                            }

                            if (fieldFound)
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps the _X suffix to a type: _D DateTime, _V float, _N int, _S string, _H short, so
        /// VALOR_V gives float. Names without a recognized suffix, or of two characters or fewer,
        /// give null.
        /// </summary>
        public virtual Type GetParamType(string paramName)
        {
            if (HasTypeSufix(paramName))
            {
                switch (GetParamSufix(paramName))
                {
                    case "D":
                        return typeof(DateTime);

                    case "V":
                        return typeof(float);

                    case "N":
                        return typeof(int);

                    case "S":
                        return typeof(string);

                    case "H":
                        return typeof(short);
                }
            }
            return null;
        }

        #endregion GetParamType Method's

        #region Validando Parametros Method's

        public virtual DbType GetParamDbType(string paramName)
        {
            return GetParamDbType(paramName, null);
        }

        /// <summary>
        /// Same suffixes as GetParamType, but _V maps to Decimal and _S and _H fall to String.
        /// Without a suffix, a DateTime original stays DateTime and everything else becomes String.
        /// </summary>
        public virtual DbType GetParamDbType(string paramName, Type originalType)
        {
            if (HasTypeSufix(paramName))
            {
                switch (GetParamSufix(paramName))
                {
                    case "D":
                        return DbType.DateTime;

                    case "V":
                        return DbType.Decimal;

                    case "N":
                        return DbType.Int32;

                    default:
                        return DbType.String;
                }
            }

            // Para parametros provenientes de tabelas sem sufixo
            // retorna o tipo original coberto
            if (originalType != null && originalType.Equals(typeof(DateTime)))
                return DbType.DateTime;

            //Valor  padrão usado para passar um parametro como String
            return DbType.String;
        }

        /// <summary>
        /// True when no word of the SQL outside comments and string literals is one of badTokens;
        /// the inspector upper-cases the text first.
        /// </summary>
        public virtual bool IsSelect(string SQL)
        {
            SQLInspector valida = new SQLInspector(SQL, badTokens);
            return valida.SQLOK;
        }

        /// <summary>
        /// Checks that every FRM_ parameter found by the parser names an existing formula; the
        /// first missing one throws.
        /// </summary>
        public virtual void VerifyFrmParameters(string sql, int codColigada, string codSistema)
        {
            string sqlOut = "";
            ArrayList parameters = GetQueryParameters(sql, ref sqlOut);

            foreach (string paramName in parameters)
            {
                VerifyFormulaParameter(codColigada, codSistema, paramName);
            }
        }

        /// <summary>
        /// Looks up the formula for an FRM_ parameter in GFORMULA for the coligada or coligada 0;
        /// on SQL Server the first character of the parser's name is dropped first. If FRM_TOTAL_V
        /// is not found as TOTAL_V, a recognized type suffix is removed and TOTAL is tried; failing
        /// both, an Exception with both codes is thrown. Parameters without the FRM_ prefix are
        /// ignored.
        /// </summary>
        private void VerifyFormulaParameter(int codColigada, string codSistema, string originalFormulaParameter)
        {
            var sqlFormula = @"SELECT CODIGO 
                            FROM GFORMULA (NOLOCK)
                            WHERE (CODCOLIGADA = :1 OR CODCOLIGADA = 0)
                              AND APLICACAO = :2
                              AND CODIGO = :3";
            string codFormula = DBS.IsSqlServer ? originalFormulaParameter.Substring(1) : originalFormulaParameter;

            if (IsParameterFormula(codFormula))
            {
                string newCodFormula = RemoveFormulaPrefix(codFormula);
                if (FormulaExists(codColigada, codSistema, sqlFormula, newCodFormula))
                    return;

                var SQLMOD = this.CreateModule<SOLRITRAConsSQLModule>("SOLRITRAConsSQLModule");
                if (SQLMOD.GetParamType(newCodFormula) != null)
                {
                    newCodFormula = RemoveFormulaSufix(newCodFormula);
                    if (FormulaExists(codColigada, codSistema, sqlFormula, newCodFormula))
                        return;
                }

                throw new Exception(string.Format(Resources.SLibValidParametroInvalidoFormulaInexistente
                    , codFormula, newCodFormula));
            }
        }

        private ArrayList GetQueryParameters(string sql, ref string sqlOut)
        {
            ArrayList parameters;

            SQLParser.Parse(sql, out sqlOut, out parameters, DBS.ProviderType);
            return parameters;
        }

        private bool FormulaExists(int codColigada, string codSistema, string sqlFormula, string codFormula)
        {
            return DBS.QueryFind(sqlFormula, codColigada, codSistema, codFormula);
        }

        /// <summary>
        /// Drops the last two characters, the _X suffix, so TOTAL_V gives TOTAL.
        /// </summary>
        private static string RemoveFormulaSufix(string codFormula)
        {
            return codFormula.Substring(0, codFormula.Length - 2);
        }

        /// <summary>
        /// Drops the four-character FRM_ prefix.
        /// </summary>
        private static string RemoveFormulaPrefix(string paramName)
        {
            return paramName.Substring(4);
        }

        /// <summary>
        /// Case-insensitive, so frm_total counts as well.
        /// </summary>
        public Boolean IsParameterFormula(string paramName)
        {
            return paramName.StartsWith("FRM_", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// These overloads default to no connection string and to running the test.
        /// </summary>
        public virtual bool IsValidSelect(string sql, out string errorMessage)
        {
            return IsValidSelect(sql, null, out errorMessage, true);
        }

        public virtual bool IsValidSelect(string sql, out string errorMessage, bool runToTest)
        {
            return IsValidSelect(sql, null, out errorMessage, runToTest);
        }

        public virtual bool IsValidSelect(string sql, string connStr, out string errorMessage)
        {
            return IsValidSelect(sql, connStr, out errorMessage, true);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities")]
        public virtual bool IsValidSelect(string sql, string connStr, out string errorMessage, bool runToTest)
        {
            errorMessage = "";
            if (!IsSelect(sql))
                throw new Exception(Resources.SLibValidSqlNaoESelect);
            if (GetSQLClause(sql, SQLClause.Select) == "")
                errorMessage = Resources.SLibValidCamposSelectNaoInformados;
            else if (GetSQLClause(sql, SQLClause.From) == "")
                errorMessage = Resources.SLibValidCamposFromNaoInformados;

            if (string.IsNullOrEmpty(errorMessage) & runToTest)
            {
                try
                {
                    TestSQL(sql, connStr, out errorMessage);
                }
                catch (Exception e)
                {
                    // Alguns testes que estão acontecendo nesta rotina travam o DBS.
                    // PS.: Testar na Gestão de Consultas em WebAccess, inserir a consulta: DECLARE @TEST AS VARCHAR(4); SET @TEST = 'TEST'; SELECT TOP 100 (NOLOCK) NOME FROM FCFO.
                    // PS.2.: Realizar o mesmo teste em: 1 - Inserindo no chamado 9999999389; 2 - Realizar a cópia no form de Usuários de Consultas.
                    errorMessage = e.Message;
                }
            }
            return string.IsNullOrEmpty(errorMessage);
        }

        /// <summary>
        /// Returns the text between a clause keyword and the next clause keyword present, searching
        /// the upper-cased SQL but cutting the original text. If the next clause is missing, the
        /// following ones are tried until the order wraps; a next clause at position 0 or before
        /// the start means the text runs to the end. Example: SELECT A, B FROM T WHERE X = 1 gives
        /// A, B for Select and T for From; a missing keyword gives an empty string.
        /// </summary>
        public virtual string GetSQLClause(string sql, SQLClause sqlClause)
        {
            string stBase = sql.ToUpper();
            // Plain IndexOf, so the first occurrence anywhere in the text is used, including one
            // inside a subquery.
            int location = stBase.IndexOf(sqlStringClause[(int)sqlClause]);
            if (location != -1)
            {
                location += sqlStringClause[(int)sqlClause].Length;
                int nextLocation;
                SQLClause nextClause = GetNextClause(sqlClause);
                nextLocation = stBase.IndexOf(sqlStringClause[(int)nextClause]);

                while (nextLocation == -1 && ((int)nextClause) > (int)sqlClause)
                {
                    nextClause = GetNextClause(nextClause);
                    nextLocation = stBase.IndexOf(sqlStringClause[(int)nextClause]);
                }
                // For ORDER BY the order wraps to SELECT, normally at position 0, so the clause
                // runs to the end of the text.
                if (nextLocation == 0 || nextLocation < location)
                    nextLocation = stBase.Length;
                return sql.Substring(location, nextLocation - location).Trim();
            }
            return "";
        }

        public virtual ArrayList GetSQLFields(string sql)
        {
            return GetSQLFields(sql, null);
        }

        /// <summary>
        /// Column names of the schema in result order; a null schema raises the requirements
        /// validation exception.
        /// </summary>
        public virtual ArrayList GetSQLFields(string sql, string connStr)
        {
            using (var dt = GetSQLTableSchema(sql, connStr))
            {
                if (dt == null)
                {
                    throw new SOLRITRAValidateException(Resources.SLibConsultaSQLNaoAtendeAosRequisitos);
                }
                ArrayList campos = new ArrayList();
                foreach (DataColumn col in dt.Columns)
                    campos.Add(col.ColumnName);
                return campos;
            }
        }

        /// <summary>
        /// Like GetSQLFields, but each entry also carries the column's full .NET type name and its
        /// $Origin extended property when present.
        /// </summary>
        public IEnumerable<ConsSqlField> GetSqlFieldsWithTypes(string sql, string connStr)
        {
            using (var dt = GetSQLTableSchema(sql, connStr))
            {
                if (dt == null)
                {
                    throw new SOLRITRAValidateException(Resources.SLibConsultaSQLNaoAtendeAosRequisitos);
                }
                var campos = new List<ConsSqlField>();
                foreach (DataColumn col in dt.Columns)
                {
                    var csf = new ConsSqlField { Name = col.ColumnName, Type = col.DataType.FullName };
                    if (col.ExtendedProperties != null && col.ExtendedProperties.ContainsKey("$Origin"))
                        csf.Origin = SOLRITRAConvert.ToString(col.ExtendedProperties["$Origin"]);
                    campos.Add(csf);
                }                    
                return campos;
            }
        }

        public virtual DataTable GetSQLTableSchema(string sql)
        {
            return GetSQLTableSchema(sql, null);
        }

        /// <summary>
        /// Describes the result columns without reading rows. On DBS with SQL Server, parameters
        /// become NULL, date expressions are expanded and GetSchemaExt reads the schema. Otherwise
        /// the text is upper-cased for DBS, context variables are replaced, and TryOptimizeSQL adds
        /// a (0=1) condition before it runs with DBNull values. Field origins are then parsed; a
        /// parse failure is only traced and the schema is still returned.
        /// </summary>
        public virtual DataTable GetSQLTableSchema(string sql, string connStr, bool getParamsTypeFromDB = true)
        {
            DataTable res = null;
            string sqlNorm;
            if (!IsExternalDatabase(connStr))
                sqlNorm = NormalizeSQL(sql);
            else
                sqlNorm = NormalizeSQL(sql, false);

            if (string.IsNullOrEmpty(connStr) && DBS.IsSqlServer)
            {
                sqlNorm = ReplaceParameters(sqlNorm, getParamsTypeFromDB);
                sqlNorm = InternalProcessDateExpressions(sqlNorm);
                res = DBS.GetSchemaExt(sqlNorm);
            }
            else
            {
                if (!IsExternalDatabase(connStr))
                    sqlNorm = sqlNorm.ToUpperInvariant();

                foreach (string contextVar in SOLRITRAContextVarResolver.GetVarList())
                    sqlNorm = Regex.Replace(sqlNorm, ":" + contextVar, "NULL", RegexOptions.IgnoreCase);

                // TryOptimizeSQL returns the rewritten text and one DBNull value per parameter
                // left in it.
                var result = TryOptimizeSQL(sqlNorm);
                sqlNorm = result.Item1;
                res = ExecSQL(result.Item1, connStr, result.Item2);
            }
            if (res != null)
            {
                try
                {
                    if (!IsExternalDatabase(connStr))
                        DBS.ParseSQLFields(res, sqlNorm);
                    else
                    {
                        using (IDbServices DBTemp = GetCustomDBSFromConnectionString(DBS, connStr, DbServicesIsReadCommittedAlready))
                        {
                            DBTemp.ParseSQLFields(res, sqlNorm);
                        }
                    }
                }
                catch (Exception e)
                {

                    System.Diagnostics.Trace.WriteLine("ERRO AO FAZER O PARSE DA SENTENÇA SQL.");
                    System.Diagnostics.Trace.WriteLine(e.Message);
                    System.Diagnostics.Trace.WriteLine(e.StackTrace);

                }
            }

            return res;
        }

        public virtual DataTable GetSQLTableSchema(int codColigada, string codAplicacao, string codSentenca, string cnnStr, bool getParamsTypeFromDB = true)
        {
            SOLRITRAConsSQLItem consSQL = SOLRITRAConsSQLItem.Get(DBS, codColigada, codAplicacao, codSentenca);
            // An explicit connection string takes precedence over the item's own.
            string connectionString = string.IsNullOrEmpty(cnnStr) ? consSQL.ConnectionString : cnnStr;
            DataTable result = GetSQLTableSchema(consSQL.Sentenca, connectionString, getParamsTypeFromDB);
            result = consSQL.ApplyCaptions(DBS, result);

            return result;
        }

        public virtual DataTable GetSQLTableSchema(int codColigada, string codAplicacao, string codSentenca)
        {
            SOLRITRAConsSQLItem consSQL = SOLRITRAConsSQLItem.Get(DBS, codColigada, codAplicacao, codSentenca);
            return GetSQLTableSchema(codColigada, codAplicacao, codSentenca, consSQL.ConnectionString);
        }

        /// <summary>
        /// Carrega a consulta SQL na tabela GCONSSQL ou no plano de testes de consultas.
        /// </summary>
        /// <param name="dataSet">
        /// DataSet onde será gravada a consulta.
        /// </param>
        ///<param name="primaryKey">Chave primária para PlatformDataServiceImp.</param>
        public virtual void ReadConsSQL(DataSet dataSet, object[] primaryKey)
        {
            ReadConsSQL(dataSet, primaryKey, false);
        }

        /// <summary>
        /// A three-element key selects the item: coligada, then system and sentence codes, which
        /// must be strings. Any other key, including null, uses the item returned by the
        /// parameterless Get(); the item then fills dataSet.
        /// </summary>
        public virtual void ReadConsSQL(DataSet dataSet, object[] primaryKey, bool searchColigadaGlobal)
        {
            SOLRITRAConsSQLItem consSQL = null;

            if (primaryKey != null && primaryKey.Length == 3)
            {
                // An int key is used directly; any other value goes through
                // SOLRITRAConvert.ToInt32.
                int codColigada = (primaryKey[0] as int? ?? SOLRITRAConvert.ToInt32(primaryKey[0]));
                string codAplicacao = (string)primaryKey[1];
                string codSentenca = (string)primaryKey[2];
                consSQL = SOLRITRAConsSQLItem.Get(DBS, codColigada, codAplicacao, codSentenca, searchColigadaGlobal);
            }
            else
            {
                consSQL = SOLRITRAConsSQLItem.Get();
            }

            consSQL.GetRawInformation(DBS, searchColigadaGlobal, dataSet);
        }

        /// <summary>
        /// Método que efetua tratamento nos parâmetros e ajusta os nomes do parâmetros de acordo com a compatibilidade com o provider.
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="provider"></param>
        /// <returns></returns>
        private string FixParamNames(string sql, ProviderType provider)
        {
            ArrayList parameters;
            string sqlOut;

            SQLParser.Parse(sql, out sqlOut, out parameters, provider);
            foreach (string param in parameters)
                if (param.IndexOf('.') >= 0)
                {
                    var paramNew = param.Remove(0, 1);
                    sql = sql.Replace(paramNew, paramNew.Replace('.', '_'));
                }
            return sql;
        }

        private string NormalizeSQL(string sql)
        {
            return NormalizeSQL(sql, true);
        }

        /// <summary>
        /// Collapses whitespace outside single-quoted literals to one space, upper-cases outside
        /// literals when asked, and trims. Example: select  a\n from t where b = 'x y' gives SELECT
        /// A FROM T WHERE B = 'x y'.
        /// </summary>
        private string NormalizeSQL(string sql, bool useToUpper)
        {
            StringBuilder s = new StringBuilder();
            bool isLiteralString = false;
            var spaceChar = new List<char> { ' ', '\n', '\r', '\t' };

            for (int i = 0; i < sql.Length; i++)
            {
                // Inside a literal the state holds until a quote appears; outside, a quote enters
                // it. The closing quote is therefore copied as outside text, and a doubled quote
                // closes and reopens the literal.
                isLiteralString = (isLiteralString && sql[i] != '\'') || (!isLiteralString && sql[i] == '\'');
                if (isLiteralString)
                {
                    s.Append(sql[i]);
                }
                else
                {
                    if (spaceChar.Contains(sql[i]))
                    {
                        // Whitespace is emitted as one space only when the previous character was
                        // not whitespace; at index 0 or 1 it is dropped.
                        if (i > 1 && !spaceChar.Contains(sql[i - 1]))
                            s.Append(' ');
                    }
                    else
                    {
                        if (useToUpper)
                            s.Append(sql[i].ToString().ToUpper());
                        else
                            s.Append(sql[i].ToString());
                    }
                }
            }
            return s.ToString().Trim();
        }

        /// <summary>
        /// Localized caption for a parameter type; null and any type not listed, Single and Double
        /// included, give the unknown caption.
        /// </summary>
        private string GetTipoDesc(Type paramType)
        {
            if (paramType == null)
                return Resources.SLibUnknowCaption;
            else if (paramType.UnderlyingSystemType.Equals(typeof(DateTime)))
            {
                return Resources.SLibDateCaption;//"Data";
            }
            else if (paramType.UnderlyingSystemType.Equals(typeof(Decimal)))
            {
                return Resources.SlibDecimalCaption;//"Decimal";
            }
            else if (paramType.UnderlyingSystemType.Equals(typeof(int)) || paramType.UnderlyingSystemType.Equals(typeof(Int32)) || paramType.UnderlyingSystemType.Equals(typeof(long)))
            {
                return Resources.SLibIntCaption; //"Int";
            }
            else if (paramType.UnderlyingSystemType.Equals(typeof(Int16)))
            {
                return Resources.SlibInt16Caption;//"Int16";
            }
            else if (paramType.UnderlyingSystemType.Equals(typeof(string)) || paramType.UnderlyingSystemType.Equals(typeof(String)))
            {
                return Resources.SLibAlfaNumericCaption; //"Alfanumérico";
            }
            else
            {
                return Resources.SLibUnknowCaption;
            }
        }

        /// <summary>
        /// Scans upper-cased, single-spaced SQL with a state machine and maps each parameter, keyed
        /// with its colon as in :INI_D, to the field compared with it through =, &gt;, &lt;, &gt;=,
        /// &lt;=, &lt;&gt;, BETWEEN ... AND ... (both parameters map to the same field) or LIKE.
        /// Example: WHERE T.DATA &gt;= :INI_D maps :INI_D to T.DATA. A parameter with no field
        /// before it maps to an empty string, and the first mapping for a name is kept.
        /// </summary>
        private Dictionary<string, string> GetFieldNames(string sql)
        {
            // Two trailing blanks give the lookahead room and let a parameter at the very end
            // reach an exit state and be recorded.
            sql = sql + "  ";
            var fieldNames = new Dictionary<string, string>();

            // Identifica o estado do autômato
            const int SEEK = 0;
            const int SEEK_END_FIELD_NAME = 1;
            const int JOIN_KEY = 2;
            const int SEEK_END_PARAM_NAME = 3;
            const int EXIT = 4;
            const int OPERATOR_KEY = 5;
            const int SEEK_END_BETWEEN = 6;
            const int BETWEEN_KEY = 7;
            const int SEEK_END_PARAM_NAME_BETWEEN = 8;
            const int A_KEY = 9;
            const int N_KEY = 10;
            const int SEEK_END_PARAM_BETWEEN_AND = 11;
            const int SEEK_END_PARAM_NAME_BETWEEN_AND = 12;
            const int EXIT_BETWEEN_AND = 13;
            const int SEEK_LIKE = 14;
            const int SEEK_END_PARAM_LIKE = 15;
            const int SEEK_END_PARAM_NAME_LIKE = 16;
            const int EXIT_LIKE = 17;

            // The keyword checks look for B, L, A and ND in upper case, so the SQL must already be
            // upper-cased.
            int estado = SEEK;

            int beginIndexFieldName = 0;
            int endIndexFieldName = 0;
            int beginIndexParameterName = 0;
            int endIndexParameterName = 0;
            int contOrigem = 0;
            int contOrigemLike = 0;

            bool nextWhere = false;

            // Records the current parameter with the field whose indexes are active. When the
            // field was cut after a dot, the start is walked back to the previous blank,
            // parenthesis or operator so the table or alias is included. One extra character is
            // taken as needed and , ( ) < > = are stripped, so (CAMPO= yields CAMPO.
            Action addDictionaryCommand = () =>
            {
                string paramName = sql.Substring(beginIndexParameterName, endIndexParameterName - beginIndexParameterName + 1).Trim();
                string campo = string.Empty;

                // A field start of 0 counts as no field, so the parameter maps to an empty string.
                if (beginIndexFieldName > 0)
                {
                    bool isSelect = sql[beginIndexFieldName - 1] == '.';

                    if (isSelect)
                    {
                        while (!new char[] { ' ', '(', ')', '<', '>', '=' }.Contains(sql[beginIndexFieldName]))
                            beginIndexFieldName--;
                        beginIndexFieldName++;
                    }

                    if (sql[beginIndexFieldName - 1] == ' ' || sql[beginIndexFieldName - 1] == '.')
                        campo = sql.Substring(beginIndexFieldName, (endIndexFieldName - beginIndexFieldName) + 2);
                    else
                        campo = sql.Substring(beginIndexFieldName - 1, (endIndexFieldName - beginIndexFieldName) + 2);

                    var charReplaceArray = new string[] { ",", "(", ")", "<", ">", "=" };
                    foreach (var item in charReplaceArray)
                    {
                        campo = campo.Replace(item, string.Empty);
                    }
                    campo = campo.Trim();
                }

                if (!fieldNames.ContainsKey(paramName))
                    fieldNames.Add(paramName, campo);
            };

            for (int i = 0; i < sql.Length; i++)
            {
                char ch = sql[i];
                string nextCh = null;
                string prevCh = null;

                if (i + 1 < sql.Length)
                    nextCh = sql[i + 1].ToString();

                if (i - 1 > -1)
                    prevCh = sql[i - 1].ToString();

                switch (estado)
                {
                    case SEEK:

                        // nextWhere is set when a blank ends a field name: the field indexes
                        // survive one pass through SEEK so an operator after that blank still
                        // pairs with the field, which relies on the single spacing of the input.
                        if (!nextWhere)
                        {
                            beginIndexFieldName = 0;
                            endIndexFieldName = 0;
                            beginIndexParameterName = 0;
                            endIndexParameterName = 0;
                        }
                        else
                        {
                            nextWhere = false;
                        }

                        if (ch == ' ')
                        {
                            estado = SEEK;
                        }
                        else if (ch == 'B')
                        {
                            // contOrigem remembers the state to return to when the letters after B
                            // are not ETWEEN; contOrigemLike does the same for IKE after L.
                            contOrigem = SEEK;
                            estado = BETWEEN_KEY;
                        }
                        else if (ch == 'L')
                        {
                            contOrigemLike = SEEK;
                            estado = SEEK_LIKE;
                        }
                        else
                        {
                            if (char.IsLetter(ch) || ch == '_' || ch == '#' || ch == '(' || ch == '@' || ch == '$')
                            {
                                beginIndexFieldName = i;
                                endIndexFieldName = i;
                                estado = SEEK_END_FIELD_NAME;
                            }
                            else
                            {
                                if (ch == '=')
                                {
                                    estado = JOIN_KEY;
                                }
                                else if (ch == '>' || ch == '<')
                                {
                                    estado = OPERATOR_KEY;
                                }
                                else if (ch == ':' && nextCh != "=")
                                {
                                    // A colon followed by = is an assignment (:=), not a
                                    // parameter, so only a colon without it starts a name.
                                    beginIndexParameterName = i;
                                    endIndexParameterName = i;
                                    estado = SEEK_END_PARAM_NAME;
                                }
                                else
                                {
                                    estado = SEEK;
                                }
                            }
                        }
                        break;

                    case SEEK_END_FIELD_NAME:

                        if (ch == '=')
                        {
                            estado = JOIN_KEY;
                        }
                        else if (ch == '<' || ch == '>')
                        {
                            estado = OPERATOR_KEY;
                        }
                        else if (ch == 'B')
                        {
                            contOrigem = SEEK_END_FIELD_NAME;
                            estado = BETWEEN_KEY;
                        }
                        else if (ch == 'L')
                        {
                            contOrigemLike = SEEK_END_FIELD_NAME;
                            estado = SEEK_LIKE;
                        }
                        else if (ch == ' ')
                        {
                            nextWhere = true;
                            estado = SEEK;
                        }
                        else
                        {
                            if (char.IsLetterOrDigit(ch) || ch == '_' || ch == '#' || ch == '(' || ch == '@' || ch == '$')
                            {
                                endIndexFieldName = i;
                                estado = SEEK_END_FIELD_NAME;
                            }
                            else
                            {
                                if (ch == '.')
                                {
                                    // After a dot the field restarts at the next character, so
                                    // T.DATA keeps DATA here, and the increment skips that first
                                    // character, already counted.
                                    beginIndexFieldName = i + 1;
                                    endIndexFieldName = i + 1;
                                    i++;
                                    estado = SEEK_END_FIELD_NAME;
                                }
                                else if (ch == ':' && nextCh != "=")
                                {
                                    beginIndexParameterName = i;
                                    endIndexParameterName = i;
                                    estado = SEEK_END_PARAM_NAME;
                                }
                                else
                                {
                                    estado = SEEK;
                                }
                            }
                        }
                        break;

                    case JOIN_KEY:

                        if (ch == ' ')
                        {
                            estado = JOIN_KEY;
                        }
                        else if (ch == ':' && nextCh != "=")
                        {
                            beginIndexParameterName = i;
                            endIndexParameterName = i;
                            estado = SEEK_END_PARAM_NAME;
                        }
                        else
                        {
                            estado = SEEK;
                        }

                        break;

                    case OPERATOR_KEY:

                        // From < or >, a following = or the > of <> completes the operator; a
                        // blank keeps waiting for the parameter.
                        if (ch == '=' || (prevCh == "<" && ch == '>'))
                        {
                            estado = JOIN_KEY;
                        }
                        else if (ch == ':' && nextCh != "=")
                        {
                            estado = SEEK_END_PARAM_NAME;
                            beginIndexParameterName = i;
                            endIndexParameterName = i;
                        }
                        else if (ch == ' ')
                        {
                            estado = OPERATOR_KEY;
                        }
                        else
                        {
                            estado = SEEK;
                        }

                        break;

                    case BETWEEN_KEY:

                        // When ETWEEN follows, i jumps to its last letter; otherwise the state
                        // returns to where B was met and i-- makes the loop process the character
                        // after B again in that state.
                        if (sql.Length > i + 6 && sql.Substring(i, 6) == "ETWEEN")
                        {
                            estado = SEEK_END_BETWEEN;
                            i = i + 5;
                        }
                        else
                        {
                            estado = contOrigem;
                            i--;
                        }

                        break;

                    case SEEK_END_BETWEEN:

                        if (ch == ' ')
                        {
                            estado = SEEK_END_BETWEEN;
                        }
                        else if (ch == ':' && nextCh != "=")
                        {
                            beginIndexParameterName = i;
                            endIndexParameterName = i;
                            estado = SEEK_END_PARAM_NAME_BETWEEN;
                        }
                        else
                        {
                            estado = SEEK;
                        }

                        break;

                    case SEEK_END_PARAM_NAME_BETWEEN:

                        if (char.IsLetterOrDigit(ch) || ch == '_' || ch == '#' || ch == '(' || ch == '@' || ch == '$')
                        {
                            endIndexParameterName = i;
                            estado = SEEK_END_PARAM_NAME_BETWEEN;
                        }
                        else if (ch == ' ')
                        {
                            // A blank after the first BETWEEN parameter records it and then
                            // expects AND; any other character drops the match.
                            addDictionaryCommand();

                            estado = A_KEY;
                        }
                        else
                        {
                            estado = SEEK;
                        }

                        break;

                    case A_KEY:

                        if (ch == 'A')
                        {
                            estado = N_KEY;
                        }
                        else
                        {
                            estado = SEEK;
                        }

                        break;

                    case N_KEY:

                        // The A was consumed in A_KEY, so ND must follow it.
                        if (sql.Length > i + 2 && sql.Substring(i, 2) == "ND")
                        {
                            estado = SEEK_END_PARAM_BETWEEN_AND;
                            i = i + 1;
                        }
                        else
                        {
                            estado = SEEK;
                        }

                        break;

                    // Waits for the second BETWEEN parameter, passing over any character that is
                    // not a colon.
                    case SEEK_END_PARAM_BETWEEN_AND:

                        if (ch == ' ')
                        {
                            estado = SEEK_END_PARAM_BETWEEN_AND;
                        }
                        else if (ch == ':' && nextCh != "=")
                        {
                            beginIndexParameterName = i;
                            endIndexParameterName = i;
                            estado = SEEK_END_PARAM_NAME_BETWEEN_AND;
                        }

                        break;

                    case SEEK_END_PARAM_NAME_BETWEEN_AND:

                        if (char.IsLetterOrDigit(ch) || ch == '_' || ch == '#' || ch == '(' || ch == '@' || ch == '$')
                        {
                            endIndexParameterName = i;
                            estado = SEEK_END_PARAM_NAME_BETWEEN_AND;
                        }
                        else
                        {
                            // Recording for the second parameter happens in EXIT_BETWEEN_AND on
                            // the next iteration.
                            estado = EXIT_BETWEEN_AND;
                        }

                        break;

                    case EXIT_BETWEEN_AND:

                        addDictionaryCommand();

                        estado = SEEK;

                        break;

                    case SEEK_END_PARAM_NAME:

                        // Plain comparison parameters may contain dots. The terminating character
                        // is handed back with i-- to the EXIT state, which records the pair, and
                        // scanning resumes in SEEK after it.
                        if (char.IsLetterOrDigit(ch) || ch == '_' || ch == '#' || ch == '(' || ch == '@' || ch == '$' || ch == '.')
                        {
                            endIndexParameterName = i;
                            estado = SEEK_END_PARAM_NAME;
                        }
                        else
                        {
                            estado = EXIT;
                            i--;
                        }

                        break;

                    case SEEK_LIKE:

                        // Same lookahead pattern as BETWEEN, checking IKE after L.
                        if (sql.Length > i + 3 && sql.Substring(i, 3) == "IKE")
                        {
                            estado = SEEK_END_PARAM_LIKE;
                            i = i + 2;
                        }
                        else
                        {
                            estado = contOrigemLike;
                            i--;
                        }

                        break;

                    case SEEK_END_PARAM_LIKE:

                        if (ch == ' ')
                        {
                            estado = SEEK_END_PARAM_LIKE;
                        }
                        else if (ch == ':' && nextCh != "=")
                        {
                            beginIndexParameterName = i;
                            endIndexParameterName = i;
                            estado = SEEK_END_PARAM_NAME_LIKE;
                        }
                        else
                        {
                            estado = SEEK;
                        }

                        break;

                    case SEEK_END_PARAM_NAME_LIKE:

                        if (char.IsLetterOrDigit(ch) || ch == '_' || ch == '#' || ch == '(' || ch == '@' || ch == '$')
                        {
                            endIndexParameterName = i;
                            estado = SEEK_END_PARAM_NAME_LIKE;
                        }
                        else
                        {
                            estado = EXIT_LIKE;
                        }

                        break;

                    case EXIT_LIKE:

                        addDictionaryCommand();
                        estado = SEEK;

                        break;

                    case EXIT:

                        addDictionaryCommand();
                        estado = SEEK;

                        break;
                }
            }
            return fieldNames;
        }

        /// <summary>
        /// Fills dsTables with empty schemas of the tables named in the SQL. The strict extractor
        /// also fills the alias map; if it throws, the error is traced and a word split of the FROM
        /// clause is used instead, without aliases.
        /// </summary>
        private void GetTableList(string sqlOriginal, DataSet dsTables, Hashtable tableAlias)
        {
            SortedSet<string> tableNames;
            try
            {
                tableNames = StrictGetTableList(sqlOriginal, tableAlias);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(@"GetTableList - Erro ao buscar tabelas:" + "\n" + e.ToString() + "\n" + "Senteça:" + "\n" + sqlOriginal);
                tableNames = LooseGetTableList(sqlOriginal);
            }
            AddTablesToList(tableNames, dsTables);
        }

        /// <summary>
        /// Skips reserved words, plain numbers and blanks, then loads each remaining name with an
        /// empty-result query (WHERE 1 = 0) into dsTables. A name that fails as a table, such as an
        /// alias or a column left in by the loose list, is silently skipped.
        /// </summary>
        private void AddTablesToList(SortedSet<string> tableNames, DataSet dsTables)
        {
            foreach (string tableName in tableNames)
            {
                if (!IsValidTableName(tableName)) continue;
                if (string.IsNullOrEmpty(tableName.Trim()))
                    continue;
                try
                {
                    DataTable table = DBS.QuerySelect(tableName, "SELECT * FROM " + tableName + " (NOLOCK) WHERE 1 = 0 /*NOCACHE*/");
                    if (!dsTables.Tables.Contains(tableName))
                        dsTables.Tables.Add(table);
                }
                catch
                {
                }
            }
        }

        private SortedSet<string> StrictGetTableList(string sqlOriginal, Hashtable tableAlias)
        {
            return Data.RMSSQLTablesExtractor.Extract(sqlOriginal, tableAlias);
        }

        /// <summary>
        /// Takes the FROM clause text from GetSQLClause and splits it into words on blank, comma,
        /// parenthesis and comparison characters; table names, aliases, JOIN keywords and ON
        /// operands all land in the sorted set, to be weeded out by AddTablesToList.
        /// </summary>
        private SortedSet<string> LooseGetTableList(string sqlOriginal)
        {
            string sql = sqlOriginal;
            string sqlFrom = "";

            while (sql.IndexOf("FROM") > 0)
            {
                sqlFrom = sqlFrom + " " + GetSQLClause(sql, SQLClause.From);
                sql = sql.Substring(sql.IndexOf("FROM"));
            }

            bool skipParser = DBS.SkipParser;
            DBS.SkipParser = true;
            var dq = new SortedSet<string>();
            try
            {
                // Upper-cased and trimmed so the split starts on a word.
                sql = sqlFrom.ToUpper().Trim();
                while (!string.IsNullOrEmpty(sql))
                {
                    string str1 = RetiraPalavra(ref sql, " ,()=<>");
                    if (!string.IsNullOrEmpty(str1))
                        dq.Add(str1);
                }
            }
            finally
            {
                DBS.SkipParser = skipParser;
            }

            return dq;
        }

        /// <summary>
        /// Rejects blank names, reserved words (exact after upper-casing) and all-digit names.
        /// </summary>
        private bool IsValidTableName(string tableName)
        {
            if (string.IsNullOrEmpty(tableName.Trim()))
                return false;
            return !IsReservedSQLKeyword(tableName) && !IsNumber(tableName);
        }

        private static bool IsNumber(string tableName)
        {
            return Regex.IsMatch(tableName, @"^[0-9]+$");
        }

        /// <summary>
        /// Words that cannot be table names, compared whole after upper-casing; +, * and ' are
        /// listed because the loose word split does not use them as separators, so they can appear
        /// as words.
        /// </summary>
        private readonly static ReadOnlyCollection<string> ReservedSQLStatements = new ReadOnlyCollection<string>(new string[]
        {
            "ALTER",
            "AND",
            "AS",
            "BEGIN",
            "BETWEEN",
            "BY",
            "CASE",
            "CAST",
            "COLUMN",
            "COMMIT",
            "CURSOR",
            "DATETIME",
            "DISTINCT",
            "DROP",
            "ELSE",
            "END",
            "EXECUTE",
            "EXISTS",
            "FROM",
            "GROUP",
            "HAVING",
            "IF",
            "IN",
            "INNER",
            "INTO",
            "JOIN",
            "LEFT",
            "LIKE",
            "NOLOCK",
            "NULL",
            "ON",
            "OR",
            "ORDER",
            "OUTER",
            "RIGHT",
            "SELECT",
            "TABLE",
            "THEN",
            "TOP",
            "TRANSACTION",
            "UNION",
            "UPDATE",
            "VALUES",
            "VARCHAR",
            "WHEN",
            "WHERE",
            "WITH",
            "+",
            "*",
            "'",
        });

        private bool IsReservedSQLKeyword(string tableName)
        {
            tableName = tableName.ToUpper();
            foreach (string reservedKeyword in ReservedSQLStatements)
            {
                if (tableName == reservedKeyword)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Cuts the leading word from st, up to the first separator, and returns it; st loses the
        /// word and then every leading separator, or only one when retiraMultiplosSep is false.
        /// Example: T1 A, T2 with blank and comma as separators returns T1 and leaves A, T2. A
        /// leading separator gives an empty word but is still removed, so the caller's loop makes
        /// progress.
        /// </summary>
        private string RetiraPalavra(ref string st, string separadores)
        {
            return RetiraPalavra(ref st, separadores, true);
        }

        private string RetiraPalavra(ref string st, string separadores, bool retiraMultiplosSep)
        {
            string word = "";
            int i = 0;
            while (i < st.Length)
            {
                if (separadores.Contains(st[i].ToString()))
                    break;
                word = word + st[i];
                i++;
            }
            // The word is a prefix of st, so IndexOf finds it at 0; an empty word removes nothing.
            st = st.Remove(st.IndexOf(word), word.Length);
            if (retiraMultiplosSep)
            {
                while (!string.IsNullOrEmpty(st) && separadores.Contains(st[0].ToString()))
                    st = st.Substring(1);
            }
            else
            {
                //if not remove multiples separators
                //then remove just one if the separator is on the 1st char
                if (!string.IsNullOrEmpty(st) && separadores.Contains(st[0].ToString()))
                    st = st.Substring(1);
            }
            return word;
        }

        /// <summary>
        /// GetParamSufix returns a blank when there is no _X suffix, and a blank is not among
        /// DNSVH.
        /// </summary>
        private bool HasTypeSufix(string paramName)
        {
            return "DNSVH".Contains(GetParamSufix(paramName));
        }

        /// <summary>
        /// Names longer than two characters whose second-to-last character is _ yield their last
        /// character: DATA_D gives D, DATA gives a blank, and _D, being too short, gives a blank.
        /// </summary>
        private string GetParamSufix(string paramName)
        {
            if (paramName.Length > 2)
            {
                string sufix = paramName.Substring(paramName.Length - 2, 2);
                if (sufix[0] == '_')
                    return sufix[1].ToString();
            }
            return " ";
        }

        /// <summary>
        /// Indexes the enum's value array by the clause's integer value, so the values must run 0,
        /// 1, 2 and so on; after the last clause it wraps to the first.
        /// </summary>
        private SQLClause GetNextClause(SQLClause sqlClause)
        {
            SQLClause[] clausulas = (SQLClause[])Enum.GetValues(typeof(SQLClause));
            int pos = (int)sqlClause;
            if (pos + 1 >= clausulas.Length)
                return clausulas[0];
            else
                return clausulas[pos + 1];
        }

        /// <summary>
        /// Checks that the SQL can be prepared: double quotes outside literals become single quotes
        /// unless a backslash precedes them, and context variables, with or without a colon, then
        /// parameters, become NULL. On DBS with SQL Server only the schema is read; on DBS with
        /// another database the (0=1) version is executed; with an external connection string
        /// nothing runs after the rewrite. Any error becomes errorMessage and the result is false.
        /// </summary>
        private bool TestSQL(string sql, string connStr, out string errorMessage)
        {
            errorMessage = "";
            string sqlTeste = NormalizeSQL(sql);
            // Alterando conversão de '" para '\' para não afetar Nomes de colunas com espaço Ex: "NOME PESSOA"
            bool isLiteralString = false;
            StringBuilder builder = new StringBuilder(sql);
            for (var i = 0; i < builder.Length; i++)
            {
                if (builder[i] == '\'' && builder.Length != (i + 1) && builder[i + 1] != '\'')
                    isLiteralString = !isLiteralString;

                if (builder[i] == '"' && !isLiteralString)
                {
                    // A backslash before the quote keeps it a double quote, and here the backslash
                    // stays in the text.
                    if (((i - 1) >= 0) && (builder[i - 1] == '\\')) continue; // caso a barra invertida antes da aspa esteja fora do range da virgula
                    builder[i] = '\'';
                }
            }
            sqlTeste = builder.ToString();

            foreach (string contextVar in SOLRITRAContextVarResolver.GetVarList())
            {
                // Each replacement upper-cases the whole text again, so the SQL sent onward is
                // upper-case even inside literals.
                sqlTeste = sqlTeste.ToUpperInvariant().Replace(":" + contextVar, "NULL");
                sqlTeste = sqlTeste.ToUpperInvariant().Replace(contextVar, "NULL");
            }

            try
            {
                sqlTeste = ReplaceParameters(sqlTeste);
                if (string.IsNullOrEmpty(connStr) && DBS.IsSqlServer)
                {
                    DBS.GetSchemaExt(sqlTeste);
                }
                else
                {
                    var result = TryOptimizeSQL(sqlTeste);
                    if (!IsExternalDatabase(connStr))
                        ExecSQL(result.Item1, connStr, result.Item2);
                }
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
            }
            return errorMessage == "";
        }

        /// <summary>
        /// Used with a derived-table wrapper for SQL that has no WHERE, so it returns no rows.
        /// </summary>
        private const string WHERE_SCHEMA = " WHERE (0=1) ";
        private const string WHERE_CLAUSE = "WHERE";

        /// <summary>
        /// Makes the SQL return no rows while keeping its columns: every blank-surrounded WHERE,
        /// and every one after a CRLF, gets (0=1) AND in front of its condition; SQL with no
        /// upper-case WHERE is wrapped as SELECT * FROM (...) TABSCHEMA WHERE (0=1). Example:
        /// SELECT A FROM T WHERE B = :P becomes SELECT A FROM T WHERE (0=1)  AND B = :P with one
        /// DBNull value.
        /// </summary>
        private (string, object[]) TryOptimizeSQL(string sqlTeste)
        {
            sqlTeste = Regex.Replace(sqlTeste, " WHERE ", " WHERE (0=1)  AND ", RegexOptions.IgnoreCase);
            sqlTeste = Regex.Replace(sqlTeste, "\r\nWHERE ", " WHERE (0=1)  AND ", RegexOptions.IgnoreCase);
            // Contains is case-sensitive; the replacements above write WHERE in upper case, so any
            // where they matched counts here.
            if (!sqlTeste.Contains(WHERE_CLAUSE))
                sqlTeste = ("SELECT * FROM (" + sqlTeste + ") TABSCHEMA " + WHERE_SCHEMA).Trim();
            var genericParams = GetGenericParams(ref sqlTeste);
            return (sqlTeste, genericParams);
        }

        /// <summary>
        /// Substitui os parâmetros da consulta SQL pelo tipo especificado.
        /// Caso o tipo de um parâmetro não seja encontrado, este é substituído pelo valor "NULL".
        /// </summary>
        /// <param name="sqlTeste"></param>
        /// <returns></returns>
        private string ReplaceParameters(string sqlTeste, bool getParamsTypeFromDB = true)
        {
            DataTable parametros = SOLRITRAConsSQLItem.GetSQLParameters(DBS, sqlTeste, getParamsTypeFromDB);
            ArrayList arrayParam = new ArrayList();
            //Separa os parâmetros em ordem decrescente de tamanho do nome, para que um parâmetro não trunque o outro.
            foreach (DataRow row in parametros.Rows)
                arrayParam.Add(row["NOME"]);
            arrayParam.Sort(new ParamSortClass());

            //substitui os nomes dos parâmetros pelo valor NULL.
            foreach (string nomeParam in arrayParam)
                sqlTeste = sqlTeste.Replace(":" + nomeParam, "NULL");
            return sqlTeste;
        }

        /// <summary>
        /// One DBNull per parameter the parser finds, so the positional count matches the text.
        /// </summary>
        private object[] GetGenericParams(ref string sqlTeste)
        {
            string sqlOut;
            ArrayList param;

            SQLParser.Parse(sqlTeste, out sqlOut, out param, DBS.ProviderType);
            //preenche o array com valores quaisquer
            object[] res = new object[param.Count];
            for (int i = 0; i < param.Count; i++)
            {
                res[i] = DBNull.Value;
            }
            return res;
        }

        /// <summary>
        /// Método que retorna o tipo de database usado.
        /// </summary>
        /// <returns>
        /// string: retorna o nome do enum.
        /// </returns>
        public virtual string GetDatabaseType()
        {
            return DBS.DatabaseType.ToString();
        }

        #endregion Validando Parametros Method's

        /// <summary>
        /// Words that make IsSelect fail when they appear outside comments and string literals,
        /// matched whole against the upper-cased text; INTO blocks SELECT INTO too. The list is
        /// public and mutable, so a change affects later checks on this instance.
        /// </summary>
        public List<string> badTokens = new List<string> { "INTO", "INSERT", "DELETE", "UPDATE", "EXEC", "DROP", "CREATE", "GRANT", "ALTER", "SHUTDOWN", "TRUNCATE" };

        private TGSqlParser _gparser = null;

        /// <summary>
        /// Created on first use for the database of DBS (SQL Server, Oracle or DB2) and then reused
        /// by this instance; any other database throws NotImplementedException with the type name.
        /// Each use overwrites SqlText, so calls must not overlap on one instance.
        /// </summary>
        private TGSqlParser GParser
        {
            get
            {
                if (_gparser == null)
                {
                    if (DBS.IsSqlServer)
                        _gparser = new TGSqlParser(TDbVendor.DbVMssql);
                    else if (DBS.IsOracle)
                        _gparser = new TGSqlParser(TDbVendor.DbVOracle);
                    else if (DBS.IsDB2)
                        _gparser = new TGSqlParser(TDbVendor.DbVDB2);
                    else
                        throw new NotImplementedException(DBS.DatabaseType.ToString());
                }

                return _gparser;
            }
        }

        /// <summary>
        /// Checks syntax with the vendor parser. Outside SQL Server, (NOLOCK) is commented out in
        /// the local copy so the parser accepts it. On failure each error contributes its number,
        /// type, token, position when known and hint when non-blank, followed by a blank line.
        /// </summary>
        public virtual bool VerificarSintaxeSql(string sql, out string errorMessages)
        {
            const string NOLOCK = "(NOLOCK)";
            const string NOLOCKCOMENTADO = "/*(NOLOCK)*/";
            if (!DBS.IsSqlServer) SOLRITRAStringUtils.ReplaceAll(NOLOCK, false, NOLOCKCOMENTADO, ref sql, false, false);
            errorMessages = string.Empty;

            GParser.SqlText.Text = sql;
            // Parse returns 0 when the text is valid.
            int res = GParser.Parse();

            if (res != 0)
            {
                StringBuilder errorSqlBuilder = new StringBuilder();

                for (int i = 0; i < GParser.ErrorCount; i++)
                {
                    errorSqlBuilder.AppendLine(string.Format(Resources.SLibParseSqlErroNumero, (i + 1)));
                    errorSqlBuilder.AppendLine(string.Format(Resources.SLibParseSqlTipoErro, GParser.SyntaxErrors[i].ErrorType));
                    errorSqlBuilder.AppendLine(string.Format(Resources.SLibParseSqlIdentifInvalido, GParser.SyntaxErrors[i].Token));
                    // An XPosition of -1 means no position is known, so that line is left out.
                    if (GParser.SyntaxErrors[i].XPosition != -1)
                        errorSqlBuilder.AppendLine(string.Format(Resources.SLibParseSqlPosicaoErro, GParser.SyntaxErrors[i].XPosition, GParser.SyntaxErrors[i].YPosition));
                    if (!string.IsNullOrEmpty(GParser.SyntaxErrors[i].Hint.Trim()))
                        errorSqlBuilder.AppendLine(string.Format(Resources.SLibParseSqlDica, GParser.SyntaxErrors[i].Hint));

                    errorSqlBuilder.AppendLine(string.Empty);
                }
                // Removes the last two characters, the line break of the final blank line when
                // NewLine is CR LF.
                errorSqlBuilder.Length -= 2;
                errorMessages = errorSqlBuilder.ToString();

                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Pretty-prints SQL after a syntax check. The :ESPELHO# token is swapped for an underscore
        /// spelling while the parser sees the text and swapped back at the end; outside SQL Server
        /// (NOLOCK) is commented out during printing and restored when any was replaced. A failed
        /// syntax check returns the text unformatted with the error messages.
        /// </summary>
        public virtual string FormatSql(string inputSql, out string errorMessage)
        {
            inputSql = ReplaceMirrorsDelphiInSQL(inputSql);

            if (!VerificarSintaxeSql(inputSql, out errorMessage))
                return inputSql;

            // All formatting options are assigned on every call, before PrettyPrint runs.
            gFmtOpt.Select_keywords_alignOption = TAlignOption.AlignRight;
            gFmtOpt.case_keywords = TCaseOption.cLower;
            gFmtOpt.case_funcname = TCaseOption.cLower;
            gFmtOpt.Select_Columnlist_Style = TAlignStyle.CompactWithNewLine;
            gFmtOpt.Insert_keywords_alignOption = TAlignOption.AlignRight;
            gFmtOpt.Insert_Columnlist_Style = TAlignStyle.CompactWithNewLine;
            gFmtOpt.Insert_Valuelist_Style = TAlignStyle.CompactWithNewLine;
            gFmtOpt.Select_fromclause_Style = TAlignStyle.CompactWithNewLine;
            gFmtOpt.Select_Orderby_Style = TAlignStyle.CompactWithNewLine;
            gFmtOpt.Select_Groupby_Style = TAlignStyle.CompactWithNewLine;
            gFmtOpt.LinefeedsComma_option = TLinefeedsCommaOption.lcoAfterComma;
            gFmtOpt.LinefeedsAndOr_option = TLinefeedsAndOrOption.linfeedsBeforeAndOr;
            gFmtOpt.Delete_keywords_alignOption = TAlignOption.AlignRight;
            gFmtOpt.Update_keywords_alignOption = TAlignOption.AlignRight;
            gFmtOpt.Update_Columnlist_Style = TAlignStyle.CompactWithNewLine;
            gFmtOpt.Expression_Align_Style = TAlignStyle.CompactWithNewLine;
            gFmtOpt.VarAlign_option = TAlignOption.AlignRight;
            gFmtOpt.Parameters_Style = TAlignStyle.CompactWithNewLine;
            gFmtOpt.Parameters_align_option = TAlignOption.AlignRight;
            gFmtOpt.Parameters_Comma = TLinefeedsCommaOption.lcoAfterComma;
            gFmtOpt.Createtable_Fieldlist_Style = TAlignStyle.CompactWithNewLine;
            gFmtOpt.Createtable_Fieldlist_Align_option = TAlignOption.AlignRight;
            gFmtOpt.Createtable_Fieldlist_Comma_option = TLinefeedsCommaOption.lcoAfterComma;
            gFmtOpt.AndOrUnderWhere = false;
            gFmtOpt.AlignAliasInSelectList = true;
            gFmtOpt.EmptyLines = TEmptyLinesOption.NoKeep;
            gFmtOpt.case_identifier = TCaseOption.cLower;
            errorMessage = string.Empty;

            const string NOLOCK = "(NOLOCK)";
            const string NOLOCKCOMENTADO = "/*(NOLOCK)*/";

            int replaceQtd = 0;

            if (!DBS.IsSqlServer)
            {
                // replaceQtd counts the commented-out hints so the restore step runs only when
                // something was replaced.
                replaceQtd = SOLRITRAStringUtils.ReplaceAll(NOLOCK, false, NOLOCKCOMENTADO, ref inputSql, false, false);
            }

            GParser.SqlText.Text = inputSql;
            int res = GParser.PrettyPrint();

            // 0 means success and -1 a fatal error; any other code gives the ordinary error
            // message, and in both error cases the text stays as it was before printing.
            if (res == 0)
                inputSql = GParser.FormattedSqlText.Text;
            else if (res == -1)
                errorMessage = string.Format(Resources.SLibParseSqlErroFatal, GParser.ErrorMessages);
            else
                errorMessage = string.Format(Resources.SLibParseSqlErro, GParser.ErrorMessages);

            if (replaceQtd > 0)
                SOLRITRAStringUtils.ReplaceAll(NOLOCKCOMENTADO, false, NOLOCK, ref inputSql, false, false);

            // Joins a context parameter prefix split by a blank, :$ X, back into :$X.
            SOLRITRAStringUtils.ReplaceAll(":$ ", false, ":$", ref inputSql, false, false);
            inputSql = ReplaceMirrorsDelphiInSQL(inputSql);
            
            return inputSql;
        }

        /// <summary>
        /// Toggles between the two spellings: text containing :ESPELHO# gets the underscore
        /// spelling, and any other text has the underscore spelling turned back.
        /// </summary>
        private string ReplaceMirrorsDelphiInSQL(string sql)
        {
            if (sql.Contains(":ESPELHO#"))
                return sql.Replace(":ESPELHO#", ":__E_S_P__E__L_H_O_");
            else
                return sql.Replace(":__E_S_P__E__L_H_O_", ":ESPELHO#");
        }

        #region Executing StoredProcedures

        /// <summary>
        /// Calls a procedure on SQL Server or Oracle, returning null for other databases, with one
        /// parameter per row, typed from the name suffix or from a type name in a Tipo column. The
        /// rows of the first result set are copied into a new table whose columns follow the
        /// reader's names and types.
        /// </summary>
        public virtual DataTable RunStoredProcedure(string procedure, DataTable parameters)
        {
            DataTable result = new DataTable();

            if (!DBS.IsOracle && !DBS.IsSqlServer)
                return null;
            string parametrosSP = string.Empty;

            for (int c = 0; c < parameters.Rows.Count; c++)
            {
                if (!string.IsNullOrEmpty(parametrosSP))
                    parametrosSP += ",";
                if (DBS.IsSqlServer)
                    parametrosSP += parameters.Rows[c]["Nome"] + "=" + ":" + (c + 1);
                else
                    parametrosSP += parameters.Rows[c]["Nome"] + "=>" + ":" + (c + 1);
            }

            // DBS.CreateCommand receives the procedure name; CommandText and CommandType are then
            // set for a procedure call.
            using (DbCommand cmd = DBS.CreateCommand(procedure, null))
            {
                cmd.CommandText = procedure;

                cmd.CommandType = CommandType.StoredProcedure;

                foreach (DataRow row in parameters.Rows)
                {
                    DbParameter DbParameter = DBS.CreateParameter();
                    DbParameter.ParameterName = SOLRITRAConvert.ToString(row["Nome"]);
                    DbParameter.Value = row["Valor"];
                    // Type.GetType returns null for a name it cannot resolve, and GetParamDbType
                    // then falls back to the suffix rules.
                    if (parameters.Columns.Contains("Tipo") && !string.IsNullOrEmpty(row["Tipo"].ToString()))
                        DbParameter.DbType = GetParamDbType(DbParameter.ParameterName, Type.GetType(row["Tipo"].ToString()));
                    else
                        DbParameter.DbType = GetParamDbType(DbParameter.ParameterName);
                    cmd.Parameters.Add(DbParameter);
                }
                using (var reader = cmd.ExecuteReader())
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        result.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
                    }

                    while (reader.Read())
                    {
                        DataRow row = result.NewRow();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            row[i] = reader[i];
                        }

                        result.Rows.Add(row);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the procedure's parameter names in a Nome column plus an empty string Valor
        /// column. owner.proc is split; on SQL Server a bare name gets owner dbo, on Oracle
        /// ALL_ARGUMENTS is used with an owner and USER_ARGUMENTS without, ordered by position.
        /// Other databases get a table with only Valor.
        /// </summary>
        public virtual DataTable GetProcedureParameters(string procedure)
        {
            DataTable parameters = new DataTable();
            string[] arrayProc = procedure.Split('.');
            bool ownerParam = arrayProc.Length == 2;
            if (!ownerParam)
            {
                if (DBS.IsSqlServer)
                    arrayProc = new string[2] { "dbo", procedure };
            }

            // syscolumns also holds procedure parameters, reached through the sysobjects row of
            // type P owned by the sysusers name.
            if (DBS.IsSqlServer)
                parameters = DBS.QuerySelect("PARAMETERS", @"SELECT SYSCOLUMNS.NAME AS Nome
            FROM SYSOBJECTS
              JOIN SYSUSERS ON SYSUSERS.UID = SYSOBJECTS.UID AND SYSUSERS.NAME = :1
              JOIN SYSCOLUMNS ON SYSCOLUMNS.ID = SYSOBJECTS.ID  
            WHERE SYSOBJECTS.XTYPE = 'P' AND SYSOBJECTS.NAME = :2", arrayProc[0], arrayProc[1]);
            else if (DBS.IsOracle)
            {
                if (ownerParam)
                {
                    parameters = DBS.QuerySelect("PARAMETERS", @"SELECT ALL_ARGUMENTS.ARGUMENT_NAME AS Nome
            FROM ALL_ARGUMENTS
            WHERE	ALL_ARGUMENTS.OBJECT_NAME = :1 AND ALL_ARGUMENTS.OWNER = :2 ORDER BY POSITION", arrayProc[1], arrayProc[0]);
                }
                else
                {
                    // UPPER(OBJECT_NAME) is compared with the name as given, so the name must be
                    // passed in upper case to match.
                    parameters = DBS.QuerySelect("PARAMETERS", @"SELECT ARGUMENT_NAME AS Nome
            FROM USER_ARGUMENTS
            WHERE	UPPER(OBJECT_NAME) = :1 ORDER BY POSITION", procedure);
                }
            }

            parameters.Columns.Add("Valor", typeof(string));
            return parameters;
        }

        #endregion Executing StoredProcedures

        #region Métodos Privados

        /// <summary>
        /// Reads the cached boolean system parameter that chooses AND over OR when joining profile
        /// filters; captions and descriptions are passed along with the key.
        /// </summary>
        private static bool ConcatProfileFilterWithAnd()
        {
            SOLRITRASystemParameter<Boolean> cachedParameter = SOLRITRASystemParameter<bool>.GetCachedParameter(SystemParameters.ConcatProfileFilterWithAndOnConsSQL,
                Resources.SLibCaptionConcatFilterInConsSQL,
                SystemSourceParameters.FilterProfile,
                Resources.SLibEnumSysParamSourceProfileFilter,
                Resources.SLibDescriptionConcatFilterInConsSQL);

            return cachedParameter.Value;
        }

        #endregion Métodos Privados

        /// <summary>
        /// Usado no Sort para facilitar a substituição de parâmetros pela técnica de troca de partes não presentes na substring.
        /// </summary>
        protected class ParamSortClass : IComparer
        {
            #region IComparer Members

            /// <summary>
            /// Sorts strings longest first, so ArrayList.Sort puts DATA_FIM before DATA; equal
            /// lengths compare as 0 and keep no guaranteed order, since the sort is unstable. Both
            /// arguments must be strings.
            /// </summary>
            public int Compare(Object x, Object y)
            {
                string xS = (x as string);
                string yS = (y as string);
                if (xS.Length > yS.Length)
                    return -1;
                else if (xS.Length < yS.Length)
                    return 1;
                else
                    return 0;
            }

            #endregion IComparer Members
        }

        /// <summary>
        /// The same NOLOCK text and commented form that VerificarSintaxeSql and FormatSql declare
        /// locally, plus the :$ context parameter prefix.
        /// </summary>
        private static class Constantes
        {
            internal const string Nolock = "(NOLOCK)";
            internal const string NolockComentado = "/*(NOLOCK)*/";
            internal const string ContextParameter = ":$";
        }

        #region Autômato para Inspeção de sintaxe SQL Aceita

        /// <summary>
        /// Decides whether SQL is acceptable as a query: the text is trimmed and upper-cased,
        /// comments and quoted literals are dropped, and when EXEC( or EXECUTE( appears the text
        /// inside the call, with its quotes turned into blanks, is appended so SQL hidden in a
        /// string is scanned too. The result is split into words and checked against the bad
        /// tokens.
        /// </summary>
        public class SQLInspector
        {
            private string _sql;
            private List<string> _badTokens;
            /// <summary>
            /// Matches EXECUTE( or EXEC( with any blanks around the parenthesis.
            /// </summary>
            private Regex _pattern = new Regex("EXECUTE[\\s]*[\\(][\\s]*|EXEC[\\s]*[\\(][\\s]*");
            private bool _sqlOK = true;

            public SQLInspector(string statement, List<string> badTokens)
            {
                _sql = statement.Trim().ToUpper();
                _badTokens = badTokens;
                // FilterSQL must run before ParserSQL, which scans the filtered text left in _sql.
                FilterSQL();
                ParserSQL();
            }

            public bool SQLOK
            {
                get { return _sqlOK; }
            }

            private void FilterSQL()
            {
                SQLInspector.AuxParser parser = new SQLInspector.AuxParser(_sql);

                string parsedSQL = parser.ParsedSQL;

                if (_pattern.IsMatch(_sql.ToUpper()))
                    parsedSQL = string.Format("{0} {1}", parsedSQL, CheckExecuteClauseContent(_sql));

                _sql = parsedSQL;
            }

            /// <summary>
            /// Removes the EXEC( prefixes, turns single quotes into blanks so the called text is no
            /// longer a literal, cuts at the last ) and strips comments. Example: EXECUTE('DELETE
            /// FROM T') yields DELETE FROM T, so the DELETE token is found although EXECUTE itself
            /// is not listed.
            /// </summary>
            private string CheckExecuteClauseContent(string _sql)
            {
                string tmp = _pattern.Replace(_sql.ToUpper(), string.Empty);
                tmp = tmp.Replace("'", " ");
                // Cutting at the last ) drops the call's closing parenthesis and anything after
                // it; with no ) or one at position 0 the text is kept whole.
                int lastCloseParentese = tmp.LastIndexOf(")");

                if (lastCloseParentese > 0)
                    tmp = tmp.Substring(0, lastCloseParentese);

                SQLInspector.AuxParser parser = new SQLInspector.AuxParser(tmp);

                return parser.ParsedSQL;
            }

            /// <summary>
            /// Splits on whitespace, ; and parentheses and fails on the first distinct word found
            /// in the bad-token list; an empty text passes.
            /// </summary>
            private void ParserSQL()
            {
                bool isOk = true;
                char[] separators = new char[] { ' ', '\n', '\r', '\t', ';', '(', ')' };

                // Distinct removes repeated words before the lookup.
                string[] sqlStringDistinct = _sql.Split(separators, StringSplitOptions.RemoveEmptyEntries).Distinct().ToArray();

                foreach (string sqlStringValue in sqlStringDistinct)
                    if (_badTokens.Contains(sqlStringValue))
                    {
                        isOk = false;
                        break;
                    }

                _sqlOK = isOk;
            }

            private class AuxParser
            {
                public string ParsedSQL { get; set; } = "";

                private string str;
                private int len;
                private int i;
                private bool goal;
                private char chr;

                public AuxParser(string toParse)
                {
                    str = (string)toParse;
                    len = ((string)toParse).Length;
                    ReadNext();
                    Start();
                }

                private void Start()
                {
                    while (!goal)
                    {
                        switch (chr)
                        {
                            case '/': Slash(); break;
                            case '-': Dash(); break;
                            case '\'': Quote('\''); break;
                            case '"': Quote('"'); break;
                            default: ParsedSQL += chr.ToString(); break;
                        }

                        ReadNext();
                    }
                }

                private void ReadNext()
                {
                    if (i == len)
                    {
                        goal = true;
                    }
                    else
                    {
                        i++;
                        chr = str[i - 1];
                    }
                }

                private void Quote(char quoteKind)
                {
                    ReadNext();
                    WaitFor(quoteKind);
                }

                private void Dash()
                {
                    ReadNext();
                    if (chr == '-')
                        DashComments();
                    else
                        ParsedSQL = ParsedSQL + (45 + chr).ToString(); // '-' 45 ou 0x2D
                }

                private void DashComments()
                {
                    WaitForLB();
                    ParsedSQL += "\n\r";
                }

                private void Slash()
                {
                    ReadNext();
                    if (chr == '*')
                        Comments();
                    else
                        ParsedSQL = ParsedSQL + (47 + chr).ToString(); // '/' 47 ou 0x2F
                }

                private void Comments()
                {
                    if (WaitFor('*'))
                        CommentsExit();
                }

                private void CommentsExit()
                {
                    ReadNext();
                    if (chr != '/')
                        Comments();
                }

                private bool WaitFor(char lookingFor)
                {
                    while (!goal && (chr != lookingFor))
                        ReadNext();
                    return !goal;
                }

                private bool WaitForLB()
                {
                    while (!goal && (chr != '\n') && (chr != '\r'))
                        ReadNext();
                    return !goal;
                }
            }
        }

        #endregion Autômato para Inspeção de sintaxe SQL Aceita
    }
}
