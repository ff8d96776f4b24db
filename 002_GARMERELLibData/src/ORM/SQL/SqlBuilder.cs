using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GARMEREL.Lib.Data.Properties;
using System.Collections.Specialized;
using GARMEREL.Lib.Data.ORM.Dapper.Mapper;
using GARMEREL.Lib.Interfaces;
using GARMEREL.Lib.Interfaces.ORM;
using GARMEREL.Lib.Data.ORM.Utils;
using Devart.Data;
using GARMEREL.Lib.Data.ORM.Dapper;
using GARMEREL.Lib.Data.ORM.Dapper.SQL;

namespace GARMEREL.Lib.Data.ORM.SQL
{
    /// <summary>
    /// Holds no per-query state: each call builds its own lists and dictionaries, and the only
    /// shared state is the configuration and the optional field security provider.
    /// </summary>
    public class SqlBuilder : ISqlBuilder, IDapperSelectBuilder, IDapperUpdateBuilder
    {
        /// <summary>
        /// Markers that a custom select or count builder may place in its SQL. When either is
        /// present, the generated filter criteria replace the marker instead of a trailing WHERE
        /// being appended, so the criteria can sit inside a query that already has its own WHERE.
        /// </summary>
        const string ANDCLAUSE = "/*AND*/";
        const string ORCLAUSE = "/*OR*/";
        
        /// <summary>
        /// Every builder method dereferences Configuration.Dialect, so the configuration must be
        /// non-null and carry a dialect before any call.
        /// </summary>
        public SqlBuilder(Data.ORM.Dapper.SQL.IDapperConfiguration configuration)
        {
            this.Configuration = configuration;
        }

        /// <summary>
        /// Only handed to the OData filter visitor; plain field filters, ordering and context
        /// filters do not consult it. It stays null unless set.
        /// </summary>
        public IRMSFieldSecurityProvider FieldSecurityProvider { get; set; }

        public Data.ORM.Dapper.SQL.IDapperConfiguration Configuration { get; private set; }

        public virtual string Select(IClassMapper classMap)
        {
            return this.Select(classMap, null);
        }

        public virtual string Select(IClassMapper classMap, string[] selectedFieldNames)
        {
            return this.Select(classMap, selectedFieldNames, FilteredFlags.notIgnored);
        }

        /// <summary>
        /// The column list comes from the mapper, narrowed by selectedFieldNames (null from the
        /// shorter overloads) and filteredFlags. The FROM part is produced by the mapping's
        /// FromClause delegate for the current dialect. An empty column list is rejected with a
        /// validation exception rather than producing "SELECT  FROM".
        /// </summary>
        public virtual string Select(IClassMapper classMap, string[] selectedFieldNames, FilteredFlags filteredFlags)
        {
            IEnumerable<string> columns = classMap.SelectColumnNames(this.Configuration.Dialect, selectedFieldNames, filteredFlags);

            if (!columns.Any())
                throw new SOLRITRAValidateException(Resources.SLibValidNoneColumnsSelected);

            return $"SELECT {string.Join(", ", columns)} FROM {classMap.FromClause.Invoke(this.Configuration.Dialect)}";
        }

        /// <summary>
        /// Paging syntax is left entirely to the dialect; the query and parameter dictionary are
        /// handed over unchanged.
        /// </summary>
        public virtual string SelectPaged(string query, int page, int resultsPerPage, IDictionary<string, object> parameters)
        {
            return this.Configuration.Dialect.GetPagingSql(query, page, resultsPerPage, parameters);
        }

        /// <summary>
        /// Offset-based counterpart of SelectPaged: firstResult and maxResults replace page number
        /// and page size.
        /// </summary>
        public virtual string SelectList(string query, int firstResult, int maxResults, IDictionary<string, object> parameters)
        {
            return this.Configuration.Dialect.GetSetSql(query, firstResult, maxResults, parameters);
        }

