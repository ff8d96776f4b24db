using GARMEREL.Lib.Data.ORM.SQL;
using GARMEREL.Lib.Data.ORM.Utils;
using GARMEREL.Lib.Interfaces.ORM;
using System;
using System.Collections.Generic;

namespace GARMEREL.Lib.Data.ORM.Dapper.Mapper
{
    public interface IClassMapper
    {
        string SchemaName { get; }
        string TableName { get; }
        /// <summary>
        /// Using the field security provider, the mapping class checks if the user has permission over *explicitly 
        /// selected* fields (the one in your where clauses). Some custom queries that performs actions with several entities (even if one), 
        /// do not support the permission auditing using the custom mappings, so we need to disable the security check on that container.
        /// </summary>
        bool SkipCheckPropertyMapInfoForFieldLevelSecurity { get; set; }
        IPropertyMap ColigadaProperty { get; }
        SQLFromClauseDelegate FromClause { get; }
        Type EntityType { get; }
        IEnumerable<string> ColumnsToProject(ISqlDialect sqlDialect, IEnumerable<string> selectedProperties = null);
        string GetTableName(ISqlDialect sqlDialect);
        string GetColumnName(string fieldName, ISqlDialect sqlDialect, bool includealias = false);
        IEnumerable<string> SelectColumnNames(ISqlDialect sqlDialect, FilteredFlags filteredFlag = FilteredFlags.notIgnored);
        IEnumerable<string> SelectColumnNames(ISqlDialect sqlDialect, IEnumerable<string> selectedProperties, FilteredFlags filteredFlag);
        IEnumerable<string> SelectPropertiesNames(IEnumerable<string> selectedPropertiesNames, FilteredFlags filteredFlag);
        SQLSelectDelegate CustomSqlSelectBuilder { get; set; }
        IDictionary<string, WhereClauseDelegate> CustomWhereClauseDictionary { get; set; }
        IDictionary<string, IEnumerable<OrderByProperty>> CustomOrderColumnsDictionary { get; set; }
        IEnumerable<IPropertyMap> Properties { get; }
        IPropertyMap GetPropertyMap(string propertyName);
        SQLCountDelegate CustomSqlCountBuilder { get; set; }
        Type GetViewPropertyType(string propertyName);
    }
}
