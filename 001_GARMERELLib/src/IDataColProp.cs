/*
 * Fluent contract for the display and editing properties of one data column. Every setter returns
 * IDataColProp so calls chain, and ConfigColumn moves the chain to another column. ConfigTable
 * hands over to the table level through ITableProp, and SetItem exposes the DataColumn itself for
 * anything without a setter.
 */
using System;

namespace GARMEREL.Lib
{
    public interface IDataColProp
    {
        IDataColProp Caption(string caption);
        /// <summary>
        /// Called with no argument this passes false, whereas ReadOnly, Visible, UserVisible,
        /// ControlVisible and UserRequired pass true when called empty.
        /// </summary>
        IDataColProp AllowDBNull(bool allow=false);
        IDataColProp AllowCopyPaste(bool allow);
        IDataColProp AllowInsert(bool allow = false);
        IDataColProp AllowEdit(bool allow = false);
        IDataColProp AllowFilter(bool allow = false);
        IDataColProp ApiName(string apiName);
        IDataColProp ControlCaption(string controlCaption);
        IDataColProp ReadOnly(bool readOnly = true);
        IDataColProp Visible(bool visible = true);
        IDataColProp UserVisible(bool visible = true);
        IDataColProp ControlVisible(bool visible = true);
        IDataColProp UserRequired(bool visible = true);
        IDataColProp Origin(string origin);
        IDataColProp DisplayIndex(int displayIndex);
        IDataColProp DisplayWidth(int displayWidth);
        IDataColProp MaxLength(int maxLenght);
        IDataColProp DefaultValue(object value);
        IDataColProp Mask(string value);
        IDataColProp Format(string format);
        IDataColProp DataFormat(string dataFormat);
        IDataColProp ControlType(ControlType type);
        IDataColProp TypeTime(TypeTime type);
        IDataColProp Fixed(ColumnFixedMode fixedMode);
        IDataColProp AddProps(ColProps prop, object value);
        IDataColProp ConfigColumn(string columnName);
        ITableProp ConfigTable(string tableName);
        IDataColProp SetItem(Action<System.Data.DataColumn> action);
    }
}