        public virtual string Insert(IClassMapper classMap, bool insertControlColumns)
        {
            // Identity keys are excluded because their value is not sent in the column list;
            // ignored and read-only properties never get a column. If nothing remains, the insert
            // is rejected.
            IEnumerable<IPropertyMap> mapsToInsert = classMap.Properties.Where(p => !p.Ignored && !p.IsReadOnly && p.KeyType != KeyType.Identity);
            
            if (!mapsToInsert.Any() )
            {
                throw new ArgumentException(Resources.SLibNoColumnMapped);
            }

            //identity column
            IPropertyMap identity = classMap.Properties.FirstOrDefault(p => p.KeyType == KeyType.Identity);

            //column names necessitam usar quote nas palavras reservadas
            List<string> columnNames = mapsToInsert.Select(p => this.GetColumnName(p, false)).ToList();
            // Parameter names use the property name, while column names use the mapped column. For
            // example, prefix "@" and property Name mapped to column NM_NAME put NM_NAME in the
            // column list and @Name in the same position of the value list. The values object must
            // therefore expose properties with those names.
            List<string> parameters = mapsToInsert.Select(p => this.Configuration.Dialect.ParameterPrefix + p.PropertyInfo.Name).ToList();

            // Audit columns get literal values rather than parameters. The date is the dialect's
            // current-date expression, and the principal's user name has single quotes doubled
            // before being wrapped in quotes. The created and modified pairs receive the same user
            // and date.
            if (insertControlColumns)
            {
                string currentDate = this.GetDateQuery();
                string currentUser = SOLRITRAContextManager.Principal.Identity.Name?.Replace("'", "''");

                columnNames.Add("RECCREATEDBY");
                parameters.Add("'" + currentUser + "'");
                columnNames.Add("RECCREATEDON");
                parameters.Add(currentDate);

                columnNames.Add("RECMODIFIEDBY");
                parameters.Add("'" + currentUser + "'");
                columnNames.Add("RECMODIFIEDON");
                parameters.Add(currentDate);
            }

            //adicionando identity como param
            if (this.UseObjectoToControlIdentity() && identity != null && !string.IsNullOrEmpty(identity.SequenceName))
            {
                // When the dialect makes the caller control identity and the identity has a
                // sequence, it goes in as an ordinary parameter. That parameter is named after the
                // column name, not the property name, so the caller must supply a value under that
                // name.
                columnNames.Add(identity.ColumnName);
                parameters.Add(this.Configuration.Dialect.ParameterPrefix + identity.ColumnName);
            }


            // Column and value lists were filled in the same order, so position n in one pairs
            // with position n in the other.
            string sql = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", this.GetTableName(classMap),
                                       string.Join(", ", columnNames), string.Join(", ", parameters));

            // The identity read-back is appended only when the dialect accepts several statements
            // in one command. Without object-controlled identity, the dialect's identity query
            // follows a batch separator. With it, only tables without a sequence get the
            // IdentitySql text, used as a format string whose placeholder receives the formatted
            // identity column name. Tables with a sequence get nothing appended, since the value
            // was passed as a parameter.
            if (identity != null && this.SupportsMultipleStatements())
            {
                if (!this.UseObjectoToControlIdentity())
                {
                    sql += this.Configuration.Dialect.BatchSeperator + this.IdentitySql(classMap);
                }
                else
                {
                    //Contition: identity.SequenceName is null -> tabela sem uso de sequence 
                    if (string.IsNullOrEmpty(identity.SequenceName))
                        sql += string.Format(this.IdentitySql(classMap), this.GetColumnName(identity, false));
                }
            }

            return sql;
        }

