/*
 * Configures one DataColumn's ColProps values through chained calls. Each setter stores its value
 * through DataProps.SetProps on the held column and returns the same object, so the calls can be
 * chained. ConfigColumn and ConfigTable continue the chain on a new configurator for another
 * column of the same table, or for another table of the column's DataSet. SetItem gives direct
 * access to the raw column between steps.
 */
using System;
using System.Data;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Configuração fluente das propriedades (<see cref="ColProps"/>) de uma coluna.
    /// </summary>
    internal sealed class FluentColumnProp : IDataColProp {
        /// <summary>
        /// Column whose properties are written. ConfigColumn and ConfigTable also reach the table
        /// and the DataSet through it.
        /// </summary>
        internal DataColumn _column;

        internal FluentColumnProp(DataColumn column) {
            this._column = column;
        }

        public IDataColProp Caption(string caption) {
            return this.AddProps(ColProps.Caption, caption);
        }

        /// <summary>
        /// Called without an argument, this stores false, so AllowDBNull() forbids nulls rather
        /// than allowing them. AllowInsert, AllowEdit and AllowFilter have the same default.
        /// </summary>
        public IDataColProp AllowDBNull(bool allow = false) {
            return this.AddProps(ColProps.AllowDBNull, allow);
        }

        public IDataColProp AllowCopyPaste(bool allow) {
            return this.AddProps(ColProps.AllowCopyPaste, allow);
        }

        public IDataColProp AllowInsert(bool allow = false) {
            return this.AddProps(ColProps.AllowInsert, allow);
        }

        public IDataColProp AllowEdit(bool allow = false) {
            return this.AddProps(ColProps.AllowEdit, allow);
        }

        public IDataColProp AllowFilter(bool allow = false) {
            return this.AddProps(ColProps.AllowFilter, allow);
        }

        public IDataColProp ApiName(string apiName) {
            return this.AddProps(ColProps.ApiName, apiName);
        }

        public IDataColProp ControlCaption(string controlCaption) {
            return this.AddProps(ColProps.ControlCaption, controlCaption);
        }

        /// <summary>
        /// These defaults run the other way: ReadOnly(), Visible(), UserVisible(), ControlVisible()
        /// and UserRequired() store true when called with no argument.
        /// </summary>
        public IDataColProp ReadOnly(bool readOnly = true) {
            return this.AddProps(ColProps.ReadOnly, readOnly);
        }

        public IDataColProp Visible(bool visible = true) {
            return this.AddProps(ColProps.Visible, visible);
        }

        public IDataColProp UserVisible(bool visible = true) {
            return this.AddProps(ColProps.UserVisible, visible);
        }

        public IDataColProp ControlVisible(bool visible = true) {
            return this.AddProps(ColProps.ControlVisible, visible);
        }

        public IDataColProp UserRequired(bool visible = true) {
            return this.AddProps(ColProps.UserRequired, visible);
        }

        public IDataColProp Origin(string origin) {
            return this.AddProps(ColProps.Origin, origin);
        }

        public IDataColProp DisplayIndex(int displayIndex) {
            return this.AddProps(ColProps.DisplayIndex, displayIndex);
        }

        public IDataColProp DisplayWidth(int displayWidth) {
            return this.AddProps(ColProps.DisplayWidth, displayWidth);
        }

        public IDataColProp MaxLength(int maxLenght) {
            return this.AddProps(ColProps.MaxLength, maxLenght);
        }

        public IDataColProp DefaultValue(object value) {
            return this.AddProps(ColProps.DefaultValue, value);
        }

        public IDataColProp Mask(string value) {
            return this.AddProps(ColProps.Mask, value);
        }

        public IDataColProp Format(string format) {
            return this.AddProps(ColProps.Format, format);
        }

        public IDataColProp DataFormat(string dataFormat) {
            return this.AddProps(ColProps.DataFormat, dataFormat);
        }

        public IDataColProp ControlType(ControlType type) {
            return this.AddProps(ColProps.ControlType, type);
        }

        public IDataColProp TypeTime(TypeTime type) {
            return this.AddProps(ColProps.TypeTime, type);
        }

        public IDataColProp Fixed(ColumnFixedMode fixedMode) {
            return this.AddProps(ColProps.Fixed, fixedMode);
        }

        /// <summary>
        /// Every setter writes through this method. It returns this instance rather than a new
        /// configurator, which keeps the chain going on the same column.
        /// </summary>
        public IDataColProp AddProps(ColProps prop, object value) {
            DataProps.SetProps(this._column, prop, value);

            return this;
        }

        /// <summary>
        /// Passa a configurar outra coluna da mesma tabela.
        /// </summary>
        public IDataColProp ConfigColumn(string columnName) {
            // The name is looked up only in the held column's table and must exist there. The
            // DataColumnCollection indexer gives null for an unknown name, and the new
            // configurator would then hold that null.
            return new FluentColumnProp(this._column.Table.Columns[columnName]);
        }

        /// <summary>
        /// Passa a configurar outra tabela do DataSet da coluna.
        /// </summary>
        public ITableProp ConfigTable(string tableName) {
            // The held column must belong to a table that belongs to a DataSet. The table name is
            // resolved in that DataSet.
            return new FluentTableProp(this._column.Table.DataSet.Tables[tableName]);
        }

        public IDataColProp SetItem(Action<DataColumn> action) {
            // A null action is skipped, and the chain continues unchanged.
            if (action != null) {
                action(this._column);
            }

            return this;
        }
    }
}
