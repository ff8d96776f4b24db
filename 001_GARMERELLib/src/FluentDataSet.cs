/*
 * Builds a DataSet's schema through chained calls: FluentDataSet adds tables and relations,
 * FluentDataTable adds columns, and FluentDataColumn sets DataColumn properties, keys and
 * constraints. Each column configurator keeps its owner and its table configurator, so a chain can
 * add another column or table, or go back to the DataSet, without a break. Tables and columns that
 * already exist are reused, so the same chain can run against a partly built DataSet. Columns from
 * other tables are named as "TABELA.COLUNA" and resolved by GetColumn.
 */
using System;
using System.Data;
using System.Linq;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Construção fluente da estrutura de um DataSet: tabelas, colunas, chaves, restrições e relações.
    /// </summary>
    internal sealed class FluentDataSet : IDataSetCfg {
        internal DataSet _dataSet;

        internal FluentDataSet(DataSet dataSet) {
            this._dataSet = dataSet;
        }

        public IDataTableCfg AddTable(string tableName) {
            // Reuses an existing table of that name instead of adding a duplicate. Two AddTable
            // calls with the same name therefore configure one table.
            DataTable table = this._dataSet.Tables.Contains(tableName) ? this._dataSet.Tables[tableName] : this._dataSet.Tables.Add(tableName);
            return new FluentDataTable(this, table);
        }

        /// <summary>
        /// Both arguments are "TABELA.COLUNA". GetColumn only looks them up, so the tables and
        /// columns must already have been added.
        /// </summary>
        public IDataSetCfg AddRelation(string relationName, string tableDotColumParent, string tableDotColumChild) {
            DataColumn parent = this.GetColumn(tableDotColumParent);
            DataColumn child = this.GetColumn(tableDotColumChild);
            this._dataSet.Relations.Add(relationName, parent, child);

            return this;
        }

        public IDataSetCfg AddRelation(string relationName, string parentTable, string[] columParent, string childTable, string[] columChild) {
            DataTable parent = this._dataSet.Tables[parentTable];
            DataTable child = this._dataSet.Tables[childTable];
            // Parent and child columns are paired by position, so both arrays need the same length
            // and matching column types. Each name is resolved in its own table.
            this._dataSet.Relations.Add(relationName,
                columParent.Select(c => parent.Columns[c]).ToArray(),
                columChild.Select(c => child.Columns[c]).ToArray());

            return this;
        }

        public IDataSetProp ConfigProps() {
            return new FluentDataSetProp(this._dataSet);
        }

        /// <summary>
        /// Coluna no formato "TABELA.COLUNA".
        /// </summary>
        private DataColumn GetColumn(string tableDotColumn) {
            // The text is split at the first dot, so "GCOLIGADA.CODCOLIGADA" gives table
            // "GCOLIGADA" and column "CODCOLIGADA". The dot index is -1 when there is no dot and 0
            // for ".COL"; both are rejected because no table name comes before the dot.
            int dot = tableDotColumn.IndexOf('.');
            if (dot <= 0)
                throw new ArgumentException(string.Format("Coluna '{0}' deve ser informada como TABELA.COLUNA.", tableDotColumn));

            return this._dataSet.Tables[tableDotColumn.Substring(0, dot)].Columns[tableDotColumn.Substring(dot + 1)];
        }

        #region Tabela e coluna

        private sealed class FluentDataTable : IDataTableCfg {
            private readonly FluentDataSet _owner;
            private readonly DataTable _table;

            internal FluentDataTable(FluentDataSet owner, DataTable table) {
                this._owner = owner;
                this._table = table;
            }

            public IDataColumCfg<T> AddColumn<T>(string columnName) {
                // DataColumn does not accept Nullable<T> as its type, so the underlying type is
                // used. For example, AddColumn<int?>("ID") creates an Int32 column, and
                // nullability is then governed by AllowDbNull.
                Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                // An existing column is reused as it is; its type is not changed even when T
                // differs.
                DataColumn column = this._table.Columns.Contains(columnName) ? this._table.Columns[columnName] : this._table.Columns.Add(columnName, type);
                return new FluentDataColumn<T>(this._owner, this, column);
            }

            public IDataTableCfg CaseSensitive(bool caseSensitive = true) {
                this._table.CaseSensitive = caseSensitive;
                return this;
            }
        }

        private sealed class FluentDataColumn<T> : IDataColumCfg<T> {
            private readonly FluentDataSet _owner;
            private readonly FluentDataTable _tableCfg;
            private readonly DataColumn _column;

            /// <summary>
            /// The owner and the table configurator are kept so that AddColumn, AddTable and
            /// DataSet can continue the chain from a column step.
            /// </summary>
            internal FluentDataColumn(FluentDataSet owner, FluentDataTable tableCfg, DataColumn column) {
                this._owner = owner;
                this._tableCfg = tableCfg;
                this._column = column;
            }

            private DataTable Table {
                get { return this._column.Table; }
            }

            public IDataSetCfg DataSet {
                get { return this._owner; }
            }

            /// <summary>
            /// Inclui na tabela as colunas de controle (RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON).
            /// </summary>
            public IDataColumCfg<T> AddControlColumns() {
                // These columns are added to the table, not linked to the configured column, and
                // the chain still points at the original column.
                this.AddIfMissing("RECCREATEDBY", typeof(string));
                this.AddIfMissing("RECCREATEDON", typeof(DateTime));
                this.AddIfMissing("RECMODIFIEDBY", typeof(string));
                this.AddIfMissing("RECMODIFIEDON", typeof(DateTime));
                return this;
            }

            private void AddIfMissing(string columnName, Type type) {
                // Names that already exist are skipped. Calling AddControlColumns from several
                // columns of the same table therefore adds each control column once.
                if (!this.Table.Columns.Contains(columnName))
                    this.Table.Columns.Add(columnName, type);
            }

            /// <summary>
            /// With no argument, AllowDbNull, AutoIncrement, ReadOnly and Unique all set false,
            /// which clears the property.
            /// </summary>
            public IDataColumCfg<T> AllowDbNull(bool allow = false) {
                this._column.AllowDBNull = allow;
                return this;
            }

            public IDataColumCfg<T> AutoIncrement(bool autoInc = false) {
                this._column.AutoIncrement = autoInc;
                return this;
            }

            public IDataColumCfg<T> AutoIncrementSeed(long seed = 1) {
                this._column.AutoIncrementSeed = seed;
                return this;
            }

            public IDataColumCfg<T> AutoIncrementStep(long step = 1) {
                this._column.AutoIncrementStep = step;
                return this;
            }

            public IDataColumCfg<T> Caption(string caption = "") {
                this._column.Caption = caption;
                return this;
            }

            public IDataColumCfg<T> ColumnMapping(MappingType mapping) {
                this._column.ColumnMapping = mapping;
                return this;
            }

            public IDataColumCfg<T> DateTimeMode(DataSetDateTime mode) {
                this._column.DateTimeMode = mode;
                return this;
            }

            public IDataColumCfg<T> DefaultValue(object value) {
                // null is stored as DBNull.Value, the value a DataColumn uses to mean it has no
                // default.
                this._column.DefaultValue = value ?? DBNull.Value;
                return this;
            }

            public IDataColumCfg<T> Expression(string expression) {
                this._column.Expression = expression;
                return this;
            }

            public IDataColumCfg<T> MaxLength(int maxLength) {
                this._column.MaxLength = maxLength;
                return this;
            }

            public IDataColumCfg<T> ReadOnly(bool readOnly = false) {
                this._column.ReadOnly = readOnly;
                return this;
            }

            public IDataColumCfg<T> Unique(bool unique = false) {
                this._column.Unique = unique;
                return this;
            }

            public IDataColumCfg<T> SetValues(params Action<DataColumn>[] actions) {
                // A null array is treated as empty and null entries are skipped, so
                // SetValues(null) does nothing.
                foreach (Action<DataColumn> action in actions ?? new Action<DataColumn>[0])
                    action?.Invoke(this._column);
                return this;
            }

            public IDataColumCfg<T1> AddColumn<T1>(string columnName) {
                return this._tableCfg.AddColumn<T1>(columnName);
            }

            public IDataTableCfg AddTable(string tableName) {
                return this._owner.AddTable(tableName);
            }

            public IDataColumCfg<T> SetPrimaryKey(params string[] columnNames) {
                // Replaces the table's whole primary key with the named columns, in the given
                // order. The names are resolved only in this table.
                this.Table.PrimaryKey = columnNames.Select(c => this.Table.Columns[c]).ToArray();
                return this;
            }

            public IDataColumCfg<T> AddConstraint(string constraintName, string columConstrainted, bool primaryKey) {
                return this.AddConstraint(constraintName, new[] { columConstrainted }, primaryKey);
            }

            public IDataColumCfg<T> AddConstraint(string constraintName, string primaryKeyCol, string foreignKeyCol) {
                return this.AddConstraint(constraintName, new[] { primaryKeyCol }, new[] { foreignKeyCol });
            }

            public IDataColumCfg<T> AddConstraint(string constraintName, string[] columns, bool primaryKey) {
                // Adds a UniqueConstraint over the named columns of this table. When primaryKey is
                // true, it also becomes the table's primary key.
                this.Table.Constraints.Add(constraintName, columns.Select(c => this.Table.Columns[c]).ToArray(), primaryKey);
                return this;
            }

            /// <summary>
            /// Chave estrangeira: as colunas de chave primária ("TABELA.COLUNA") referenciadas pelas colunas desta tabela.
            /// </summary>
            public IDataColumCfg<T> AddConstraint(string constraintName, string[] primaryKeyColumns, string[] foreignKeyColumns) {
                // Parent names go through GetColumn, so they must be written as "TABELA.COLUNA".
                // Child names without a dot are resolved in this table; for example, parent
                // "PAI.ID" with child "IDPAI".
                DataColumn[] parent = primaryKeyColumns.Select(c => this._owner.GetColumn(c)).ToArray();
                DataColumn[] child = foreignKeyColumns.Select(c => c.Contains(".") ? this._owner.GetColumn(c) : this.Table.Columns[c]).ToArray();
                // The constraint goes into this table's collection, which is the child side of the
                // foreign key.
                this.Table.Constraints.Add(new ForeignKeyConstraint(constraintName, parent, child));
                return this;
            }
        }

        #endregion
    }
}