        /// <summary>
        /// ignoreAllKeyProperties decides the SET list: true keeps only non-key columns, false also
        /// keeps key types other than Identity and Assigned. The WHERE list uses every non-ignored,
        /// non-read-only key, each matched against a parameter named after its property. The
        /// executed parameter set must therefore carry those values.
        /// </summary>
        public virtual string Update(IClassMapper classMap, IDictionary<string, object> parameters, bool ignoreAllKeyProperties, bool updateControlColumns)
        {
            IEnumerable<IPropertyMap> columnMaps = ignoreAllKeyProperties ?
                classMap.Properties.Where(p => !p.Ignored && !p.IsReadOnly && p.KeyType == KeyType.NotAKey) :
                classMap.Properties.Where(p => !p.Ignored && !p.IsReadOnly && p.KeyType != KeyType.Identity && p.KeyType != KeyType.Assigned);
            var keyMaps = classMap.Properties.Where(p => !p.Ignored && !p.IsReadOnly && p.KeyType != KeyType.NotAKey);

            if (!columnMaps.Any())
                throw new ArgumentException(Resources.SLibNoColumnMapped);

            //column names necessitam usar quote nas palavras reservadas
            IList<string> columns = columnMaps.Select(p => $"{this.GetColumnName(p, false)} = {this.Configuration.Dialect.ParameterPrefix}{p.PropertyInfo.Name}").ToList();
            IEnumerable<string> keyCols = keyMaps.Select(p => $"{this.GetColumnName(p, false)} = {this.Configuration.Dialect.ParameterPrefix}{p.PropertyInfo.Name}");

            if (updateControlColumns)
            {
                string currentDate = this.GetDateQuery();
                columns.Add("RECMODIFIEDON = " + currentDate);
                // The modifying user is a parameter named CURRENTUSER with the dialect prefix, so
                // the caller must add that entry whenever updateControlColumns is true; the date
                // stays a SQL expression.
                columns.Add($"RECMODIFIEDBY = {Configuration.Dialect.ParameterPrefix}CURRENTUSER");
            }

            //sql
            return $"UPDATE {GetTableName(classMap)} SET {string.Join(", ", columns )} WHERE {string.Join(" AND ", keyCols)}";
        }

        /// <summary>
        /// Key conditions and their values come from GetEntityKeysWhereClauses, which creates the
        /// dictionary returned through paramsDic; the SQL must be executed with that dictionary.
        /// </summary>
        public virtual string Delete<T>(IClassMapper classMap, T entity, out IDictionary<string, object> paramsDic) where T: IRMSORMDataModel
        {
            var entitykeywhere = this.GetEntityKeysWhereClauses(entity, classMap, out paramsDic);
            return "DELETE FROM " + this.GetTableName(classMap) + " WHERE " + string.Join(" AND ", entitykeywhere);
        }

        /// <summary>
        /// Produces one " column = parameter " condition per mapped key, reading each key value
        /// from the entity through ReflectionHelper by property name. Each value is registered
        /// through AddNewParameterAndNameIt, whose returned name is what appears in the text. A
        /// mapping with no keys throws, so no condition list is ever returned empty.
        /// </summary>
        public IEnumerable<string> GetEntityKeysWhereClauses<T>(T entity, IClassMapper classMap, out IDictionary<string, object> paramsDict) where T : IRMSORMDataModel
        {
            paramsDict = new Dictionary<string, object>();
            var keyMaps = classMap.Properties.Where(p => !p.Ignored && !p.IsReadOnly && p.KeyType != KeyType.NotAKey);
            if (!keyMaps.Any()) throw new SOLRITRAApplicationException("Não foi mapeado nenhum campo chave.");

            var entityProperties = ReflectionHelper.GetObjectValues(entity) as IDictionary<string, object>;
            var keyCols = new List<string>();
            foreach (var m in keyMaps)
            {
                var value = entityProperties[m.PropertyInfo.Name];
                string paramName = paramsDict.AddNewParameterAndNameIt(m.PropertyInfo.Name, value, Configuration.Dialect);
                string cName = m.GetFormattedcolumnName(Configuration.Dialect, false);
                keyCols.Add($" {cName} = {paramName} ");
            }

            return keyCols;
        }

        /// <summary>
        /// The dialect receives the table name already formatted by the mapper; Insert also uses
        /// this output as a format string in one branch.
        /// </summary>
        public virtual string IdentitySql(IClassMapper classMap)
        {
            return this.Configuration.Dialect.GetIdentitySql(this.GetTableName(classMap));
        }

