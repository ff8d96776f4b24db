/*
 * Masks and restores column values in DataSet tables according to per-column security properties
 * read through DataProps. For reading, ApplySecurity replaces values in hidden, non-read-only
 * columns with DBNull and keeps the real value in the column's ExtendedProperties, under a key
 * built from the row's index. For writing, it checks columns gated by CanView and mandatory
 * columns for user changes, and throws SOLRITRAFieldsSecurityException when it finds one.
 * Otherwise it puts kept values back into both the current and original row versions. The writing
 * pass relies on keys left by the reading pass, so rows must keep their positions between the two.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Linq;
using GARMEREL.Lib;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Implementação do contrato <see cref="IRMSFieldsSecurity"/>.
    /// </summary>
    public sealed class SOLRITRAFieldsSecurity : IRMSFieldsSecurity
    {
        #region Constants

        private const string ORIGINALVALUEEXTENDEDPROPERTY = "@ORIGINALVALUE";

        #endregion

        #region Private Static Fields

        /// <summary>
        /// The only instance, since the constructor is private; it is exposed through Instance.
        /// </summary>
        private static readonly SOLRITRAFieldsSecurity instance = new SOLRITRAFieldsSecurity();

        /// <summary>
        /// Value written over fields the user may not view.
        /// </summary>
        private static readonly object DEFAULTVALUECANNOTVIEW = DBNull.Value;

        /// <summary>
        /// Internal DataRow method found by reflection; SetOriginalValue uses it to get the storage
        /// record index behind a row version.
        /// </summary>
        private static readonly MethodInfo GetRecordFromVersionMethod = typeof(DataRow).GetMethod("GetRecordFromVersion", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>
        /// Non-public DataColumn indexer over storage records, used to overwrite a value in a given
        /// record directly.
        /// </summary>
        private static readonly PropertyInfo IndexerProperty = typeof(DataColumn).GetProperty("Item", BindingFlags.NonPublic | BindingFlags.Instance);

        #endregion

        #region Constructors

        /// <summary>
        /// Constrói uma instância do tipo <see cref="SOLRITRAFieldsSecurity"/>.
        /// </summary>
        private SOLRITRAFieldsSecurity()
        {
        }

        #endregion

        #region Static Properties

        public static IRMSFieldsSecurity Instance
        {
            get { return instance; }
        }

        #endregion

        #region IRMSFieldsSecurity Implementation

        /// <summary>
        /// Aplica as seguranças para os campos do DataSet informado.
        /// </summary>
        /// <param name="dataset">Informa o DataSet que será aplicado as seguranças.</param>
        /// <param name="secContext">Informa o contexto, se leitura ou escrita, das seguranças.</param>
        public void ApplySecurity(DataSet dataset, SecurityContext secContext)
        {
            // Contexts other than Reading and Writing leave the DataSet untouched.
            switch (secContext)
            {
                case SecurityContext.Reading:
                    InternalApplySecurityForRead(dataset);
                    break;
                case SecurityContext.Writing:
                    InternalApplySecurityForWrite(dataset);
                    break;
            }
        }

        #endregion

        #region Private Methods

        private void InternalApplySecurityForRead(DataSet dataset)
        {
            foreach (DataTable table in dataset.Tables)
            {
                // Empty tables are skipped before any column property is read.
                if (table.Rows.Count == 0)
                    continue;

                // Materialized because ChangeColumnData walks these columns once per row, and the
                // lazy iterator would query the properties again each time.
                var cannotViewColumns = GetCannotViewColumns(table).ToList();

                if (cannotViewColumns.Count > 0)
                    ChangeColumnData(table, cannotViewColumns, DEFAULTVALUECANNOTVIEW);
            }
        }

        private IEnumerable<DataColumn> GetCannotViewColumns(DataTable table)
        {
            foreach (DataColumn column in table.Columns)
            {
                // A column counts as hidden when its CanView property converts to false.
                var cannotView = !Convert.ToBoolean(DataProps.GetProps(table, column.ColumnName, ColProps.CanView));
                if (cannotView)
                    yield return column;
            }
        }

        private void ChangeColumnData(DataTable table, IEnumerable<DataColumn> cannotViewColumns, object value)
        {
            // Load mode suspends notifications and constraint checks while values are overwritten;
            // the finally makes EndLoadData run even if a write throws.
            table.BeginLoadData();
            try
            {
                foreach (DataRow row in table.Rows)
                {
                    var rowState = row.RowState;

                    // Deleted rows have no current version to read or write.
                    if (rowState == DataRowState.Deleted)
                        continue;

                    foreach (var column in cannotViewColumns)
                    {
                        var readonlyable = Convert.ToBoolean(DataProps.GetProps(table, column.ColumnName, ColProps.ReadOnly));

                        // Columns whose ReadOnly property is true keep their value and get no kept
                        // entry.
                        if (!readonlyable)
                        {
                            // The real value is stored on the column, keyed by row position,
                            // before it is masked.
                            column.ExtendedProperties[ORIGINALVALUEEXTENDEDPROPERTY + table.Rows.IndexOf(row)] = row[column];
                            row[column] = value;
                        }
                    }

                    var newRowState = row.RowState;

                    // Masking must not look like a user edit. An Added row is set back to Added,
                    // and a row that was Unchanged accepts the masked value as its original.
                    // Example: Unchanged row 2 holding 5000 ends Unchanged holding DBNull, with
                    // 5000 kept under "@ORIGINALVALUE2".
                    if ((rowState == DataRowState.Added) && (newRowState == DataRowState.Modified))
                        row.SetAdded();
                    else if ((rowState == DataRowState.Unchanged) && (newRowState != DataRowState.Unchanged))
                        row.AcceptChanges();
                }
            }
            finally
            {
                table.EndLoadData();
            }
        }

        private void InternalApplySecurityForWrite(DataSet dataset)
        {
            foreach (DataTable table in dataset.Tables)
            {
                // When the table names update parts, only columns whose UpdatePartName is among
                // them are checked; a null or empty array means every column is checked.
                string[] updateParts = table.GetUpdateParts();

                foreach (DataColumn column in table.Columns)
                {
                    if (updateParts != null && updateParts.Length > 0)
                    {
                        var theColumnUpdateParts = SOLRITRAConvert.ToString(DataProps.GetProps(table, column.ColumnName, ColProps.UpdatePartName));
                        var containsUpdatePart = updateParts.Contains(theColumnUpdateParts);

                        if (!containsUpdatePart)
                            continue;
                    }

                    // Columns failing CanView are the ones masked on read, so an incoming value
                    // that differs from the kept one is rejected.
                    var readOnly = !Convert.ToBoolean(DataProps.GetProps(table, column.ColumnName, ColProps.CanView));

                    if (readOnly)
                    {
                        // A user change requires a value that is neither DBNull nor the column
                        // default, a kept value, and a difference between them. Example: kept 5000
                        // and incoming 6000 throws; incoming DBNull passes and is restored to
                        // 5000.
                        RevertColumnChange(table, column, row => (row[column] != DBNull.Value) && (row.Table.Columns[column.ToString()].ExtendedProperties[ORIGINALVALUEEXTENDEDPROPERTY + row.Table.Rows.IndexOf(row)] != null) && !row.Table.Columns[column.ToString()].ExtendedProperties[ORIGINALVALUEEXTENDEDPROPERTY + row.Table.Rows.IndexOf(row)].Equals(row[column]) && !row[column].Equals(column.DefaultValue));
                    }
                    else
                    {
                        // Viewable columns are checked only when their Obrigatorio property is
                        // true.
                        var mandatory = Convert.ToBoolean(DataProps.GetProps(table, column.ColumnName, ColProps.Obrigatorio));

                        if (mandatory)
                        {
                            // Added rows have no original version to read, so they are compared
                            // with the column default instead.
                            RevertColumnChange(table, column, row => (row.RowState == DataRowState.Added) ? (!row[column].Equals(column.DefaultValue)) : (!row[column].Equals(row[column, DataRowVersion.Original])));
                        }
                    }
                }
            }
        }

        private void RevertColumnChange(DataTable table, DataColumn column, Predicate<DataRow> valueChangedByUserCondition)
        {
            table.BeginLoadData();
            try
            {
                foreach (DataRow row in table.Rows)
                {
                    var rowState = row.RowState;

                    if (rowState == DataRowState.Deleted)
                        continue;

                    // A true predicate aborts the whole call, naming the column's caption, or its
                    // name when no caption is set.
                    if (valueChangedByUserCondition(row))
                    {
                        var caption = DataProps.GetProps(table, column.ColumnName, ColProps.Caption) ?? column.ColumnName;
                        throw new SOLRITRAFieldsSecurityException(string.Format(GARMEREL.Lib.Server.Properties.Resources.SLibFieldSecurityUserCanNotModify, caption));
                    }

                    // No kept value, so this column was not masked for this row.
                    if (column.ExtendedProperties[ORIGINALVALUEEXTENDEDPROPERTY + table.Rows.IndexOf(row)] == null)
                    {
                        // New rows get the column default, or DBNull if the column allows it, and
                        // the call fails when neither is possible. Columns marked ReadOnly on the
                        // DataColumn are left as sent.
                        if (rowState == DataRowState.Added)
                        {
                            if (!column.ReadOnly)
                            {
                                if ((column.DefaultValue != null) && (column.DefaultValue != DBNull.Value))
                                    row[column] = column.DefaultValue;
                                else if (column.AllowDBNull)
                                {
                                    if (row[column] != DBNull.Value)
                                        row[column] = DBNull.Value;
                                }
                                else
                                {
                                    throw new SOLRITRAFieldsSecurityException(string.Format(GARMEREL.Lib.Server.Properties.Resources.SLibIsNotDBNull, column.ColumnName));
                                }
                            }
                        }
                        else if (rowState == DataRowState.Modified)
                        {
                            // Existing rows may carry no difference between current and original
                            // values for this column.
                            if (!row[column, DataRowVersion.Current].Equals(row[column, DataRowVersion.Original]))
                                throw new SOLRITRAFieldsSecurityException(String.Format(Properties.Resources.SLibUserNotPermissionEditField + " " + column.ColumnName));
                        }
                    }
                    else
                    {
                        // The kept value goes into the original version first, so that after the
                        // current value is restored both versions match and no change shows for
                        // the column.
                        SetOriginalValue(row, column, column.ExtendedProperties[ORIGINALVALUEEXTENDEDPROPERTY + table.Rows.IndexOf(row)]);

                        row[column] = column.ExtendedProperties[ORIGINALVALUEEXTENDEDPROPERTY + table.Rows.IndexOf(row)];

                        // Row state is put back as in ChangeColumnData, since assigning the value
                        // marks the row Modified.
                        var newRowState = row.RowState;

                        if ((rowState == DataRowState.Added) && (newRowState == DataRowState.Modified))
                            row.SetAdded();
                        else if ((rowState == DataRowState.Unchanged) && (newRowState != DataRowState.Unchanged))
                            row.AcceptChanges();
                    }
                }
            }
            finally
            {
                table.EndLoadData();
            }
        }

        private void SetOriginalValue(DataRow row, DataColumn column, object value)
        {
            // Added rows have no original record to overwrite.
            if (row.RowState == DataRowState.Added)
                return;

            // Finds the record index holding the row's original version and writes the value
            // straight into column storage at that index, outside row change tracking.
            var record = (int)GetRecordFromVersionMethod.Invoke(row, new object[] { DataRowVersion.Original });

            IndexerProperty.SetValue(column, value, new object[] { record });
        }

        #endregion
    }
}
