using System;
using System.Data;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Leitura tolerante de campos de um DataRow.
    /// </summary>
    public static class DataRowHelper
    {
        /// <summary>
        /// Valor do campo na linha, ou DBNull.Value quando a tabela não tem a coluna ou o valor é nulo.
        /// Numa linha excluída, devolve o valor original.
        /// </summary>
        /// <param name="row">Linha.</param>
        /// <param name="columnName">Nome da coluna.</param>
        public static object GetField(DataRow row, string columnName)
        {
            if (row == null || string.IsNullOrEmpty(columnName) || row.Table == null || !row.Table.Columns.Contains(columnName))
                return DBNull.Value;

            object value;
            if (row.RowState == DataRowState.Deleted)
                value = row[columnName, DataRowVersion.Original];
            else
                value = row[columnName];

            return value ?? DBNull.Value;
        }
    }
}