        /// <summary>
        /// These sequence helpers pass the name straight to the dialect and return its SQL
        /// unchanged.
        /// </summary>
        public virtual string GetSequenceNameSql(string tableName)
        {
            return this.Configuration.Dialect.GetSequenceNameSql(tableName);
        }

        public virtual string GetNextValueFromSequenceSql(string sequenceName)
        {
            return this.Configuration.Dialect.GetNextValueFromSequenceSql(sequenceName);
        }

        public virtual string GetCurrentValueFromSequenceSql(string sequenceName)
        {
            return this.Configuration.Dialect.GetCurrentValueFromSequenceSql(sequenceName);
        }

        public virtual string FormatSequenceWithCurrentVal(string sequenceName)
        {
            return this.Configuration.Dialect.FormatSequenceWithCurrentVal(sequenceName);
        }

        public virtual string FormatSequenceWithNextVal(string sequenceName)
        {
            return this.Configuration.Dialect.FormatSequenceWithNextVal(sequenceName);
        }

        /// <summary>
        /// Table naming, including any schema or quoting, is decided by the mapper for the current
        /// dialect.
        /// </summary>
        public virtual string GetTableName(IClassMapper map)
        {
            return map.GetTableName(Configuration.Dialect);
        }
                
        public virtual string GetDateQuery() => this.Configuration.Dialect.GetCurrentDateSql();

        #region helpers
        /// <summary>
        /// includeAlias is false everywhere in this class except BuildSelectColumns, so generated
        /// SET, WHERE and ORDER BY text uses bare formatted column names.
        /// </summary>
        private string GetColumnName(IPropertyMap property, bool includeAlias)
        {
            return property.GetFormattedcolumnName(Configuration.Dialect, includeAlias);
        }

        public virtual bool SupportsMultipleStatements()
        {
            return this.Configuration.Dialect.SupportsMultipleStatements;
        }

        /// <summary>
        /// Decides whether Insert expects the caller to pass sequence-backed identity values as
        /// parameters instead of reading the identity back after the insert.
        /// </summary>
        public virtual bool UseObjectoToControlIdentity()
        {
            return this.Configuration.Dialect.UseObjectoToControlIdentity;
        }

        /// <summary>
        /// Unlike Select, this takes every non-ignored property, read-only ones included, writes
        /// them with aliases and ignores field selection and filter flags.
        /// </summary>
        public virtual string BuildSelectColumns(IClassMapper classMap)
        {
            var columns = classMap.Properties.Where(p => !p.Ignored)
                                .Select(p => this.GetColumnName(p, true));

            return string.Join(", ", columns);
        }
        #endregion
        
        #region SQL geeral builders
        /// <summary>
        /// Both shorter overloads pack their arguments into SqlSelectFieldsAndOrderedArgs with
        /// FilteredFlags.notIgnored; this one passes no context filters.
        /// </summary>
        public virtual string SqlSelectFieldsAndOrdered(IClassMapper mapping, string[] selectedFieldNames, string[] orderFields, NameValueCollection selectedFilters, out IDictionary<string, object> parameters)
        {
            SqlSelectFieldsAndOrderedArgs args = new SqlSelectFieldsAndOrderedArgs()
            {
                mapping = mapping,
                selectedFieldNames = selectedFieldNames,
                orderFields = orderFields,
                selectedFilters = selectedFilters,
                contextWhereClauses = null,
                filteredFlags = FilteredFlags.notIgnored
            };

            return this.SqlSelectFieldsAndOrdered(args, out parameters);
        }

        public virtual string SqlSelectFieldsAndOrdered(IClassMapper mapping, string[] selectedFieldNames, string[] orderFields, NameValueCollection selectedFilters, IEnumerable<ContextWhereClauseDelegate> contextFilters, out IDictionary<string, object> parameters)
        {
            SqlSelectFieldsAndOrderedArgs args = new SqlSelectFieldsAndOrderedArgs()
            {
                mapping = mapping,
                selectedFieldNames = selectedFieldNames,
                orderFields = orderFields,
                selectedFilters = selectedFilters,
                contextWhereClauses = contextFilters,
                filteredFlags = FilteredFlags.notIgnored
            };

            return this.SqlSelectFieldsAndOrdered(args, out parameters);
        }

