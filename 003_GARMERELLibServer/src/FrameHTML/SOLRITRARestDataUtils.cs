using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace GARMEREL.Lib.Server.FrameHTML
{
    public class SOLRITRARestDataUtils
    {
        public const string PK_SEPARATOR = "$_$";
        public const string TEMP_COLUMN_SUFIX = "RESTDS_TEMP_";
        public const string ID_COLUMN = "id";
        public const string PARENT_ID_COLUMN = "parent_id";
        private const string PROCESSED = "SOLRITRADataColumnID_Processed";

        private static bool IsProcessed(DataTable table)
        {
            return table.ExtendedProperties.ContainsKey(PROCESSED) && (bool)table.ExtendedProperties[PROCESSED];
        }

        private static void MarkAsProcessed(DataTable table)
        {
            if (table.ExtendedProperties.ContainsKey(PROCESSED))
                table.ExtendedProperties[PROCESSED] = true;
            else
                table.ExtendedProperties.Add(PROCESSED, true);
        }

        private static void MarkAllAsUnprocessed(DataTable table)
        {
            if (table.ExtendedProperties.ContainsKey(PROCESSED))
                table.ExtendedProperties.Remove(PROCESSED);

            if (table.DataSet != null)
            {
                foreach (DataTable tb in table.DataSet.Tables)
                {
                    if (tb.ExtendedProperties.ContainsKey(PROCESSED))
                        tb.ExtendedProperties.Remove(PROCESSED);
                }
            }
        }

        /// <summary>
        /// Obtém o ID da linha com base na PK
        /// </summary>
        /// <param name="row">Linha</param>
        /// <returns>ID da linha</returns>
        private static string GetPrimaryKeyId(DataRow row)
        {
            string id = string.Empty;
            foreach (DataColumn column in row.Table.PrimaryKey)
            {
                id = id + PK_SEPARATOR + row[column]?.ToString();
            }

            // Verifica o comprimento da string
            if (Convert.ToString(id).Length > PK_SEPARATOR.Length)
                id = id.Substring(PK_SEPARATOR.Length);

            return id;
        }

        /// <summary>
        /// Adiciona uma coluna a uma tabela de dados
        /// </summary>
        /// <param name="columnName">Nome da coluna</param>
        /// <param name="ordinal">Ordinal</param>
        /// <param name="table">Tabela de dados onde a coluna deverá ser adicionada</param>
        private static void AddColumn(string columnName, int? ordinal, DataTable table)
        {
            //Caso já possua uma coluna com esse mesmo nome, marca essa como temporária 
            //por precaução, para que sempre no Unproccess consiga realizar a remoção.
            if (table.Columns.Contains(columnName))
            {
                table.Columns[columnName].ColumnName = TEMP_COLUMN_SUFIX + table.Columns[columnName].ColumnName;
            }
            table.Columns.Add(columnName, typeof(string));

            if (ordinal != null)
                table.Columns[columnName].SetOrdinal((int)ordinal);
        }

        public static void AddColumnID(DataTable table, bool recursive)
        {
            try
            {
                InternalAddColumnID(table, GetPrimaryKeyId, recursive);
            }
            finally
            {
                MarkAllAsUnprocessed(table);
            }
        }

        public static void AddColumnID(DataTable table, bool recursive, string id)
        {
            try
            {
                InternalAddColumnID(table, r => id, recursive);
            }
            finally
            {
                MarkAllAsUnprocessed(table);
            }

        }

        private static void InternalAddColumnID(DataTable table, Func<DataRow, string> getId, bool recursive)
        {
            DataRow[] rows = new DataRow[table.Rows.Count];
            table.Rows.CopyTo(rows, 0);

            //Apenas chama o internal
            InternalAddColumnID(table, null, getId, null, recursive, false);
        }

        private static void InternalAddColumnID(DataTable table, DataRelation relation,
            Func<DataRow, string> getId, Func<DataRow, string> getParentId, bool recursive, bool isChild)
        {
            if (IsProcessed(table)) return;
            MarkAsProcessed(table);

            table.BeginLoadData();
            try
            {
                //Adiciona a coluna ID na tabela
                AddColumn(ID_COLUMN, 0, table);

                //Se for uma tabela Child, adiciona a coluna ParentID na tabela
                if (isChild) AddColumn(PARENT_ID_COLUMN, 1, table);

                string id;
                foreach (DataRow row in table.Rows)
                {
                    id = getId(row);
                    row[ID_COLUMN] = id;

                    // Se for uma tabela Child... Recupera o id do pai e preenche na coluna ParentID
                    if (isChild) row[PARENT_ID_COLUMN] = getParentId(row.GetParentRow(relation));
                }

                if (recursive)
                {
                    foreach (DataRelation childRelation in table.ChildRelations)
                        InternalAddColumnID(childRelation.ChildTable, childRelation,
                            GetPrimaryKeyId, (r) => Convert.ToString(r?[ID_COLUMN]), recursive, true);
                }

                table.AcceptChanges();
            }
            finally
            {
                table.EndLoadData();
            }
        }

        public static void RemoveColumnID(DataTable table, bool recursive)
        {
            try
            {
                RemoveColumnID(table, recursive, false);
            }
            finally
            {
                MarkAllAsUnprocessed(table);
            }
        }

        private static void RemoveColumnID(DataTable table, bool recursive, bool isChild)
        {
            if (IsProcessed(table)) return;
            MarkAsProcessed(table);

            if (isChild)
            {
                // Caso seja Child, remove as colunas "id" e "parent_id" adicionadas no GetRuntimeData
                if (table.Columns.Contains(ID_COLUMN))
                    table.Columns.Remove(table.Columns[ID_COLUMN]);
                if (table.Columns.Contains(PARENT_ID_COLUMN))
                    table.Columns.Remove(table.Columns[PARENT_ID_COLUMN]);

                //Remove o prefixo das colunas temporárias
                foreach (DataColumn column in table.Columns)
                {
                    if (column.ColumnName.ToUpper().Equals((TEMP_COLUMN_SUFIX + ID_COLUMN).ToUpper()) || column.ColumnName.ToUpper().Equals((TEMP_COLUMN_SUFIX + PARENT_ID_COLUMN).ToUpper()))
                        column.ColumnName = column.ColumnName.Substring(TEMP_COLUMN_SUFIX.Length);
                }
            }
            else
            {
                // Remove a coluna "id" adicionada no GetRuntimeData
                if (table.Columns.Contains(ID_COLUMN))
                    table.Columns.Remove(table.Columns[ID_COLUMN]);

                //Remove o prefixo das colunas temporárias
                foreach (DataColumn column in table.Columns)
                {
                    if (column.ColumnName.ToUpper().StartsWith((TEMP_COLUMN_SUFIX + ID_COLUMN).ToUpper()))
                        column.ColumnName = column.ColumnName.Substring(TEMP_COLUMN_SUFIX.Length);
                }
            }

            // Realiza a mesma verificação para UnProcess nas tabelas de relacionamento
            if (recursive)
            {
                foreach (DataRelation relation in table.ChildRelations)
                    RemoveColumnID(relation.ChildTable, recursive, true);
            }
        }
    }
}
