using GARMEREL.Lib.Data.ORM.Dapper.Mapper.Options;
using GARMEREL.Lib.Data.ORM.Dapper.SQL;
using GARMEREL.Lib.Data.ORM.SQL;
using System.Collections.Generic;
using System.Reflection;

namespace GARMEREL.Lib.Data.ORM.Dapper.Mapper
{
    public interface IPropertyMap
    {
        string TableName { get; }
        string Name { get; }
        string ColumnName { get; }
        bool Ignored { get; }
        bool LookupView { get; }
        bool IsReadOnly { get; }
        string SequenceName { get; }
        KeyType KeyType { get; }
        PropertyInfo PropertyInfo { get; }
        PropertyMapOptions Options { get; }
        string GetFormattedcolumnName(ISqlDialect dialect, bool includeAlias);

        /// <summary>
        /// When using FieldSecuritySelector, this array is null. Because both FieldSecuritySelector and DTOClassMapper 
        /// will be defining why we must check the fields security.
        /// </summary>
        List<string> RequiredWhenFilteredBy { get; set; }

        /// <summary>
        /// Since the user may provide the object to the Update or Insert methods using the prettyfied or the column 
        /// name version, ensure casting the provided value to a valid version matching the real column name.
        /// Another case is the 'numeric' conversion, so that we need a numeric value and user provides a string like 
        /// 'foo', the DBMS breaks. So cast it to be 'safe'.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        object ParseToPersistedType(object value);
    }
}