        /// <summary>
        /// Builds SELECT, WHERE and ORDER BY in that order. A custom select builder on the mapping
        /// replaces the generated SELECT entirely, and then selectedFieldNames and filteredFlags
        /// have no effect. parameters is always assigned, as an empty dictionary when no filter
        /// adds anything.
        /// </summary>
        public virtual string SqlSelectFieldsAndOrdered(SqlSelectFieldsAndOrderedArgs args, out IDictionary<string, object> parameters)
        {
            StringBuilder sql = new StringBuilder();

            if (args.mapping.CustomSqlSelectBuilder != null)
                sql.Append(args.mapping.CustomSqlSelectBuilder.Invoke(this.Configuration.Dialect));
            else
                sql.Append(this.Select(args.mapping, args.selectedFieldNames, args.filteredFlags));

            // The space keeps the appended WHERE text from touching the last token of the base
            // query.
            sql.Append(" ");

            //append where
            this.AppendWhereClause(sql, this.GetWhereClause(args.selectedFilters, args.mapping, args.contextWhereClauses, out parameters));

            sql.Append(" ");
            // GetSQLOrder returns null when there are no order fields; AppendLine then adds only a
            // line break.
            sql.AppendLine(this.GetSQLOrder(args.mapping, args.orderFields));

            return sql.ToString();
        }

        /// <summary>
        /// Appends a where clause to a SQL statement.
        /// </summary>
        /// <param name="sb">SQL Statement</param>
        /// <param name="whereClause">Where clause that should be appended to the SQL statement</param>
        /// <remarks>
        /// Either WHERE or AND (if required) are added automatically. 
        /// WHERE clauses are appended to a separate SQL string and combined with the rest 
        /// of the query later because if the query contains and ANDCLAUSE marker, the WHERE clause will be 
        /// converted into a AND operator and appended at the ANDCLAUSE marker. This guarantees that empty WHERE
        /// clauses won't appear when string concatenations occurs.
        /// E.g. "SELECT * FROM Customer /*AND*/ WHERE CustomerName = ''". 
        /// </remarks>
        private void AppendWhereClause(StringBuilder sb, string whereClause)
        {
            // An empty clause leaves the query untouched, so markers in a custom query remain in
            // the output as SQL comments.
            if (string.IsNullOrEmpty(whereClause))
                return;

            string sqlQuery = sb.ToString();
            
            // The whole builder is turned into a string to search and rewrite the markers, then
            // cleared and refilled. This is why the WHERE text is built separately and merged only
            // at the end.
            if (!sqlQuery.Contains(ANDCLAUSE) && !sqlQuery.Contains(ORCLAUSE))
            {
                sb.Append(whereClause);
                return;
            }
                        
            sqlQuery = ReplaceConditionMarker(sqlQuery, ANDCLAUSE, " AND ", whereClause);
            sqlQuery = ReplaceConditionMarker(sqlQuery, ORCLAUSE, " OR ", whereClause);
            sb.Clear();
            sb.Append(sqlQuery);
        }

        private string ReplaceConditionMarker(string query, string marker, string conditionOperator ,string whereClause)
        {
            if (query.Contains(marker))
            {
                // Stripping the keyword leaves the bare conditions, which then follow the operator
                // at every occurrence of the marker.
                string criteria = whereClause.Replace("WHERE", string.Empty).Trim();

                StringBuilder sb = new StringBuilder();
                sb.Append(query.Replace(marker, conditionOperator + criteria + " "));

                return sb.ToString();
            }
            else
                return query;
        }

