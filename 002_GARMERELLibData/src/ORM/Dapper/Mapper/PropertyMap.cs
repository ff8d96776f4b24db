/*
 * Describes how one CLR property maps to a database column: column and table names, key kind,
 * ignored, read-only and lookup flags, sequence name, default value and field-level security
 * names. It is built with its owning class mapper and configured through fluent methods that
 * return the same instance, so calls chain. Key, Ignore, ReadOnly and SetSequenceName check each
 * other's state and throw ArgumentException on conflicting combinations. GetFormattedcolumnName
 * renders the column through an ISqlDialect, and ParseToPersistedType converts query values to the
 * property's type through SOLRITRAConvert by reflection.
 */
using GARMEREL.Lib.Data.ORM.Dapper.Mapper.Options;
using GARMEREL.Lib.Data.ORM.SQL;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace GARMEREL.Lib.Data.ORM.Dapper.Mapper
{
    public class PropertyMap : IPropertyMap
    {
        public string TableName { get; protected set; }
        public IClassMapper ClassMapper { get; private set; }
        public PropertyMapOptions Options { get; private set; }
        public object DefaultValue { get; private set; } = null;

        /// <summary>
        /// ColumnName starts as the property name, and RequiredWhenFilteredBy starts with that
        /// name. Value types get their default instance, such as 0 for int. Nullable&lt;int&gt; is
        /// a value type, but Activator.CreateInstance returns null for it, so DefaultValue stays
        /// null.
        /// </summary>
        public PropertyMap(PropertyInfo propertyInfo, IClassMapper classMapper, string tableName)
        {
            PropertyInfo = propertyInfo;
            ColumnName = propertyInfo.Name;
            TableName = tableName;
            ClassMapper = classMapper;
            Options = new PropertyMapOptions(this, classMapper);
            RequiredWhenFilteredBy = new List<string> { PropertyInfo.Name };

            if (propertyInfo.PropertyType.IsValueType)
                DefaultValue = Activator.CreateInstance(propertyInfo.PropertyType);
        }
        public virtual string Name => PropertyInfo.Name;
        public string ColumnName { get; private set; }
        public KeyType KeyType { get; private set; }
        public bool Ignored { get; private set; }
        public bool LookupView { get; private set; }      
        public bool IsReadOnly { get; private set; }
        public PropertyInfo PropertyInfo { get; private set; }
        public List<string> RequiredWhenFilteredBy { get; set; }
        public String SequenceName { get; private set; }

        public PropertyMap Column(string columnName)
        {
            // The chained assignment also sets the security column. Calling SecurityColumn before
            // Column therefore gets overwritten, so SecurityColumn must come after Column to
            // differ.
            ColumnName = Options.FieldLevelSecurity.SecurityColumnName = columnName;

            return this;
        }

        public PropertyMap Table(string tableName)
        {
            // This also sets the security table. Passing null clears both, and the security table
            // then falls back to the mapper's table.
            TableName = Options.FieldLevelSecurity.SecurityTableName = tableName;

            return this;
        }

        public PropertyMap AddRequiredwhenFilterBy(string[] filterAlias)
        {
            // List.AddRange throws ArgumentNullException on a null array, and duplicate aliases
            // are kept.
            RequiredWhenFilteredBy.AddRange(filterAlias);
            return this;
        }

        public PropertyMap Key(KeyType keyType)
        {
            // Key refuses ignored or read-only properties, and Ignore and ReadOnly refuse keys.
            // Whichever is called second throws, even Key(KeyType.NotAKey) on an ignored property.
            if (Ignored)
            {
                throw new ArgumentException(string.Format("'{0}' is ignored and cannot be made a key field. ", Name));
            }
            if (IsReadOnly)
            {
                throw new ArgumentException(string.Format("'{0}' is readonly and cannot be made a key field. ", Name));
            }
            KeyType = keyType;
            return this;
        }

        public PropertyMap SetSequenceName(string sequenceName)
        {
            // A null or empty name is a no-op. Any other name requires Key(KeyType.Identity) to
            // have been called first, or it throws.
            if (String.IsNullOrEmpty(sequenceName))
                return this;

            if (KeyType != KeyType.Identity)
            {
                throw new ArgumentException(string.Format(Properties.Resources.S_busequenceNameOnlyidentityKey, Name));
            }

            SequenceName = sequenceName;

            return this;
        }

        public PropertyMap Ignore()
        {
            if (KeyType != KeyType.NotAKey)
            {
                throw new ArgumentException(string.Format("'{0}' is a key field and cannot be ignored.", Name));
            }
            Ignored = true;
            return this;
        }

        public PropertyMap Lookup()
        {
            LookupView = true;
            return this;
        }

        public PropertyMap ReadOnly()
        {
            if (KeyType != KeyType.NotAKey)
            {
                throw new ArgumentException(string.Format("'{0}' is a key field and cannot be marked readonly.", Name));
            }
            IsReadOnly = true;
            return this;
        }

        public PropertyMap SecurityTable(string tableName)
        {
            Options.FieldLevelSecurity.SecurityTableName = tableName;

            return this;
        }

        public PropertyMap SecurityColumn(string columnName)
        {
            Options.FieldLevelSecurity.SecurityColumnName = columnName;

            return this;
        }

        /// <summary>
        /// This replaces the default computed in the constructor, and any value is accepted without
        /// a type check.
        /// </summary>
        public virtual PropertyMap DafaultValue(object defaultValue)
        {
            DefaultValue = defaultValue;
            return this;
        }

        public string GetFormattedcolumnName(ISqlDialect dialect, bool includeAlias)
        {
            return GetFormattedcolumnName(ClassMapper.SchemaName, dialect, includeAlias);
        }

        private string GetFormattedcolumnName(string schemaName, ISqlDialect dialect, bool includeAlias)
        {
            string alias = null;

            // An alias is produced only when the column differs from the property name and
            // includeAlias is true. For example, property CustomerId mapped to CUST_ID gets the
            // alias "CustomerId".
            if (ColumnName != PropertyInfo.Name && includeAlias)
            {
                alias = PropertyInfo.Name;
            }

            // The table is formatted with the class mapper's schema and no alias, and the column
            // is then formatted against that table text.
            var formatedTableName = dialect.FormatTableName(schemaName, TableName, null);

            return dialect.FormatColumnName(formatedTableName, ColumnName, alias);
        }

        private bool IsNumericType(Type type)
        {
            // Type.GetTypeCode reports an enum as its underlying integral type code. Char,
            // Boolean, DateTime and String count as non-numeric.
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.SByte:
                case TypeCode.Single:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                    return true;
            }

            return false;
        }

        public virtual object ParseToPersistedType(object queryValue)
        {
            // A null value returns null before any type lookup.
            if (queryValue == null)
                return null;

            Type valueType = SOLRITRAReflectionUtils.GetGenericType(PropertyInfo.PropertyType);

            // is a string
            if (queryValue is string value && (IsNumericType(valueType) || valueType.IsEnum))
                queryValue = value.Replace("'", "").Replace("\"", "");

            string methodName = nameof(SOLRITRAConvert.ChangeType);
            object[] args = { queryValue, false };

            // Enums go through ToEnum with the value's string form, so the number 2 is passed as
            // "2". Other types go through ChangeType with the extra false argument.
            if (valueType.IsEnum)
            {
                methodName = nameof(SOLRITRAConvert.ToEnum);
                args = new object[] { queryValue.ToString() };
            }

            // MakeGenericMethod closes the converter on the property type, and Invoke with a null
            // target calls it as a static method. Exceptions thrown inside arrive wrapped in
            // TargetInvocationException.
            MethodInfo parse = typeof(SOLRITRAConvert).GetMethod(methodName);
            MethodInfo generic = parse.MakeGenericMethod(valueType);
            return generic.Invoke(null, args);
        }
    }
}
