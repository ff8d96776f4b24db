/*
 * Fluent builders that chain writes of data set and table properties through DataProps.SetProps,
 * with each setter returning the same builder so calls can be strung together. FluentDataSetProp
 * hands off to a FluentTableProp through ConfigTable, which in turn hands off to a
 * FluentColumnProp through ConfigColumn. Each hand-off clears the parent builder's reference, so
 * configuration moves only downward. FluentDataProps and FluentDataSetBuilder are the static entry
 * points.
 */
using System;
using System.Data;

namespace GARMEREL.Lib
{
    internal sealed class FluentDataSetProp : IDataSetProp {
        DataSet _dataSet;

        internal FluentDataSetProp(DataSet dataSet) {
            this._dataSet = dataSet;
        }

        public IDataSetProp DataServerName(string dataServerName) {
            return this.AddProps(DsProps.DataServerName, dataServerName);
        }

        public IDataSetProp SaveMessage(string saveMessage) {
            return this.AddProps(DsProps.SaveMessage, saveMessage);
        }

        public IDataSetProp AddProps(DsProps props, object value) {
            DataProps.SetProps(this._dataSet, props, value);

            return this;
        }

        /// <summary>
        /// Hands configuration to a builder for the named table. The finally block clears this
        /// builder's DataSet, so any later call on it passes null to DataProps.SetProps. An unknown
        /// table name gives a table builder holding null.
        /// </summary>
        public ITableProp ConfigTable(string tableName) {
            try {
                return new FluentTableProp(this._dataSet.Tables[tableName]);
            } finally {
                this._dataSet = null;
            }
        }
    }

    internal sealed class FluentTableProp : ITableProp {
        internal DataTable _table;

        internal FluentTableProp(DataTable table) {
            this._table = table;
        }

        public ITableProp Id(string id) {
            return this.AddProps(TabProps.Id, id);
        }

        public ITableProp Caption(string caption) {
            return this.AddProps(TabProps.Caption, caption);
        }

        public ITableProp DetailMode(DetailMode detailMode) {
            return this.AddProps(TabProps.DetailMode, detailMode);
        }

        public ITableProp UserFieldsApp(string id) {
            return this.AddProps(TabProps.UserFieldsApp, id);
        }

        public ITableProp ReadOnly(bool readOnly) {
            return this.AddProps(TabProps.ReadOnly, readOnly);
        }

        public ITableProp GridID(string id) {
            return this.AddProps(TabProps.GridID, id);
        }

        public ITableProp OriginTables(string[] tables) {
            return this.AddProps(TabProps.OriginTables, tables);
        }

        public ITableProp ConditionalFormat(ConditionalFormat format) {
            return this.AddProps(TabProps.ConditionalFormat, format);
        }

        public ITableProp MetadataProjectID(string id) {
            return this.AddProps(TabProps.MetadataProjectID, id);
        }

        public ITableProp AllowMultipleRecords(bool allow) {
            return this.AddProps(TabProps.AllowMultipleRecords, allow);
        }

        public ITableProp Required(bool required) {
            return this.AddProps(TabProps.Required, required);
        }

        public ITableProp Master(bool master) {
            return this.AddProps(TabProps.Master, master);
        }

        public ITableProp Detail(string detail) {
            return this.AddProps(TabProps.Detail, detail);
        }

        public ITableProp ApiName(string apiName) {
            return this.AddProps(TabProps.ApiName, apiName);
        }

        public ITableProp ApiContext(string apiContext) {
            return this.AddProps(TabProps.ApiContext, apiContext);
        }

        /// <summary>
        /// Same hand-off for a column. Afterwards this table builder holds no table, so SetItem
        /// would pass null to the action and AddProps would pass null to SetProps.
        /// </summary>
        public IDataColProp ConfigColumn(string columnName) {
            try {
                return new FluentColumnProp(this._table.Columns[columnName]);
            } finally {
                this._table = null;
            }
        }

        /// <summary>
        /// Stores one table property; a null value removes it, as in DataProps.SetProps.
        /// </summary>
        public ITableProp AddProps(TabProps prop, object value) {
            DataProps.SetProps(this._table, prop, value);

            return this;
        }

        /// <summary>
        /// Runs arbitrary code against the wrapped table for settings that have no dedicated
        /// method; a null action is ignored.
        /// </summary>
        public ITableProp SetItem(Action<DataTable> action) {
            if (action != null) {
                action(this._table);
            }

            return this;
        }
    }

    public static class FluentDataProps {
        /// <summary>
        /// Extension entry point, e.g.
        /// dataSet.Config().SaveMessage("Saved").ConfigTable("Orders").Caption("Orders").
        /// </summary>
        public static IDataSetProp Config(this DataSet dataSet) {
            return new FluentDataSetProp(dataSet);
        }

        /// <summary>
        /// Starts directly at table level without a data set builder; the name overload below
        /// yields a builder over null when the table is missing.
        /// </summary>
        public static ITableProp ConfigTable(DataTable table) {
            return new FluentTableProp(table);
        }

        public static ITableProp ConfigTable(DataSet dataSet, string tableName) {
            return new FluentTableProp(dataSet.Tables[tableName]);
        }
    }

    public static class FluentDataSetBuilder {
        public static IDataSetCfg Config(DataSet dataSet) {
            return new FluentDataSet(dataSet);
        }
    }
}