        /// <summary>
        /// A field name starting with "-" is sorted descending. A name in the mapping's custom
        /// order dictionary expands to several columns, and "-" flips each one's own direction. For
        /// example, custom Name mapped to [Last asc, First desc] with "-Name" gives "ORDER BY Last
        /// DESC, First". Other names resolve through mapping.GetColumnName, and names that resolve
        /// to empty are dropped.
        /// </summary>
        protected virtual string GetSQLOrder(IClassMapper mapping, string[] orderFields)
        {
            if (orderFields != null && orderFields.Any())
            {
                StringBuilder sbord = new StringBuilder();

                foreach (var fld in orderFields)
                {
                    bool isDesc = false;
                    string ofld = fld.Trim();
                    if (ofld.StartsWith("-"))
                    {
                        isDesc = true;
                        ofld = ofld.Substring(1);
                    }

                    IEnumerable<OrderByProperty> orderByList;
                    if (mapping.CustomOrderColumnsDictionary.TryGetValue(ofld, out orderByList))
                    {
                        foreach (OrderByProperty orderProp in orderByList)
                        {
                            string sqlFldName = this.GetColumnName(orderProp.PropertyOrder, false);
                            bool orderDesc = isDesc ? !orderProp.Desc : orderProp.Desc;
                            this.AppendFieldNameToSQLString(ref sbord, sqlFldName, orderDesc);
                        }
                    }
                    else
                    {
                        string sqlFldName = mapping.GetColumnName(ofld, this.Configuration.Dialect, false);
                        this.AppendFieldNameToSQLString(ref sbord, sqlFldName, isDesc);
                    }
                }

                return sbord.ToString();
            }
            else
                return null;
        }

        /// <summary>
        /// The first field written opens with "ORDER BY " and later ones with a comma, so the
        /// builder must start empty for a single ORDER BY clause.
        /// </summary>
        protected void AppendFieldNameToSQLString(ref StringBuilder builder, string sqlField, bool descending)
        {
            if (!string.IsNullOrEmpty(sqlField))
            {
                if (builder.Length > 0)
                    builder.Append(", ");
                else
                    builder.Append("ORDER BY ");

                builder.Append(sqlField);

                if (descending)
                    builder.Append(" DESC");
            }
        }

        protected virtual string GetWhereClause(NameValueCollection selectedFilters, IClassMapper mapping, out IDictionary<string, object> parameters)
        {
            return this.GetWhereClause(selectedFilters, mapping, null, out parameters);
        }

        /// <summary>
        /// Each request filter becomes a parenthesised condition; context conditions follow
        /// unwrapped, and all are joined with AND. Two mapped filters therefore give " WHERE
        /// ((column = parameter)) AND ((column = parameter))". The result either starts with "
        /// WHERE " or is empty, which AppendWhereClause relies on.
        /// </summary>
        protected virtual string GetWhereClause(NameValueCollection selectedFilters, IClassMapper mapping, IEnumerable<ContextWhereClauseDelegate> contextFilters, out IDictionary<string, object> parameters)
        {
            parameters = new Dictionary<string, object>();
            string wclause = "";
            
            List<string> whereClauses = new List<string>();
            if (selectedFilters != null && selectedFilters.Count > 0)
            {
                foreach (var fKey in selectedFilters.AllKeys)
                {
                    // NameValueCollection's indexer joins repeated values of a key with commas, so
                    // a key sent twice reaches the parser as one comma-separated string.
                    var filtValue = selectedFilters[fKey];
                    var clause = GetFilterWhereClause(fKey, filtValue, mapping, parameters);

                    // Filters that produce nothing, such as an unknown property or a null custom
                    // delegate, are dropped without an error.
                    if (!string.IsNullOrEmpty(clause))
                        whereClauses.Add($"({clause})"); 
                }
            }

            
            List<string> securityQueryConditions = this.GetContextSecurityWhereClause(mapping, contextFilters, ref parameters);
            
            whereClauses.AddRange(securityQueryConditions);

            wclause = String.Join(" AND ", whereClauses);

            if (string.IsNullOrEmpty(wclause))
                return string.Empty;
            else
                return " WHERE " + wclause;
        }

