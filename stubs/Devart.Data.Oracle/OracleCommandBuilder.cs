// Stand-in de Devart.Data.Oracle.OracleCommandBuilder (Devart dotConnect for Oracle): gera os comandos de
// INSERT/UPDATE/DELETE do OracleDataAdapter, com parâmetros ":pN".
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace Devart.Data.Oracle
{
    public class OracleCommandBuilder : DbCommandBuilder
    {
        public OracleCommandBuilder()
        {
            QuotePrefix = "\"";
            QuoteSuffix = "\"";
        }

        protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)
        {
            if (row.Table.Columns.Contains("ColumnSize") && row["ColumnSize"] != DBNull.Value)
                parameter.Size = Convert.ToInt32(row["ColumnSize"], CultureInfo.InvariantCulture);
        }

        protected override string GetParameterName(int parameterOrdinal)
        {
            return "p" + parameterOrdinal.ToString(CultureInfo.InvariantCulture);
        }

        protected override string GetParameterName(string parameterName)
        {
            return parameterName;
        }

        protected override string GetParameterPlaceholder(int parameterOrdinal)
        {
            return ":p" + parameterOrdinal.ToString(CultureInfo.InvariantCulture);
        }

        protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
        {
            OracleDataAdapter oracleAdapter = (OracleDataAdapter)adapter;
            if (oracleAdapter == null)
                return;
            oracleAdapter.RowUpdating -= OnRowUpdating;
            oracleAdapter.RowUpdating += OnRowUpdating;
        }

        private void OnRowUpdating(object sender, RowUpdatingEventArgs args)
        {
            RowUpdatingHandler(args);
        }
    }
}
