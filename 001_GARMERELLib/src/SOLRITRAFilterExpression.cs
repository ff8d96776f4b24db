/*
 * Builds a tree of filter conditions from the rows of a conditions table and renders it in three
 * forms: SQL text, a DataTable filter expression, and readable text. FromConditions creates one
 * node per row, then links each node to its parent by ID in a second pass. Build walks the tree
 * recursively, joining group children with each child's LogicOperator and handing leaf nodes to
 * ConditionToSql, ConditionToDataSet or ConditionToDisplay. All three share Compare and differ
 * only in the literal function they pass. Literals depend on FieldType, which comes from the
 * schema, and on the culture the stored values are parsed with.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Expressão de um filtro salvo (GCONDICAO): um grupo de expressões ou uma condição sobre um campo.
    /// Gera o filtro como SQL, como expressão de DataTable (Select/RowFilter) ou como texto para o usuário.
    /// Percorrê-la (foreach) entrega as condições, em profundidade e na ordem.
    /// </summary>
    [Serializable]
    public class SOLRITRAFilterExpression : IEnumerable<SOLRITRAFilterExpression>
    {
        /// <summary>
        /// Children in the order they were added; Build and enumeration follow this order.
        /// </summary>
        private readonly List<SOLRITRAFilterExpression> _children = new List<SOLRITRAFilterExpression>();

        #region Construção

        /// <summary>
        /// A node built directly has no FieldName, so it is a group, joined with AND and producing
        /// SQL Server syntax.
        /// </summary>
        public SOLRITRAFilterExpression()
        {
            LogicOperator = "AND";
            DataBaseType = SOLRITRAFilterDbType.MSSQL;
        }

        /// <summary>
        /// Monta a árvore a partir das linhas de GCONDICAO (ID, PARENT, CAMPO, OPERADOR, VALOR, OPERADOR2, VALOR2,
        /// OPERADORLOGICO, ORDEM). Linhas sem CAMPO são grupos; PARENT liga a condição ao grupo.
        /// </summary>
        /// <param name="conditions">Linhas de GCONDICAO do filtro.</param>
        /// <param name="schema">Tabela filtrada: dá o tipo e o título dos campos (pode ser nula).</param>
        /// <param name="dataBaseType">Banco para o qual o SQL é gerado.</param>
        /// <param name="culture">Cultura em que os valores foram gravados.</param>
        public static SOLRITRAFilterExpression FromConditions(DataTable conditions, DataTable schema, SOLRITRAFilterDbType dataBaseType, CultureInfo culture)
        {
            // The root is always a group; every node whose parent cannot be resolved ends up here.
            // With null conditions the empty root makes every generator return an empty string.
            SOLRITRAFilterExpression root = new SOLRITRAFilterExpression { DataBaseType = dataBaseType, Culture = culture };
            if (conditions == null)
                return root;

            // Rows in Deleted state are skipped, because ADO.NET throws when their current values
            // are read.
            IEnumerable<DataRow> rows = conditions.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted);
            // OrderBy is stable and DBNull counts as 0, so ORDEM values 2, null, 1 give the order
            // null, 1, 2; rows with equal ORDEM keep their table order.
            if (conditions.Columns.Contains("ORDEM"))
                rows = rows.OrderBy(r => r["ORDEM"] == DBNull.Value ? 0 : Convert.ToInt32(r["ORDEM"]));

            // Linking needs two passes, so a parent that sorts after its child can still be found:
            // byId indexes nodes by ID, and pending keeps each node with its raw PARENT text.
            Dictionary<string, SOLRITRAFilterExpression> byId = new Dictionary<string, SOLRITRAFilterExpression>();
            List<KeyValuePair<string, SOLRITRAFilterExpression>> pending = new List<KeyValuePair<string, SOLRITRAFilterExpression>>();
            foreach (DataRow row in rows)
            {
                // Any OPERADORLOGICO other than "OR" in any letter case, including null, becomes
                // "AND".
                SOLRITRAFilterExpression node = new SOLRITRAFilterExpression
                {
                    DataBaseType = dataBaseType,
                    Culture = culture,
                    FieldName = Text(row, "CAMPO"),
                    Value = Text(row, "VALOR"),
                    Value2 = Text(row, "VALOR2"),
                    LogicOperator = string.Equals(Text(row, "OPERADORLOGICO"), "OR", StringComparison.OrdinalIgnoreCase) ? "OR" : "AND"
                };
                // Only rows with CAMPO get operators. Group rows keep the enum's default Operator,
                // which is never rendered, because Build treats them as groups.
                if (!string.IsNullOrEmpty(node.FieldName))
                {
                    // ParseOperator throws on text it cannot map, so one bad OPERADOR aborts the
                    // whole load.
                    node.Operator = ParseOperator(Text(row, "OPERADOR"));
                    string operator2 = Text(row, "OPERADOR2");
                    if (!string.IsNullOrEmpty(operator2))
                        node.Operator2 = ParseOperator(operator2);
                    // For joins, VALOR holds the subquery text, which every generator reads from
                    // QueryStatement.
                    if (node.Operator == SOLRITRAExpressionOperator.InnerJoin || node.Operator == SOLRITRAExpressionOperator.LeftJoin)
                        node.QueryStatement = node.Value;
                    // Without a schema or a matching column, FieldType stays null, so every value
                    // is quoted as a string, and the display uses FieldName instead of a caption.
                    if (schema != null && schema.Columns.Contains(node.FieldName))
                    {
                        node.FieldType = schema.Columns[node.FieldName].DataType;
                        node.Caption = schema.Columns[node.FieldName].Caption;
                    }
                }

                string id = Text(row, "ID");
                // With duplicate IDs the last row wins; rows without an ID can never be parents.
                if (!string.IsNullOrEmpty(id))
                    byId[id] = node;
                // Every node, groups included, is queued for linking.
                pending.Add(new KeyValuePair<string, SOLRITRAFilterExpression>(Text(row, "PARENT"), node));
            }

            foreach (KeyValuePair<string, SOLRITRAFilterExpression> item in pending)
            {
                SOLRITRAFilterExpression parent;
                // An empty PARENT, an unknown ID or a node naming itself sends the node to the
                // root.
                if (string.IsNullOrEmpty(item.Key) || !byId.TryGetValue(item.Key, out parent) || parent == item.Value)
                    parent = root;
                parent._children.Add(item.Value);
            }
            return root;
        }

        private static string Text(DataRow row, string column)
        {
            // A missing column and DBNull both give null, so optional columns may be absent.
            // Values are trimmed, so a whitespace-only cell becomes an empty string.
            if (!row.Table.Columns.Contains(column) || row[column] == DBNull.Value)
                return null;
            return Convert.ToString(row[column], CultureInfo.InvariantCulture).Trim();
        }

        /// <summary>
        /// Operador pelo símbolo ("=", "&lt;&gt;", "&gt;=", "LIKE", "NOT IN", "IS NULL"...) ou pelo nome do enum.
        /// </summary>
        public static SOLRITRAExpressionOperator ParseOperator(string text)
        {
            // Matching ignores case, so "like" gives Like. Unlisted text loses its spaces and goes
            // to Enum.Parse ignoring case: "greater or equal" becomes "GREATEROREQUAL" and then
            // GreaterOrEqual. Null or empty text reaches Enum.Parse and throws.
            string op = (text ?? string.Empty).Trim().ToUpperInvariant();
            switch (op)
            {
                case "=": return SOLRITRAExpressionOperator.Equal;
                case "<>":
                case "!=": return SOLRITRAExpressionOperator.NotEqual;
                case ">": return SOLRITRAExpressionOperator.Greater;
                case ">=": return SOLRITRAExpressionOperator.GreaterOrEqual;
                case "<": return SOLRITRAExpressionOperator.Less;
                case "<=": return SOLRITRAExpressionOperator.LessOrEqual;
                case "LIKE": return SOLRITRAExpressionOperator.Like;
                case "NOT LIKE": return SOLRITRAExpressionOperator.NotLike;
                case "IN": return SOLRITRAExpressionOperator.In;
                case "NOT IN": return SOLRITRAExpressionOperator.NotIn;
                case "BETWEEN": return SOLRITRAExpressionOperator.Between;
                case "IS NULL": return SOLRITRAExpressionOperator.IsNull;
                case "IS NOT NULL": return SOLRITRAExpressionOperator.IsNotNull;
                case "INNER JOIN": return SOLRITRAExpressionOperator.InnerJoin;
                case "LEFT JOIN": return SOLRITRAExpressionOperator.LeftJoin;
            }
            return (SOLRITRAExpressionOperator)Enum.Parse(typeof(SOLRITRAExpressionOperator), op.Replace(" ", string.Empty), true);
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// Campo da condição (nulo num grupo).
        /// </summary>
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public Type FieldType { get; set; }
        public SOLRITRAExpressionOperator Operator { get; set; }
        public string Value { get; set; }

        /// <summary>
        /// Segunda comparação sobre o mesmo campo (ligada por AND), ou o limite superior do BETWEEN.
        /// </summary>
        public SOLRITRAExpressionOperator? Operator2 { get; set; }
        public string Value2 { get; set; }

        /// <summary>
        /// "AND" ou "OR": como a expressão se liga à anterior do mesmo grupo.
        /// </summary>
        public string LogicOperator { get; set; }

        /// <summary>
        /// Consulta ligada pelas junções (<see cref="SOLRITRAExpressionOperator.InnerJoin"/>/LeftJoin): o campo
        /// precisa estar (ou, no LeftJoin, pode faltar ou estar) no resultado dela.
        /// </summary>
        public string QueryStatement { get; set; }
        public SOLRITRAFilterDbType DataBaseType { get; set; }
        public CultureInfo Culture { get; set; }

        /// <summary>
        /// Exposes the live list, so changes made through it affect generation and enumeration.
        /// </summary>
        public IList<SOLRITRAFilterExpression> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// Group status depends only on FieldName: a node with a field renders as a condition, and
        /// any children it has are ignored.
        /// </summary>
        public bool IsGroup
        {
            get { return string.IsNullOrEmpty(FieldName); }
        }

        #endregion

        #region Geração

        public string GetSQLExpression()
        {
            // Uses the node's own culture, or the current culture if none is set, and writes real
            // field names.
            return GetSQLExpression(false, Culture ?? CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Filtro como SQL.
        /// </summary>
        /// <param name="markFields">Escreve os campos como marcadores "&lt;CAMPO&gt;", para o chamador trocar pela coluna.</param>
        /// <param name="culture">Cultura em que os valores foram gravados.</param>
        public string GetSQLExpression(bool markFields, CultureInfo culture)
        {
            // The culture given here is used for every node, whereas GetDataSetExpression uses
            // each node's own Culture.
            return Build(node => node.ConditionToSql(markFields, culture ?? CultureInfo.CurrentCulture), " AND ", " OR ");
        }

        /// <summary>
        /// Filtro como expressão de DataTable (DataTable.Select, DataView.RowFilter). As junções com outras
        /// consultas ficam com a subconsulta no texto, para o chamador trocá-la pelos valores que ela devolve.
        /// </summary>
        public string GetDataSetExpression()
        {
            return Build(node => node.ConditionToDataSet(node.Culture ?? CultureInfo.CurrentCulture), " AND ", " OR ");
        }

        /// <summary>
        /// Filtro como texto para o usuário.
        /// </summary>
        public string GetDisplayExpression()
        {
            // Uses the Portuguese connectors "E" and "OU".
            return Build(node => node.ConditionToDisplay(), " E ", " OU ");
        }

        /// <summary>
        /// A leaf returns its condition without parentheses. A group wraps each non-empty child
        /// part in parentheses and places the child's LogicOperator before it, so the first child's
        /// operator is never used. Children A, B(OR), C(AND) give "(A) OR (B) AND (C)", which SQL
        /// reads as A OR (B AND C). Empty subgroups return "" and are skipped, so no "()" appears.
        /// </summary>
        private string Build(Func<SOLRITRAFilterExpression, string> condition, string and, string or)
        {
            if (!IsGroup)
                return condition(this);

            StringBuilder sb = new StringBuilder();
            foreach (SOLRITRAFilterExpression child in _children)
            {
                string part = child.Build(condition, and, or);
                if (string.IsNullOrEmpty(part))
                    continue;
                if (sb.Length > 0)
                    sb.Append(child.LogicOperator == "OR" ? or : and);
                sb.Append('(').Append(part).Append(')');
            }
            return sb.ToString();
        }

        private string ConditionToSql(bool markFields, CultureInfo culture)
        {
            // With markFields, field names become "<CAMPO>" markers for the caller to replace.
            string field = markFields ? "<" + FieldName + ">" : FieldName;
            switch (Operator)
            {
                case SOLRITRAExpressionOperator.InnerJoin:
                    return string.Format("{0} IN ({1})", field, QueryStatement);
                case SOLRITRAExpressionOperator.LeftJoin:
                    // LeftJoin accepts rows whose field is null or appears in the subquery. Build
                    // adds the outer parentheses.
                    return string.Format("{0} IS NULL OR {0} IN ({1})", field, QueryStatement);
            }

            // Compare uses Value2 here only for Between, as its upper bound.
            string result = Compare(field, Operator, Value, Value2, v => SqlLiteral(v, culture));
            // The second comparison is checked against Value2. For example, >= 10 with Operator2
            // <= 20 gives "(F >= 10) AND (F <= 20)". Operator2 is ignored for Between, because
            // Value2 is already its upper bound.
            if (Operator2.HasValue && Operator != SOLRITRAExpressionOperator.Between)
                result = "(" + result + ") AND (" + Compare(field, Operator2.Value, Value2, null, v => SqlLiteral(v, culture)) + ")";
            return result;
        }

        private string ConditionToDataSet(CultureInfo culture)
        {
            // Square brackets let DataColumn expressions use column names that contain spaces or
            // special characters.
            string field = "[" + FieldName + "]";
            // Junção: a subconsulta fica no texto para o chamador trocá-la pelos valores que ela devolve (ConsSQL)
            if (Operator == SOLRITRAExpressionOperator.InnerJoin)
                return string.Format("{0} IN ({1})", field, QueryStatement);
            if (Operator == SOLRITRAExpressionOperator.LeftJoin)
                return string.Format("{0} IS NULL OR {0} IN ({1})", field, QueryStatement);

            // Between is rewritten as ">= Value" and then "<= Value2". Operator2 is ignored in
            // that case.
            SOLRITRAExpressionOperator op = Operator == SOLRITRAExpressionOperator.Between ? SOLRITRAExpressionOperator.GreaterOrEqual : Operator;
            string result = Compare(field, op, Value, null, v => DataSetLiteral(v, culture));
            if (Operator == SOLRITRAExpressionOperator.Between)
                result = "(" + result + ") AND (" + Compare(field, SOLRITRAExpressionOperator.LessOrEqual, Value2, null, v => DataSetLiteral(v, culture)) + ")";
            else if (Operator2.HasValue)
                result = "(" + result + ") AND (" + Compare(field, Operator2.Value, Value2, null, v => DataSetLiteral(v, culture)) + ")";
            return result;
        }

        private string ConditionToDisplay()
        {
            // The schema caption is preferred, with the raw field name as fallback.
            string field = string.IsNullOrEmpty(Caption) ? FieldName : Caption;
            switch (Operator)
            {
                case SOLRITRAExpressionOperator.InnerJoin:
                case SOLRITRAExpressionOperator.LeftJoin:
                    return string.Format("{0} {1} ({2})", field, Operator == SOLRITRAExpressionOperator.InnerJoin ? "em" : "vazio ou em", QueryStatement);
            }

            // The identity literal leaves values raw and unquoted, so the result reads "Nome LIKE
            // A%" or "Valor BETWEEN 1 AND 5".
            string result = Compare(field, Operator, Value, Value2, v => v);
            if (Operator2.HasValue && Operator != SOLRITRAExpressionOperator.Between)
                result += " E " + Compare(field, Operator2.Value, Value2, null, v => v);
            return result;
        }

        /// <summary>
        /// Builds one comparison. Join operators reach the throw; that happens when Operator2 is a
        /// join. A null value becomes whatever the literal function returns for null.
        /// </summary>
        private static string Compare(string field, SOLRITRAExpressionOperator op, string value, string value2, Func<string, string> literal)
        {
            switch (op)
            {
                case SOLRITRAExpressionOperator.Equal: return field + " = " + literal(value);
                case SOLRITRAExpressionOperator.NotEqual: return field + " <> " + literal(value);
                case SOLRITRAExpressionOperator.Greater: return field + " > " + literal(value);
                case SOLRITRAExpressionOperator.GreaterOrEqual: return field + " >= " + literal(value);
                case SOLRITRAExpressionOperator.Less: return field + " < " + literal(value);
                case SOLRITRAExpressionOperator.LessOrEqual: return field + " <= " + literal(value);
                case SOLRITRAExpressionOperator.Like: return field + " LIKE " + literal(value);
                case SOLRITRAExpressionOperator.NotLike: return field + " NOT LIKE " + literal(value);
                case SOLRITRAExpressionOperator.In: return field + " IN (" + string.Join(", ", SplitList(value).Select(literal)) + ")";
                case SOLRITRAExpressionOperator.NotIn: return field + " NOT IN (" + string.Join(", ", SplitList(value).Select(literal)) + ")";
                case SOLRITRAExpressionOperator.Between: return field + " BETWEEN " + literal(value) + " AND " + literal(value2);
                case SOLRITRAExpressionOperator.IsNull: return field + " IS NULL";
                case SOLRITRAExpressionOperator.IsNotNull: return field + " IS NOT NULL";
            }
            throw new SOLRITRAValidateException(string.Format("Operador '{0}' não pode ser usado nesta condição.", op));
        }

        private static IEnumerable<string> SplitList(string value)
        {
            string text = value ?? string.Empty;
            // If the text has any semicolon, only semicolons separate items, so "1,5;2" gives
            // "1,5" and "2" and decimal commas survive. Otherwise commas also split, so "a, b"
            // gives "a" and "b".
            char[] separators = text.IndexOf(';') >= 0 ? new[] { ';' } : new[] { ';', ',' };
            return text.Split(separators, StringSplitOptions.RemoveEmptyEntries).Select(v => v.Trim());
        }

        #endregion

        #region Literais

        private bool IsType(params Type[] types)
        {
            // Nullable types are unwrapped, so int? counts as int. A null FieldType matches
            // nothing.
            Type type = FieldType == null ? null : (Nullable.GetUnderlyingType(FieldType) ?? FieldType);
            return type != null && types.Contains(type);
        }

        private bool IsNumeric
        {
            // Only these seven types count as numeric; any other type falls through to the later
            // checks.
            get { return IsType(typeof(byte), typeof(short), typeof(int), typeof(long), typeof(decimal), typeof(double), typeof(float)); }
        }

        /// <summary>
        /// The value is parsed in the stored culture and written invariantly, so pt-BR "1.234,5"
        /// becomes 1234.5. Unparsable text throws from Convert. Null becomes NULL, and booleans
        /// become 1 or 0.
        /// </summary>
        private string SqlLiteral(string value, CultureInfo culture)
        {
            if (value == null)
                return "NULL";
            if (IsNumeric)
                return Convert.ToDecimal(value, culture).ToString(CultureInfo.InvariantCulture);
            if (IsType(typeof(bool)))
                return Convert.ToBoolean(value, culture) ? "1" : "0";
            if (IsType(typeof(DateTime)))
            {
                // This ISO-like text matches both Oracle's mask and SQL Server's CONVERT style
                // 120.
                string date = Convert.ToDateTime(value, culture).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                return DataBaseType == SOLRITRAFilterDbType.Oracle
                    ? "TO_DATE('" + date + "', 'YYYY-MM-DD HH24:MI:SS')"
                    : "CONVERT(DATETIME, '" + date + "', 120)";
            }
            // Doubling single quotes keeps the literal intact: O'Neil becomes 'O''Neil'.
            return "'" + value.Replace("'", "''") + "'";
        }

        private string DataSetLiteral(string value, CultureInfo culture)
        {
            if (value == null)
                return "NULL";
            if (IsNumeric)
                return Convert.ToDecimal(value, culture).ToString(CultureInfo.InvariantCulture);
            if (IsType(typeof(bool)))
                return Convert.ToBoolean(value, culture) ? "TRUE" : "FALSE";
            if (IsType(typeof(DateTime)))
                return "#" + Convert.ToDateTime(value, culture).ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "#";
            return "'" + value.Replace("'", "''") + "'";
        }

        #endregion

        #region IEnumerable

        /// <summary>
        /// As condições (não os grupos), em profundidade.
        /// </summary>
        public IEnumerator<SOLRITRAFilterExpression> GetEnumerator()
        {
            // A leaf yields only itself. A group yields nothing directly and recurses into its
            // children in order, so empty groups contribute nothing.
            if (!IsGroup)
            {
                yield return this;
                yield break;
            }
            foreach (SOLRITRAFilterExpression child in _children)
                foreach (SOLRITRAFilterExpression condition in child)
                    yield return condition;
        }

        /// <summary>
        /// The non-generic enumerator delegates to the generic one.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
