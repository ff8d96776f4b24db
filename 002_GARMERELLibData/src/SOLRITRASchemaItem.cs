using System;
using System.Data;

namespace GARMEREL.Lib.Data
{
    /// <summary>
    /// Uma coluna do schema de uma consulta (uma linha do DbDataReader.GetSchemaTable()).
    /// </summary>
    [Serializable]
    public class SOLRITRASchemaItem
    {
        #region Construtores

        public SOLRITRASchemaItem()
        {
        }

        /// <summary>
        /// Lê a linha do schema; colunas que o provider não informa ficam com o valor padrão.
        /// </summary>
        public SOLRITRASchemaItem(DataRow schemaRow)
        {
            ColumnName = GetString(schemaRow, "ColumnName");
            ColumnNameDB = schemaRow.Table.Columns.Contains("ColumnNameDB") ? GetString(schemaRow, "ColumnNameDB") : ColumnName;
            BaseTableName = GetString(schemaRow, "BaseTableName");
            BaseColumnName = GetString(schemaRow, "BaseColumnName");
            BaseSchemaName = GetString(schemaRow, "BaseSchemaName");
            DataType = GetValue(schemaRow, "DataType") as Type;
            DataTypeName = GetString(schemaRow, "DataTypeName");
            TypeName = GetString(schemaRow, "TypeName");
            ProviderType = GetInt(schemaRow, "ProviderType");
            ColumnSize = GetInt(schemaRow, "ColumnSize");
            NumericPrecision = GetInt(schemaRow, "NumericPrecision");
            NumericScale = GetInt(schemaRow, "NumericScale");
            ColumnOrdinal = GetInt(schemaRow, "ColumnOrdinal");
            AllowDBNull = GetBool(schemaRow, "AllowDBNull", true);
            IsKey = GetBool(schemaRow, "IsKey", false);
            IsUnique = GetBool(schemaRow, "IsUnique", false);
            IsAutoIncrement = GetBool(schemaRow, "IsAutoIncrement", false);
            IsReadOnly = GetBool(schemaRow, "IsReadOnly", false);
            IsHidden = GetBool(schemaRow, "IsHidden", false);

            if (string.IsNullOrEmpty(BaseColumnName) && !string.IsNullOrEmpty(BaseTableName))
                BaseColumnName = ColumnName;
        }

        #endregion

        #region Propriedades

        public string ColumnName { get; set; }

        /// <summary>
        /// Nome da coluna no resultado, já sem repetições (duplicadas recebem sufixo numérico).
        /// </summary>
        public string ColumnNameDB { get; set; }
        public string BaseTableName { get; set; }
        public string BaseColumnName { get; set; }
        public string BaseSchemaName { get; set; }
        public Type DataType { get; set; }
        public string DataTypeName { get; set; }
        public string TypeName { get; set; }
        public int ProviderType { get; set; }
        public int ColumnSize { get; set; }
        public int NumericPrecision { get; set; }
        public int NumericScale { get; set; }
        public int ColumnOrdinal { get; set; }
        public bool AllowDBNull { get; set; }
        public bool IsKey { get; set; }
        public bool IsUnique { get; set; }
        public bool IsAutoIncrement { get; set; }
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Coluna que o provider incluiu só para identificar a linha (pedida com CommandBehavior.KeyInfo).
        /// </summary>
        public bool IsHidden { get; set; }

        #endregion

        #region Leitura da linha

        private static object GetValue(DataRow row, string column)
        {
            if (!row.Table.Columns.Contains(column))
                return null;
            object value = row[column];
            return value == DBNull.Value ? null : value;
        }

        private static string GetString(DataRow row, string column)
        {
            object value = GetValue(row, column);
            return value == null ? null : Convert.ToString(value);
        }

        private static int GetInt(DataRow row, string column)
        {
            object value = GetValue(row, column);
            if (value == null)
                return 0;
            try
            {
                return Convert.ToInt32(value);
            }
            catch (OverflowException)
            {
                return int.MaxValue;
            }
        }

        private static bool GetBool(DataRow row, string column, bool defaultValue)
        {
            object value = GetValue(row, column);
            return value == null ? defaultValue : Convert.ToBoolean(value);
        }

        #endregion

        public override string ToString()
        {
            return string.IsNullOrEmpty(BaseTableName) ? ColumnName : BaseTableName + "." + BaseColumnName + " (" + ColumnName + ")";
        }
    }
}
