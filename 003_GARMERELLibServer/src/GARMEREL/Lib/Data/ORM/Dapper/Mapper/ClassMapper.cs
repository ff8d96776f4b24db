/*
 * ClassMapper holds an explicit mapping of entity T to a table: a derived class constructor calls
 * Table and then Map for each property, and every Map call adds a PropertyMap to the shared
 * MappedProperties list. All later queries read that list: lookups by property name, and filtered
 * projections that Matches narrows and ISqlDialect formats into SELECT columns. Call Table before
 * the Map calls, because each Map records the table name current at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using GARMEREL.Lib.Data.ORM.SQL;
using GARMEREL.Lib.Data.ORM.Utils;
using GARMEREL.Lib.Interfaces.ORM;

namespace GARMEREL.Lib.Data.ORM.Dapper.Mapper
{
    /// <summary>
    /// Mapeamento explícito de uma entidade para uma tabela: a classe derivada informa a tabela
    /// (<see cref="Table"/>) e as propriedades mapeadas (<see cref="Map(Expression{Func{T, object}})"/>) no construtor.
    /// </summary>
    /// <typeparam name="T">Entidade mapeada.</typeparam>
    public class ClassMapper<T> : IBaseClassMapper<T, PropertyMap> where T : class
    {
        #region Construtores

        public ClassMapper()
        {
            // TableName starts as the entity's type name, so a mapper that never calls Table maps
            // to a table named after T.
            EntityType = typeof(T);
            TableName = typeof(T).Name;
            MappedProperties = new List<PropertyMap>();
            // Both custom dictionaries look up keys case-insensitively, so "Username" and
            // "USERNAME" reach the same entry.
            CustomWhereClauseDictionary = new Dictionary<string, WhereClauseDelegate>(StringComparer.OrdinalIgnoreCase);
            CustomOrderColumnsDictionary = new Dictionary<string, IEnumerable<OrderByProperty>>(StringComparer.OrdinalIgnoreCase);
            // FromClause is bound to the GetTableName method rather than a computed string, so it
            // reads SchemaName and TableName when it runs and sees later changes to either.
            FromClause = GetTableName;
        }

        #endregion

        #region Propriedades

        public string SchemaName { get; protected set; }

        public string TableName { get; protected set; }

        public bool SkipCheckPropertyMapInfoForFieldLevelSecurity { get; set; }

        /// <summary>
        /// Propriedade mapeada para a coluna CODCOLIGADA, se houver.
        /// </summary>
        public IPropertyMap ColigadaProperty
        {
            // This is evaluated again on every read and returns null when no non-ignored map has
            // the column CODCOLIGADA, compared case-insensitively.
            get { return MappedProperties.FirstOrDefault(p => !p.Ignored && string.Equals(p.ColumnName, "CODCOLIGADA", StringComparison.OrdinalIgnoreCase)); }
        }

        /// <summary>
        /// Cláusula FROM dos comandos; por padrão, a tabela mapeada.
        /// </summary>
        public SQLFromClauseDelegate FromClause { get; protected set; }

        public Type EntityType { get; private set; }

        public SQLSelectDelegate CustomSqlSelectBuilder { get; set; }

        public SQLCountDelegate CustomSqlCountBuilder { get; set; }

        public IDictionary<string, WhereClauseDelegate> CustomWhereClauseDictionary { get; set; }

        public IDictionary<string, IEnumerable<OrderByProperty>> CustomOrderColumnsDictionary { get; set; }

        public IList<PropertyMap> MappedProperties { get; set; }

        public IEnumerable<IPropertyMap> Properties
        {
            // Each read casts the current list lazily, so the enumeration reflects maps added or
            // removed afterwards.
            get { return MappedProperties.Cast<IPropertyMap>(); }
        }

        #endregion

        #region Configuração do mapeamento

        /// <summary>
        /// Informa a tabela da entidade. Chamado antes dos Map, que herdam a tabela.
        /// </summary>
        public void Table(string tableName)
        {
            // Only TableName changes here; PropertyMaps already created keep the table name they
            // were given.
            TableName = tableName;
        }

        public PropertyMap Map(Expression<Func<T, object>> expression)
        {
            return Map(expression, null);
        }

        public PropertyMap Map(Expression<Func<T, object>> expression, string tableName)
        {
            return Map(GetPropertyInfo(expression), tableName);
        }

        /// <summary>
        /// Mapeia a propriedade; sem tabela informada, usa a da entidade.
        /// </summary>
        public PropertyMap Map(PropertyInfo propertyInfo, string tableName)
        {
            if (propertyInfo == null)
                throw new ArgumentNullException(nameof(propertyInfo));

            // The duplicate check matches names with case-sensitive ==, so mapping the same
            // property twice, for example Map(x => x.Username) twice, throws.
            PropertyMap existing = MappedProperties.FirstOrDefault(p => p.Name == propertyInfo.Name);
            if (existing != null)
                throw new ArgumentException(string.Format("A propriedade '{0}' já está mapeada para a coluna '{1}'.", propertyInfo.Name, existing.ColumnName));

            // A null tableName falls back to the entity's TableName at this moment.
            var result = new PropertyMap(propertyInfo, this, tableName ?? TableName);
            MappedProperties.Add(result);
            return result;
        }

        public void UnMap(Expression<Func<T, object>> expression)
        {
            // Removing a property that is not mapped throws instead of doing nothing.
            PropertyMap map = GetPropertytMap(expression);
            if (map == null)
                throw new ArgumentException(string.Format("A propriedade '{0}' não está mapeada.", GetPropertyInfo(expression).Name));

            MappedProperties.Remove(map);
        }

        #endregion

        #region Consulta do mapeamento

        public PropertyMap GetPropertyMap(string propertyName)
        {
            // The match ignores case and returns the first hit in mapping order; it returns null
            // when none matches.
            return MappedProperties.FirstOrDefault(p => string.Equals(p.Name, propertyName, StringComparison.OrdinalIgnoreCase));
        }

        IPropertyMap IClassMapper.GetPropertyMap(string propertyName)
        {
            return GetPropertyMap(propertyName);
        }

        public bool TryGetPropertyMap(string propertyName, out PropertyMap propertyMap)
        {
            propertyMap = GetPropertyMap(propertyName);
            return propertyMap != null;
        }

        public PropertyMap GetPropertytMap(Expression<Func<T, object>> expression)
        {
            string name = GetPropertyInfo(expression).Name;
            // Unlike GetPropertyMap, this lookup is case-sensitive and uses the exact member name
            // taken from the expression.
            return MappedProperties.FirstOrDefault(p => p.Name == name);
        }

        public Type GetViewPropertyType(string propertyName)
        {
            PropertyMap map = GetPropertyMap(propertyName);
            return map == null ? null : map.PropertyInfo.PropertyType;
        }

        public string GetTableName(ISqlDialect sqlDialect)
        {
            // The third argument to FormatTableName is always null here.
            return sqlDialect.FormatTableName(SchemaName, TableName, null);
        }

        /// <summary>
        /// Nome formatado da coluna da propriedade, ou null se a propriedade não está mapeada.
        /// </summary>
        public string GetColumnName(string fieldName, ISqlDialect sqlDialect, bool includealias = false)
        {
            PropertyMap map = GetPropertyMap(fieldName);
            return map == null ? null : map.GetFormattedcolumnName(sqlDialect, includealias);
        }

        public IEnumerable<string> ColumnsToProject(ISqlDialect sqlDialect, IEnumerable<string> selectedProperties = null)
        {
            // This overload always uses the notIgnored filter, so lookup-view properties are
            // projected only through SelectColumnNames with a flag that includes lookupView.
            return SelectColumnNames(sqlDialect, selectedProperties, FilteredFlags.notIgnored);
        }

        public IEnumerable<string> SelectColumnNames(ISqlDialect sqlDialect, FilteredFlags filteredFlag = FilteredFlags.notIgnored)
        {
            return SelectColumnNames(sqlDialect, null, filteredFlag);
        }

        /// <summary>
        /// Colunas do SELECT (com o nome da propriedade como alias) das propriedades pedidas, ou de todas quando
        /// nenhuma é pedida, que atendem ao filtro.
        /// </summary>
        public IEnumerable<string> SelectColumnNames(ISqlDialect sqlDialect, IEnumerable<string> selectedProperties, FilteredFlags filteredFlag)
        {
            // Every name comes from MappedProperties, and the list is materialized, so the dialect
            // formats each column once, here.
            return SelectPropertiesNames(selectedProperties, filteredFlag)
                .Select(name => GetPropertyMap(name).GetFormattedcolumnName(sqlDialect, true))
                .ToList();
        }

        public IEnumerable<string> SelectPropertiesNames(IEnumerable<string> selectedPropertiesNames, FilteredFlags filteredFlag)
        {
            // Blank or null names are dropped first. A selection such as {" ", null} therefore
            // empties out and counts as none, which selects every property that passes the filter.
            List<string> selected = selectedPropertiesNames?.Where(n => !string.IsNullOrWhiteSpace(n)).ToList();
            bool all = selected == null || selected.Count == 0;

            return MappedProperties
                .Where(p => Matches(p, filteredFlag))
                .Where(p => all || selected.Any(n => string.Equals(n.Trim(), p.Name, StringComparison.OrdinalIgnoreCase)))
                .Select(p => p.Name)
                .ToList();
        }

        #endregion

        #region Métodos privados

        private static bool Matches(PropertyMap property, FilteredFlags filteredFlag)
        {
            // Ignored properties are excluded under any flag.
            if (property.Ignored)
                return false;

            // Lookup-view properties need the lookupView bit and the rest need the notIgnored bit.
            // Example: passing notIgnored alone yields only ordinary properties, while lookupView
            // | notIgnored yields both kinds.
            return property.LookupView
                ? (filteredFlag & FilteredFlags.lookupView) == FilteredFlags.lookupView
                : (filteredFlag & FilteredFlags.notIgnored) == FilteredFlags.notIgnored;
        }

        private static PropertyInfo GetPropertyInfo(Expression<Func<T, object>> expression)
        {
            Expression body = expression.Body;
            // A value-type property in a Func<T, object> lambda is boxed, so its member access
            // arrives wrapped in a Convert node; unwrapping it lets x => x.SomeIntProperty resolve
            // like a reference-type property.
            if (body is UnaryExpression unary && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked))
                body = unary.Operand;

            var property = (body as MemberExpression)?.Member as PropertyInfo;
            // A body that is not a property access, such as a field or a method call, ends up null
            // here and throws.
            if (property == null)
                throw new ArgumentException(string.Format("A expressão '{0}' não indica uma propriedade de {1}.", expression, typeof(T).Name));

            return property;
        }

        #endregion
    }
}
