using System;
using System.Data;
using System.Linq;

namespace GARMEREL.Lib.Data
{
    /// <summary>
    /// Marcas que o servidor de dados grava nas propriedades estendidas do DataSet e que o DbServices
    /// lê ao preenchê-lo: limite de registros, paginação e tabela principal.
    /// </summary>
    public static class SOLRITRADataSetUtils
    {
        #region Chaves

        private const string PaginationDataKey = "@PaginationData";
        private const string UsesPaginationKey = "@UsesPagination";
        private const string MaxAllowedRecordsKey = "@MaxAllowedRecords";
        private const string DataServerDataSetKey = "@DataServerDataSet";
        private const string PrimaryTableNameKey = "@PrimaryTableName";

        #endregion

        #region Limite de registros

        /// <summary>
        /// Quantidade máxima de linhas que o preenchimento do DataSet traz (0: sem limite).
        /// </summary>
        public static void SetMaxAllowedRecords(DataSet dataSet, int maxRecords)
        {
            dataSet.ExtendedProperties[MaxAllowedRecordsKey] = maxRecords;
        }

        public static int GetMaxAllowedRecords(DataSet dataSet)
        {
            object value = dataSet.ExtendedProperties[MaxAllowedRecordsKey];
            return value == null ? 0 : Convert.ToInt32(value);
        }

        /// <summary>
        /// Marca o DataSet como de um servidor de dados: o DbServices aplica então o limite de registros.
        /// </summary>
        public static void SetDataServerDataSet(DataSet dataSet, bool value)
        {
            dataSet.ExtendedProperties[DataServerDataSetKey] = value;
        }

        public static bool IsDataServerDataSet(DataSet dataSet)
        {
            object value = dataSet.ExtendedProperties[DataServerDataSetKey];
            return value != null && Convert.ToBoolean(value);
        }

        #endregion

        #region Paginação

        public static void SetUsesPagination(DataSet dataSet, bool value)
        {
            dataSet.ExtendedProperties[UsesPaginationKey] = value;
        }

        public static bool GetUsesPagination(DataSet dataSet)
        {
            object value = dataSet.ExtendedProperties[UsesPaginationKey];
            return value != null && Convert.ToBoolean(value);
        }

        public static void SetPaginationData(DataSet dataSet, SOLRITRAPaginationData data)
        {
            if (data == null)
                dataSet.ExtendedProperties.Remove(PaginationDataKey);
            else
                dataSet.ExtendedProperties[PaginationDataKey] = data;
        }

        public static SOLRITRAPaginationData GetPaginationData(DataSet dataSet)
        {
            return dataSet.ExtendedProperties[PaginationDataKey] as SOLRITRAPaginationData;
        }

        #endregion

        #region Tabela principal

        /// <summary>
        /// Nome da tabela principal do DataSet: a marcada pelo servidor de dados ou, sem marca, a primeira.
        /// </summary>
        public static string GetDataSetPrimaryTableName(DataSet dataSet)
        {
            string name = dataSet.ExtendedProperties[PrimaryTableNameKey] as string;
            if (!string.IsNullOrEmpty(name))
                return name;

            return dataSet.Tables.Count > 0 ? dataSet.Tables[0].TableName : null;
        }

        /// <summary>
        /// Colunas da chave da tabela principal, separadas por ';': as da propriedade
        /// <see cref="TabProps.PrimaryKeys"/> ou, sem ela, as da PrimaryKey do DataTable.
        /// </summary>
        public static string GetDataSetPrimaryKey(DataSet dataSet)
        {
            string tableName = GetDataSetPrimaryTableName(dataSet);
            if (string.IsNullOrEmpty(tableName) || !dataSet.Tables.Contains(tableName))
                return null;

            DataTable table = dataSet.Tables[tableName];
            string keys = table.ExtendedProperties["$" + TabProps.PrimaryKeys] as string;
            if (!string.IsNullOrEmpty(keys))
                return keys;

            if (table.PrimaryKey == null || table.PrimaryKey.Length == 0)
                return null;

            return string.Join(";", table.PrimaryKey.Select(c => c.ColumnName));
        }

        #endregion
    }
}
