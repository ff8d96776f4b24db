/*
 * Declares a chained setup for one table's settings. Every member except ConfigColumn returns
 * ITableProp, so calls can be strung together. ConfigColumn instead returns an IDataColProp for
 * the named column.
 */
using System;
using System.Data;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Configuração fluente das propriedades (<see cref="TabProps"/>) de uma tabela.
    /// </summary>
    public interface ITableProp
    {
        ITableProp Id(string id);
        ITableProp Caption(string caption);
        ITableProp DetailMode(DetailMode detailMode);
        ITableProp UserFieldsApp(string id);
        ITableProp ReadOnly(bool readOnly);
        ITableProp GridID(string id);
        ITableProp OriginTables(string[] tables);
        ITableProp ConditionalFormat(ConditionalFormat format);
        ITableProp MetadataProjectID(string id);
        ITableProp AllowMultipleRecords(bool allow);
        ITableProp Required(bool required);
        ITableProp Master(bool master);
        ITableProp Detail(string detail);
        ITableProp ApiName(string apiName);
        ITableProp ApiContext(string apiContext);
        IDataColProp ConfigColumn(string columnName);
        /// <summary>
        /// Accepts any TabProps key with an untyped object value, so the compiler does not check
        /// the value's type.
        /// </summary>
        ITableProp AddProps(TabProps prop, object value);
        /// <summary>
        /// Takes a callback over a DataTable instead of a plain value.
        /// </summary>
        ITableProp SetItem(Action<DataTable> action);
    }
}
