/*
 * Stores and reads display and behaviour settings for DataSet, DataTable and DataColumn objects.
 * Each setting is either a real DataColumn property or an ExtendedProperties entry whose key is
 * "$" plus the setting's name. The SetProps overloads take key/value pairs: a null value removes
 * the entry. The GetProps overloads read the entry back, fill in a default when it is missing, and
 * turn stored strings back into booleans, numbers, enums or types. The remaining helpers build on
 * GetProps to find columns by Origin or ApiName, map list values to their descriptions, and
 * compose captions, masks, formats and the visible, disabled and required states of a control.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace GARMEREL.Lib
{
    #region DataProps

    /// <summary>
    /// Holds only static members, so all of its state lives in the DataSet, DataTable and
    /// DataColumn objects passed in.
    /// </summary>
    public class DataProps
    {

        #region Métodos privados

        /// <summary>
        /// Maps a ColProps value to its name by position, because ColPropsAsStr indexes this array
        /// with the enum's integer value. A new ColProps member needs its name at the matching
        /// index here, or get and set will use the wrong key.
        /// </summary>
        private static string[] ColPropsStr = {
                "AllowDBNull",
                "AllowCopyPaste",
                "AllowInsert",
                "AllowEdit",
                "AllowFilter",
                "Caption",
                "ControlCaption",
                "ReadOnly",
                "Visible",
                "UserVisible",
                "ControlVisible",
                "UserRequired",
                "SecReadOnly",
                "SecVisible",
                "SecField",
                "Origin",
                "DisplayIndex",
                "DisplayWidth",
                "MaxLength",
                "DefaultValue",
                "EmptyText",
                "Mask",
                "Format",
                "DataFormat",
                "ControlType",
                "ListItems",
                "ListValues",
                "LookupAction",
                "LookupKey",
                "LookupKeyField",
                "LookupDisplayField",
                "LookupResultFields",
                "ValueChecked",
                "ValueUnChecked",
                "ImageGroup",
                "HyperLinkFormatedUrl",
                "HyperLinkUrlFields",
                "HyperLinkFormatedText",
                "HyperLinkNewWindow",
                "DownloadController",
                "TypeTime",
                "LookupSearchField",
                "MasterViewMemoColumn",
                "CallLink",
                "LookupDesc",
                "AutoInc",
                "LookupDataField",
                "Alias",
                "InitiallyVisible",
                "SecTableOrigin",
                "ConditionalFormat",
                "Fixed",
                "MultiLine",
                "CalculatedField",
                "ControlId",
                "ControlParentId",
                "ControlEvent",
                "ControlLabelLocation",
                "LookupFilter",
                "ControlDescription",
                "IsLookupDescription",
                "RemoveLiteralMaskCharactersOnSave",
                "LookupConsSQL",
                "LookupDataServer",
                "HtmlFieldId",
                "LookupActionOwnerData",
                "AttributeTypeLanguage",
                "ControlFormatString",
                "ApiName",
                "LookupEnableAutoFilter",
                "IsGeneratedByFunction",
                "DecimalPrecision",
                "ImageSizeWidth",
                "ImageSizeHeight",
                "LookupSearchService",
                "GridColumns",
                "GridSmColumns",
                "GridMdColumns",
                "GridLgColumns",
                "GridXlColumns",
                "MaskFilter",
                "LookupResultLabels",
                "ListSearchService",
                "ListMultiSelect",
                "TextAreaRows",
                "SwitchTextTrue",
                "SwitchTextFalse",
                "FieldLabel",
                "FieldValue",
                "FieldHelp",
                "FilterGridColumns",
                "FilterGridSmColumns",
                "FilterGridMdColumns",
                "FilterGridLgColumns",
                "FilterGridXlColumns",
                "TableVisible",
                "EditDivider",
                "Group",
                "GroupTitle",
                "GroupOrder",
                "HasGroupInfo",
                "Pattern",
                "ErrorMessage",
                "MaxValue",
                "MinValue",
                "AllowColumnsManager",
                "ShowRequired",
                "AdvancedFilterVisible",
                "HideAlways",
                "LookupCaption",
                "OriginName",
                "OriginTable",
                "OriginalColumnName",
                "CanView",
                "SecurityIgnoringColumn",
                "FieldName",
                "GeneratedByFunction",
                "TokenForFilter",
                "Updatable",
                "AllowColumnSelection",
                "AllowInFilter",
                "AllowInSQL",
                "cpDefaultWidth",
                "UpdatePartName",
                "Obrigatorio",
                "TypeExpand",
                "KeepColumn",
                "TableName",
                "FieldSourceName"
        };

        /// <summary>
        /// Indexes the public properties of DataColumn by name. A ColProps name found here, such as
        /// AllowDBNull, Caption, ReadOnly, MaxLength or DefaultValue, is read and written through
        /// reflection on the column itself. Every other name goes to ExtendedProperties.
        /// </summary>
        private static Dictionary<string, PropertyInfo> _colProps = typeof(DataColumn)
                                .GetProperties()
                                .ToDictionary(x => x.Name, x => x);

        /// <summary>
        /// Gives the value GetProps(DataTable, ...) returns when the table has no "$" entry for the
        /// property. Properties not listed, such as Caption, Id or ApiContext, fall through to
        /// null.
        /// </summary>
        private static object GetTabPropsDefault(DataTable table, TabProps property)
        {
            switch (property)
            {
                case TabProps.ReadOnly:
                    return false;
                case TabProps.DetailMode:
                    return DetailMode.View;
                case TabProps.UserFieldsApp:
                    return "";
                case TabProps.GridID:
                    return "";
                case TabProps.OriginTables:
                    return new string[] { };
                case TabProps.AllowMultipleRecords:
                    return true;
                case TabProps.Required:
                    return false;
                case TabProps.Master:
                    return false;
                case TabProps.Detail:
                    return false;
                case TabProps.DateTimeMode:
                    return DataSetDateTime.Unspecified;
            }
            return null;
        }
        /// <summary>
        /// Default used by GetProps(DataColumn, ...) when no "$" entry exists. Origin, Alias,
        /// SecField and ApiName default to the column's own name, so a column named "Nome" with no
        /// Origin set still has Origin "Nome". Names not listed give null.
        /// </summary>
        private static object GetColPropsDefault(DataColumn column, ColProps property)
        {
            object value = null;
            switch (property)
            {
                case ColProps.AllowInsert:
                    value = true;
                    break;
                case ColProps.AllowEdit:
                    value = true;
                    break;
                case ColProps.AllowFilter:
                    value = true;
                    break;
                case ColProps.AllowCopyPaste:
                    value = true;
                    break;
                case ColProps.Mask:
                    value = "";
                    break;
                case ColProps.MaxLength:
                    value = 0;
                    break;
                case ColProps.Visible:
                    value = true;
                    break;
                case ColProps.UserVisible:
                    value = true;
                    break;
                case ColProps.UserRequired:
                    value = false;
                    break;
                case ColProps.Origin:
                    value = column.ColumnName;
                    break;
                case ColProps.Alias:
                    value = column.ColumnName;
                    break;
                case ColProps.SecReadOnly:
                    value = false;
                    break;
                case ColProps.SecVisible:
                    value = true;
                    break;
                case ColProps.ControlVisible:
                    value = true;
                    break;
                case ColProps.ControlType:
                    value = ControlType.Default;
                    break;
                case ColProps.TypeTime:
                    value = TypeTime.TimeOfDay;
                    break;
                case ColProps.ImageGroup:
                    value = "";
                    break;
                case ColProps.Format:
                    value = "";
                    break;
                case ColProps.SecField:
                    value = column.ColumnName;
                    break;
                case ColProps.SecTableOrigin:
                    value = string.Empty;
                    break;
                case ColProps.MasterViewMemoColumn:
                    value = false;
                    break;
                case ColProps.CallLink:
                    value = false;
                    break;
                case ColProps.InitiallyVisible:
                    value = true;
                    break;
                case ColProps.Fixed:
                    value = ColumnFixedMode.None;
                    break;
                case ColProps.MultiLine:
                    value = false;
                    break;
                case ColProps.IsLookupDescription:
                    value = false;
                    break;
                case ColProps.RemoveLiteralMaskCharactersOnSave:
                    value = false;
                    break;
                case ColProps.ApiName:
                    value = column.ColumnName;
                    break;
                case ColProps.IsGeneratedByFunction:
                    value = false;
                    break;
                case ColProps.cpDefaultWidth:
                    value = true;
                    break;
            }
            return value;
        }

        #endregion

        #region Métodos públicos

        /// <summary>
        /// A ColProps value outside the array's range throws IndexOutOfRangeException.
        /// </summary>
        public static string ColPropsAsStr(ColProps props)
        {
            return ColPropsStr[Convert.ToInt32(props)];
        }
        /// <summary>
        /// Reads values as alternating key and value, e.g. (TabProps.ReadOnly, true,
        /// TabProps.Caption, "Clientes"). A key that is not a TabProps is skipped together with its
        /// value. An odd-length array fails on the last key when values[p + 1] is read.
        /// </summary>
        public static void SetProps(DataTable table, params object[] values)
        {
            for (int p = 0; p < values.Length; p += 2)
            {
                object v = values[p];
                if (v is TabProps)
                {
                    string xProp = ((TabProps) v).ToString();
                    object value = values[p + 1];
                    // Null means "unset": the entry is removed, so a later GetProps returns the
                    // default from GetTabPropsDefault.
                    if (value != null)
                        table.ExtendedProperties["$" + xProp] = value;
                    else if (table.ExtendedProperties.ContainsKey("$" + xProp))
                        table.ExtendedProperties.Remove("$" + xProp);
                }
            }
        }

        /// <summary>
        /// Same pair protocol as the DataTable overload, restricted to DsProps keys on the
        /// DataSet's ExtendedProperties.
        /// </summary>
        public static void SetProps(DataSet dataSet, params object[] values)
        {
            for (int p = 0; p < values.Length; p += 2)
            {
                object v = values[p];
                if (v is DsProps)
                {
                    string xProp = ((DsProps)v).ToString();
                    object value = values[p + 1];
                    if (value != null)
                        dataSet.ExtendedProperties["$" + xProp] = value;
                    else if (dataSet.ExtendedProperties.Contains("$" + xProp))
                        dataSet.ExtendedProperties.Remove("$" + xProp);
                }
            }
        }

        /// <summary>
        /// Returns the raw "$" entry, or null when it is absent: DataSet properties have no
        /// defaults.
        /// </summary>
        public static object GetProps(DataSet dataSet, DsProps property)
        {
            string valorChave = property.ToString();
            var DataSetValue = dataSet.ExtendedProperties["$" + valorChave];

            // Only a DateTimeMode held as text is parsed, case-sensitively, into DataSetDateTime,
            // e.g. "Local" becomes DataSetDateTime.Local. Other properties are returned exactly as
            // stored.
            if (property == DsProps.DateTimeMode && DataSetValue is string)
            {
                if (DataSetValue == null)
                    DataSetValue = DataSetDateTime.Unspecified;
                else
                    DataSetValue = (DataSetDateTime)Enum.Parse(typeof(DataSetDateTime), (string)DataSetValue);
            }

            return DataSetValue;
        }
        /// <summary>
        /// Looks up "$" plus the enum name, e.g. "$ReadOnly", and falls back to the defaults from
        /// GetTabPropsDefault when nothing is stored.
        /// </summary>
        public static object GetProps(DataTable table, TabProps property)
        {
            var key = property.ToString();

            var value = table.ExtendedProperties[$"${key}"];
            if (value == null)
            {
                value = GetTabPropsDefault(table, property);
            }
            else
            {
                // A value held as a string is converted to the type callers cast it to, e.g.
                // "True" for Master becomes true and "View" for DetailMode becomes
                // DetailMode.View. Enum.Parse here is case-sensitive. String values of other
                // properties stay strings.
                if (value is string)
                {
                    if (property == TabProps.DetailMode)
                        value = (DetailMode)Enum.Parse(typeof(DetailMode), (string)value);
                    else if (property == TabProps.ReadOnly ||
                            property == TabProps.AllowMultipleRecords ||
                            property == TabProps.Required ||
                            property == TabProps.Master ||
                            property == TabProps.Detail)
                        value = Convert.ToBoolean(value);
                    else if (property == TabProps.DateTimeMode)
                        value = (DataSetDateTime)Enum.Parse(typeof(DataSetDateTime), (string)value);
                }
            }
            return value;
        }

        /// <summary>
        /// Compares each column's Origin, which falls back to the column name, with columnName
        /// while ignoring case, and returns the first match in column order. Returns null when
        /// nothing matches.
        /// </summary>
        public static DataColumn GetColumnByOrigin(DataTable table, string columnName)
        {
            foreach (DataColumn column in table.Columns)
                if (string.Compare(Convert.ToString(GetProps(column, ColProps.Origin)), columnName, true) == 0)
                    return column;
            return null;
        }

        /// <summary>
        /// Same search as GetColumnByOrigin but on ApiName, which also defaults to the column name.
        /// A column without an ApiName matches its own name in any letter case.
        /// </summary>
        public static DataColumn GetColumnByApiName(DataTable table, string apiName)
        {
            foreach (DataColumn column in table.Columns)
                if (string.Compare(Convert.ToString(GetProps(column, ColProps.ApiName)), apiName, true) == 0)
                    return column;
            return null;
        }

        /// <summary>
        /// Applies ColProps key/value pairs to one column. Names that are DataColumn properties are
        /// set through reflection. Other names are stored in ExtendedProperties under "$" plus the
        /// name, or removed when the value is null. Non-ColProps keys are skipped with their value.
        /// </summary>
        public static void SetProps(DataColumn column, params object[] values)
        {
            for (int p = 0; p < values.Length; p += 2)
            {
                object v = values[p];
                if (v is ColProps)
                {
                    string xProp = ColPropsAsStr((ColProps)v);
                    object value = values[p + 1];
                    // Só modifica a propriedade MaxLength se a coluna for do tipo string
                    if ((ColProps)v == ColProps.MaxLength && column.DataType != typeof(string))
                        continue;

                    // A reflected setter receives the value as given, so it must already have the
                    // property's type: a bool for AllowDBNull or ReadOnly, a string for Caption.
                    PropertyInfo propInfo = null;
                    if (_colProps.ContainsKey(xProp))
                        propInfo = _colProps[xProp];
                    if (propInfo != null)
                    {
                        // When the current caption equals the new one ignoring case, the caption
                        // is cleared first so the following assignment starts from empty. For
                        // example, a current "nome" and a new "Nome" give "" and then "Nome".
                        if ((ColProps)v == ColProps.Caption)
                        {
                            string controlCaption = Convert.ToString(propInfo.GetValue(column, null));
                            string caption = Convert.ToString(value);
                            if (string.Compare(controlCaption, caption, true) == 0)
                                propInfo.SetValue(column, "", null);
                        }
                        propInfo.SetValue(column, value, null);
                    }
                    else if (value != null)
                        column.ExtendedProperties["$" + xProp] = value;
                    else if (column.ExtendedProperties.Contains("$" + xProp))
                        column.ExtendedProperties.Remove("$" + xProp);
                    // Marking a column as the memo column of the master view also hides it,
                    // through a recursive call that sets Visible to false. Setting the flag back
                    // to false does not make the column visible again.
                    if ((ColProps)v == ColProps.MasterViewMemoColumn && SOLRITRAConvert.ToBoolean(value))
                        SetProps(column, ColProps.Visible, false);
                }
            }
        }

        /// <summary>
        /// Read counterpart of SetProps(DataColumn, ...). A DataColumn property is read directly,
        /// so its value never comes from GetColPropsDefault. Otherwise the "$" entry is used, or
        /// the default when it is missing. Only string entries are converted. Values of any other
        /// type are returned as stored.
        /// </summary>
        public static object GetProps(DataColumn column, ColProps property)
        {
            object value;
            string xProp = ColPropsAsStr(property);

            PropertyInfo propInfo = null;
            if (_colProps.ContainsKey(xProp))
                propInfo = _colProps[xProp];
            if (propInfo != null)
                value = propInfo.GetValue(column, null);
            else
            {
                value = column.ExtendedProperties["$" + xProp];
                if (value == null)
                {
                    value = GetColPropsDefault(column, property);
                }
                else
                {
                    // Converts stored text to the type callers expect. For example, "Lookup" for
                    // ControlType is parsed ignoring case, and "false" for Visible becomes false.
                    // A malformed string makes Convert or Enum.Parse throw. Properties not listed
                    // keep their string value.
                    if (value is string)
                    {
                        switch (property)
                        {
                            case ColProps.DisplayIndex:
                            case ColProps.MaxLength:
                                value = Convert.ToInt32(value);
                                break;
                            case ColProps.ControlType:
                                value = Enum.Parse(typeof(ControlType), Convert.ToString(value), true);
                                break;
                            case ColProps.TypeTime:
                                value = Enum.Parse(typeof(TypeTime), Convert.ToString(value), true);
                                break;
                            case ColProps.Fixed:
                                value = Enum.Parse(typeof(ColumnFixedMode), Convert.ToString(value), true);
                                break;
                            case ColProps.AllowCopyPaste:
                            case ColProps.AllowInsert:
                            case ColProps.AllowEdit:
                            case ColProps.AllowFilter:
                            case ColProps.Visible:
                            case ColProps.UserVisible:
                            case ColProps.ControlVisible:
                            case ColProps.UserRequired:
                            case ColProps.SecReadOnly:
                            case ColProps.SecVisible:
                            case ColProps.MasterViewMemoColumn:
                            case ColProps.CallLink:
                            case ColProps.RemoveLiteralMaskCharactersOnSave:
                            case ColProps.ListMultiSelect:
                                value = Convert.ToBoolean(value);
                                break;
                            case ColProps.DataFormat:
                                // Resolves the stored type name first as given and then inside the
                                // GARMEREL.Lib namespace. A short name stored without a namespace
                                // resolves on the second try. If both fail the result is null, and
                                // GetMaskFormat then skips the format override.
                                string vtype = Convert.ToString(value);
                                value = Type.GetType(vtype);
                                if (value == null)
                                    value = Type.GetType("GARMEREL.Lib." + vtype);
                                break;
                            case ColProps.DownloadController:
                                value = Type.GetType(Convert.ToString(value));
                                break;
                            case ColProps.GridColumns:
                            case ColProps.GridSmColumns:
                            case ColProps.GridMdColumns:
                            case ColProps.GridLgColumns:
                            case ColProps.GridXlColumns:
                            case ColProps.TextAreaRows:
                                // The grid and text-area counts come back as Int16, not Int32, so
                                // callers that unbox them must cast to short.
                                value = Convert.ToInt16(value);
                                break;
                        }
                    }
                }
            }
            return value;
        }
        /// <summary>
        /// A name containing a dot is treated as an Origin and matched through GetColumnByOrigin.
        /// Otherwise it is an exact column name. A name that finds no column is ignored without
        /// error.
        /// </summary>
        public static void SetProps(DataTable table, string columnName, params object[] values)
        {
            if (columnName.Contains("."))
            {
                var column = GetColumnByOrigin(table, columnName);
                if (column != null)
                    SetProps(column, values);
            }
            else if (table.Columns.Contains(columnName))
                SetProps(table.Columns[columnName], values);
        }
        /// <summary>
        /// Unlike the other table-level helpers, a dotted name that matches no Origin falls back to
        /// the plain column name. A missing column gives null rather than an exception.
        /// </summary>
        public static object GetProps(DataTable table, string columnName, ColProps property)
        {
            DataColumn column = null;
            if (columnName.Contains("."))
                column = GetColumnByOrigin(table, columnName);
            // DataColumnCollection's string indexer returns null for an unknown name, so the null
            // check that follows covers both lookup paths.
            if (column == null)
                column = table.Columns[columnName];
            if (column != null)
                return GetProps(column, property);
            return null;
        }
        /// <summary>
        /// ListItems and ListValues are parallel lists separated by semicolons. With ListItems
        /// "Ativo;Inativo" and ListValues "A;I", a value of "a" matches "A" ignoring case and
        /// returns "Ativo". Columns whose ControlType is not List, and values with no matching
        /// item, return "".
        /// </summary>
        public static string GetListDescription(DataColumn column, object value)
        {
            if ((ControlType)GetProps(column, ColProps.ControlType) == ControlType.List)
            {
                // A value position that has no item at the same index is skipped by the
                // items.Length check instead of throwing.
                string[] items = Convert.ToString(GetProps(column, ColProps.ListItems)).Split(';');
                string[] values = Convert.ToString(GetProps(column, ColProps.ListValues)).Split(';');
                for (int p = 0; p < values.Length; p++)
                    if (items.Length > p && string.Compare(values[p], Convert.ToString(value), true) == 0)
                        return items[p];
            }
            return "";
        }
        /// <summary>
        /// For a dotted name only the Origin search is tried. If it finds nothing, the result is ""
        /// without trying the plain column name.
        /// </summary>
        public static string GetListDescription(DataTable table, string columnName, object value)
        {
            DataColumn column = null;
            if (columnName.Contains("."))
                column = GetColumnByOrigin(table, columnName);
            else
                column = table.Columns[columnName];
            if (column != null)
                return GetListDescription(column, value);
            else
                return "";
        }
        /// <summary>
        /// Reverse of GetListDescription: with the lists above, "inativo" returns "I". Matching is
        /// on the item text, ignoring case.
        /// </summary>
        public static string GetListValue(DataColumn column, string description)
        {
            if ((ControlType)GetProps(column, ColProps.ControlType) == ControlType.List)
            {
                string[] items = Convert.ToString(GetProps(column, ColProps.ListItems)).Split(';');
                string[] values = Convert.ToString(GetProps(column, ColProps.ListValues)).Split(';');
                for (int p = 0; p < items.Length; p++)
                    if (values.Length > p && string.Compare(items[p], description, true) == 0)
                        return values[p];
            }
            return "";
        }
        public static string GetListValue(DataTable table, string columnName, string description)
        {
            DataColumn column = null;
            if (columnName.Contains("."))
                column = GetColumnByOrigin(table, columnName);
            else
                column = table.Columns[columnName];
            if (column != null)
                return GetListValue(column, description);
            else
                return "";
        }
        /// <summary>
        /// A ControlCaption entry, even an empty string, wins over the column's Caption. Only a
        /// missing entry, which has no default, falls back. A non-string entry makes the cast
        /// throw.
        /// </summary>
        public static string GetControlCaption(DataColumn column)
        {
            string caption = (string)GetProps(column, ColProps.ControlCaption);
            if (caption == null)
                caption = Convert.ToString(GetProps(column, ColProps.Caption));
            return caption;
        }
        public static string GetControlCaption(DataTable table, string columnName)
        {
            DataColumn column = null;
            if (columnName.Contains("."))
                column = GetColumnByOrigin(table, columnName);
            else
                column = table.Columns[columnName];
            if (column != null)
                return GetControlCaption(column);
            else
                return null;
        }
        /// <summary>
        /// An unset or empty TabProps.Caption falls back to the DataTable's TableName.
        /// </summary>
        public static string GetTableCaption(DataTable table)
        {
            string caption = Convert.ToString(GetProps(table, TabProps.Caption));
            if (string.IsNullOrEmpty(caption))
                caption = table.TableName;
            return caption;
        }
        /// <summary>
        /// A detached row, one not yet added to its table, gets the resource caption for a new
        /// record. Otherwise TabProps.Id names the identifying column or columns, separated by
        /// semicolons. Returns null when the table has no Id.
        /// </summary>
        public static string GetRowCaption(DataRow row)
        {
            string result = null;
            if (row.RowState == DataRowState.Detached)
                result = Properties.Resources.SLibCaptionNovoRegistro;
            else
            {
                string id = (string)GetProps(row.Table, TabProps.Id);

                if (!string.IsNullOrEmpty(id))
                {
                    // An Id with more than one name, e.g. "Serie;Numero", is formatted as "{0} -
                    // {1}" from DataSetUtils.GetColumnValues. A single name reads that column of
                    // the row directly.
                    if (id.Split(';').Length > 1)
                        result = string.Format("{0} - {1}", DataSetUtils.GetColumnValues(row, id));
                    else
                        result = row[id].ToString();
                }
            }
            return result;
        }
        /// <summary>
        /// Compares by reference against the table's PrimaryKey array, so only a column that
        /// belongs to that table's key returns true.
        /// </summary>
        public static bool ControlIsPrimaryKey(DataColumn dataColumn)
        {
            bool result = false;
            for (int p = 0; p < dataColumn.Table.PrimaryKey.Length; p++)
                if (dataColumn.Table.PrimaryKey[p] == dataColumn)
                {
                    result = true;
                    break;
                }
            return result;
        }
        /// <summary>
        /// A control is shown only when all four flags are true. Each one defaults to true when
        /// unset, so any single false hides it.
        /// </summary>
        public static bool ControlVisible(DataColumn column)
        {
            return SOLRITRAConvert.ToBoolean(GetProps(column, ColProps.Visible)) &&
                SOLRITRAConvert.ToBoolean(GetProps(column, ColProps.SecVisible)) &&
                SOLRITRAConvert.ToBoolean(GetProps(column, ColProps.UserVisible)) &&
                SOLRITRAConvert.ToBoolean(GetProps(column, ColProps.ControlVisible));
        }
        /// <summary>
        /// Uses the DataColumn's own ReadOnly property or the SecReadOnly extended flag, which
        /// defaults to false.
        /// </summary>
        public static bool ControlDisabled(DataColumn dataColumn)
        {
            return SOLRITRAConvert.ToBoolean(GetProps(dataColumn, ColProps.ReadOnly)) || SOLRITRAConvert.ToBoolean(GetProps(dataColumn, ColProps.SecReadOnly));
        }
        public static bool ControlRequired(DataColumn dataColumn)
        {
            // Equivalent to: primary key, or not AllowDBNull, or UserRequired. For example, a
            // nullable non-key column is required only when UserRequired is true.
            return ControlIsPrimaryKey(dataColumn) || !((bool)GetProps(dataColumn, ColProps.AllowDBNull) && !(bool)GetProps(dataColumn, ColProps.UserRequired));
        }
        /// <summary>
        /// Joins the table caption and row caption as "Clientes: 42". When the row caption is null
        /// or empty, only the table caption is returned.
        /// </summary>
        public static string GetFormCaption(DataRow row)
        {
            string result = GetTableCaption(row.Table);
            string rowCaption = GetRowCaption(row);
            if (!string.IsNullOrEmpty(rowCaption))
                result = string.Format("{0}: {1}", result, rowCaption);
            return result;
        }
        /// <summary>
        /// Mask and Format start from the column's own entries. Convert.ToString turns a null into
        /// "". A non-null DataFormat type then overrides either value, but only with a non-empty
        /// string from SOLRITRADataFormat.
        /// </summary>
        private static void GetMaskFormat(DataColumn column, out string Mask, out string Format)
        {
            Mask = Convert.ToString(GetProps(column, ColProps.Mask));
            Format = Convert.ToString(GetProps(column, ColProps.Format));
            object dataType = GetProps(column, ColProps.DataFormat);
            if (dataType != null)
            {
                SOLRITRADataFormat aFormat = SOLRITRADataFormat.GetDataFormat(dataType);
                if (!string.IsNullOrEmpty(aFormat.Mask))
                    Mask = aFormat.Mask;
                if (!string.IsNullOrEmpty(aFormat.Format))
                    Format = aFormat.Format;
            }
        }
        public static string GetMask(DataColumn column)
        {
            string Mask;
            string Format;

            GetMaskFormat(column, out Mask, out Format);
            return Mask;
        }
        /// <summary>
        /// Table-level lookup as in GetListDescription. A column that is not found gives "".
        /// </summary>
        public static string GetMask(DataTable table, string columnName)
        {
            DataColumn column = null;
            if (columnName.Contains("."))
                column = GetColumnByOrigin(table, columnName);
            else
                column = table.Columns[columnName];
            if (column != null)
                return GetMask(column);
            return "";
        }
        /// <summary>
        /// Shares GetMaskFormat with GetMask, so a DataFormat's Format takes precedence over the
        /// column's own Format entry.
        /// </summary>
        public static string GetFormat(DataColumn column)
        {
            string Mask;
            string Format;

            GetMaskFormat(column, out Mask, out Format);
            return Format;
        }
        public static string GetFormat(DataTable table, string columnName)
        {
            DataColumn column = null;
            if (columnName.Contains("."))
                column = GetColumnByOrigin(table, columnName);
            else
                column = table.Columns[columnName];
            if (column != null)
                return GetFormat(column);
            return "";
        }
        /// <summary>
        /// Creates a nullable, hidden, filterable column whose Origin ties it to a source field.
        /// The properties are set before the column is added to the table.
        /// </summary>
        public static DataColumn AddFilterColumn(DataTable table, Type dataType, string name, string origin, string caption)
        {
            DataColumn column = new DataColumn();
            column.ColumnName = name;
            column.DataType = dataType;
            SetProps(column, ColProps.Caption, caption);
            SetProps(column, ColProps.Origin, origin);
            SetProps(column, ColProps.AllowDBNull, true);
            SetProps(column, ColProps.Visible, false);
            SetProps(column, ColProps.AllowFilter, true);
            // DataColumnCollection.Add throws when the table already has a column with this name,
            // so the column is then never added.
            table.Columns.Add(column);
            return column;
        }
        /// <summary>
        /// These overloads store the key exactly as given, without the "$" prefix, so GetProps does
        /// not see these entries unless the key already includes it. A null owner is ignored.
        /// </summary>
        public static void AddExtendedProperty(DataColumn dataColumn, string key, object value)
        {
            if (dataColumn == null) return;
            AddExtendedProperty(dataColumn.ExtendedProperties, key, value);
        }
        public static void AddExtendedProperty(DataSet dataSet, string key, object value)
        {
            if (dataSet == null) return;
            AddExtendedProperty(dataSet.ExtendedProperties, key, value);
        }
        public static void AddExtendedProperty(DataTable dataTable, string key, object value)
        {
            if (dataTable == null) return;
            AddExtendedProperty(dataTable.ExtendedProperties, key, value);
        }
        /// <summary>
        /// Adds a new key or overwrites an existing one, so repeated calls never throw for a
        /// duplicate key.
        /// </summary>
        public static void AddExtendedProperty(PropertyCollection collection, string key, object value)
        {
            if (collection == null)
                return;
            if (!collection.ContainsKey(key))
                collection.Add(key, value);
            else
                collection[key] = value;
        }
        /// <summary>
        /// Returns the first table whose Master flag is true, in collection order.
        /// </summary>
        public static DataTable GetMasterTable(DataSet dataSet)
        {
            foreach (DataTable table in dataSet.Tables)
                if ((bool)GetProps(table, TabProps.Master))
                    return table;
            // Without a master table the first table is used. A DataSet with no tables throws
            // here.
            return dataSet.Tables[0];
        }
        /// <summary>
        /// TabProps.ApiContext holds a column name. An unset or empty name gives null, and so does
        /// a name that does not exist in the table, because the indexer returns null.
        /// </summary>
        public static DataColumn GetApiContextColumn(DataTable table)
        {
            string columnName = Convert.ToString(GetProps(table, TabProps.ApiContext));
            return !String.IsNullOrEmpty(columnName)? table.Columns[columnName] : null;
        }
        /// <summary>
        /// Reads the key as given, with no "$" prefix. The default is returned when the DataSet is
        /// null or the key is absent, but a key stored with a null value returns null.
        /// </summary>
        public static object GetExtendedProperty(DataSet dataSet, string key, object defaultValue)
        {
            if (dataSet != null && dataSet.ExtendedProperties != null && dataSet.ExtendedProperties.Contains(key))
                return dataSet.ExtendedProperties[key];
            else
                return defaultValue;
        }

        /// <summary>
        /// Returns true only when the flag is stored as a boolean true. A missing key, a string
        /// such as "True", or any other type gives false.
        /// </summary>
        public static bool CheckHasFlagDeleteExtentedPropertity(DataSet dataSet)
        {
            bool isDeleteFactor = false;
            try
            {
                string key = "isDeleteSOLRITRAFormView";
                var valueObj = GetExtendedProperty(dataSet, key, false);

                bool valueBool;
                if (valueObj != null && (valueObj is bool))
                {
                    valueBool = (bool)valueObj;
                    isDeleteFactor = valueBool;
                }

                return isDeleteFactor;
            }
            catch (Exception)
            {
                // Any exception while reading the flag is swallowed, and the method returns false.
                return isDeleteFactor;
            }
        }

        #endregion
    }

    #endregion
}