        /// <summary>
        /// Each context delegate receives the mapping, the shared parameter dictionary by reference
        /// and the dialect. Its condition can therefore refer to parameters it adds there. Blank
        /// results are skipped, and null or empty contextFilters yields an empty list.
        /// </summary>
        private List<string> GetContextSecurityWhereClause(IClassMapper mapping, IEnumerable<ContextWhereClauseDelegate> contextFilters, ref IDictionary<string, object> parameters)
        {
            //Filtro secundário baseado em propriedades do contexto da aplicação
            if (contextFilters != null && contextFilters.Any())
            {
                List<string> conditions = new List<string>(contextFilters.Count());
                foreach (var wclFilter in contextFilters)
                {
                    string cond = wclFilter.Invoke(mapping,ref parameters, this.Configuration.Dialect);
                    if (!string.IsNullOrEmpty(cond))
                        conditions.Add(cond);
                }

                return conditions; 
            }
            else
                return new List<string>();
        }

        private string GetFilterWhereClause(string propertyName, object filterValue, IClassMapper mapping, IDictionary<string, object> parameters)
        {
            // The key "$filter", in any letter case, carries an OData filter expression that is
            // parsed into SQL instead of being treated as a property name.
            if (propertyName.Equals("$filter", StringComparison.InvariantCultureIgnoreCase))
            {
                return this.GetODataFilterWhereClause(filterValue, mapping, parameters);
            }
            else
            {
                WhereClauseDelegate customFilter;
                // A custom delegate registered for the key takes precedence over a mapped property
                // of the same name; a key registered with a null delegate adds no condition.
                if (mapping.CustomWhereClauseDictionary.TryGetValue(propertyName, out customFilter))
                {
                    if (customFilter == null)
                        return null;

                    return customFilter(filterValue, ref parameters, this.Configuration.Dialect);
                }
                else
                {
                    // Filter keys match property names case-insensitively. The value is converted
                    // by ParseToPersistedType before being stored as a parameter.
                    IPropertyMap propertyMap =
                        mapping.Properties.FirstOrDefault(p => p.Name.Equals(propertyName, StringComparison.InvariantCultureIgnoreCase));

                    if (propertyMap != null)
                    {
                        string columnName = this.GetColumnName(propertyMap, false);
                        if (!string.IsNullOrEmpty(columnName))
                        {
                            object value = propertyMap.ParseToPersistedType(filterValue);
                            string paramName = parameters.AddNewParameterAndNameIt(propertyName, value, Configuration.Dialect); ;
                            return string.Format("({0} = {1})", columnName, paramName);
                        }
                    }

                    return null;
                }
            }
        }

        private string GetODataFilterWhereClause(object filterValue, IClassMapper mapping, IDictionary<string, object> parameters)
        {
            // The visitor writes its parameters into the same dictionary as the plain filters and
            // receives the field security provider.
            var vis = new SOLRITRADapperSyntaticTreeVisitor(mapping, parameters, this.Configuration.Dialect, this.FieldSecurityProvider);

            string whereClauses = vis.ParseOdataFilterToSQLWhereClause(filterValue.ToString());
                        
            return whereClauses;
        }

        #endregion

