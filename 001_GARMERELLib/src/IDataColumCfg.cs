/*
 * Fluent builder for one typed DataColumn, where T is the column's value type, and its setters
 * return the same builder. AddColumn<T1> starts a new column of another type, AddTable and the
 * DataSet property climb back to the table and data-set builders, and the AddConstraint overloads
 * add keys.
 */
using System;
using System.Data;

namespace GARMEREL.Lib
{
    public interface IDataColumCfg<T>
    {
        IDataColumCfg<T> AddControlColumns();
        IDataColumCfg<T> AllowDbNull(bool allow = false);
        IDataColumCfg<T> AutoIncrement(bool autoInc = false);
        IDataColumCfg<T> AutoIncrementSeed(long seed = 1);
        IDataColumCfg<T> AutoIncrementStep(long step = 1);
        IDataColumCfg<T> Caption(string caption = "");
        IDataColumCfg<T> ColumnMapping(MappingType mapping);
        IDataColumCfg<T> DateTimeMode(DataSetDateTime mode);
        IDataColumCfg<T> DefaultValue(object value);
        IDataColumCfg<T> Expression(string expression);
        IDataColumCfg<T> MaxLength(int maxLength);
        /// <summary>
        /// Called with no argument this passes false, the opposite of IDataColProp.ReadOnly, whose
        /// default argument is true.
        /// </summary>
        IDataColumCfg<T> ReadOnly(bool readOnly = false);
        IDataColumCfg<T> Unique(bool unique = false);
        IDataColumCfg<T> SetValues(params Action<System.Data.DataColumn>[] actions);

        IDataColumCfg<T1> AddColumn<T1>(string columnName);
        IDataTableCfg AddTable(string tableName);

        IDataSetCfg DataSet { get; }
        IDataColumCfg<T> SetPrimaryKey(params string[] columnNames);
        /// <summary>
        /// Unlike the bool overloads, this one names a primary-key column and a foreign-key column.
        /// </summary>
        IDataColumCfg<T> AddConstraint(string constraintName, string columConstrainted, bool primaryKey);
        IDataColumCfg<T> AddConstraint(string constraintName, string primaryKeyCol, string foreignKeyCol);
        IDataColumCfg<T> AddConstraint(string constraintName, string[] columns, bool primaryKey);
        IDataColumCfg<T> AddConstraint(string constraintName, string[] primaryKeyColumns, string[] foreignKeyColumns);
    }
}