        #region Sql secure querying
        /// <summary>
        /// Unlike Update, values are added here to the supplied parameters dictionary, with names
        /// from AddNewParameterAndNameIt, and the statement must run with that same dictionary.
        /// Additions happen in this order: SET values, current user, keys, then context filters.
        /// Each ToList forces its additions at that point.
        /// </summary>
        public string SqlUpdateSecure(IClassMapper classMap, bool updateControlColumns, IEnumerable<ContextWhereClauseDelegate> contextFilters, IDictionary<string, object> propertiesToUpdate, IDictionary<string, object> registerKeys, IDictionary<string, object> parameters)
        {
            //Checking keys to update
            if (registerKeys == null || !registerKeys.Any())
                throw new SOLRITRAValidateException(Resources.SLibNoKeysOnUpdate);

            //here we insert a list of key fileds to compare to the ones given
            var keycolumns = classMap.Properties.Where(p => !p.Ignored && !p.IsReadOnly && p.KeyType != KeyType.NotAKey).ToList();
            // registerKeys must name exactly the mapped key properties: the same count, with every
            // key Name present. A two-part key with only one value, or with an extra non-key
            // entry, is rejected with a validation exception.
            if (keycolumns.Count() != registerKeys.Count() || !keycolumns.All(kcol => registerKeys.ContainsKey(kcol.Name)))
                throw new SOLRITRAValidateException(Resources.SLibWrongKeyOnUpdate);

            //the properties to update
            var updateMaps = propertiesToUpdate.Select(p => classMap.GetPropertyMap(p.Key));
            //column names necessitam usar quote nas palavras reservadas

            
            var columns = updateMaps.Select(pMap => $"{pMap.GetFormattedcolumnName(Configuration.Dialect, false)} = {parameters.AddNewParameterAndNameIt(pMap.Name, propertiesToUpdate[pMap.Name], Configuration.Dialect)} ").ToList();
            
            // The modifying user is bound here as a parameter taken from the current principal,
            // rather than from a caller-supplied CURRENTUSER entry as in Update.
            if (updateControlColumns)
            {
                string currentDate = this.GetDateQuery();
                columns.Add("RECMODIFIEDON = " + currentDate);

                string paramName = parameters.AddNewParameterAndNameIt("CURRENTUSER", SOLRITRAContextManager.Principal.Identity.Name, Configuration.Dialect);
                columns.Add("RECMODIFIEDBY = " + paramName);
            }

            //here we convert the keyvaluepair into IPropertyMap
            var keyColumns = registerKeys.Select(p => classMap.GetPropertyMap(p.Key));
            // Each registerKeys name is turned into a property map; the check above ensures these
            // are exactly the key properties. Union later merges these conditions with the context
            // conditions and drops exact duplicate strings.
            var keyCols = keyColumns.Select(pMap => $"{pMap.GetFormattedcolumnName(Configuration.Dialect, false)} = {parameters.AddNewParameterAndNameIt(pMap.Name, registerKeys[pMap.Name], Configuration.Dialect)} ").ToList();
                        
            //Creating where / join clause
            List<string> securityQueryConditions = this.GetContextSecurityWhereClause(classMap, contextFilters, ref parameters);
            
            //return sql
            return $"UPDATE {GetTableName(classMap)} SET {string.Join(", ", columns)} WHERE {string.Join(" AND ", keyCols.Union(securityQueryConditions))}"; 
        }
        #endregion

        #region Counting
        /// <summary>
        /// The count column is aliased TOTAL with the dialect's quote characters; FROM comes from
        /// the same FromClause delegate as Select.
        /// </summary>
        public virtual string Count(IClassMapper classMap)
        {
            StringBuilder sql = new StringBuilder( $"SELECT COUNT(*) AS {Configuration.Dialect.OpenQuote}TOTAL{Configuration.Dialect.CloseQuote} FROM {classMap.FromClause.Invoke(this.Configuration.Dialect)}");
            return sql.ToString();
        }

        /// <summary>
        /// Follows the same filter path as SqlSelectFieldsAndOrdered, with an optional custom count
        /// builder and no ORDER BY. Markers in a custom count query receive the criteria the same
        /// way.
        /// </summary>
        public string Count(IClassMapper mapping, NameValueCollection selectedFilters, IEnumerable<ContextWhereClauseDelegate> contextFilters,
            out IDictionary<string, object> parameters)
        {
            StringBuilder sql = new StringBuilder();

            if (mapping.CustomSqlCountBuilder != null)
                sql.Append(mapping.CustomSqlCountBuilder.Invoke(this.Configuration.Dialect));
            else
                sql.Append(this.Count(mapping));

            sql.Append(" ");

            //append where
            this.AppendWhereClause(sql, this.GetWhereClause(selectedFilters, mapping, contextFilters, out parameters));

            return sql.ToString();
        }

        #endregion
    }
}
