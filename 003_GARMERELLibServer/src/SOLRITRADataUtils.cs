using System;
using System.Data;
using GARMEREL.Lib.Data;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Utilitários de dados do servidor.
    /// </summary>
    public static class SOLRITRADataUtils
    {
        #region Constantes

        /// <summary>
        /// Formato de exibição de uma coluna de data cujos valores não têm hora (data curta da cultura).
        /// </summary>
        public const string DateFormat = "d";

        /// <summary>
        /// Formato de exibição de uma coluna de data com hora em algum valor (data curta e hora longa da cultura).
        /// </summary>
        public const string DateTimeFormat = "G";

        /// <summary>
        /// Código de AutoInc usado por GBKDETAILACTION.ID quando a base não registra outro.
        /// </summary>
        public const string CodAutoIncGBKDetailActionPadrao = "GBKDETAILACTION";

        #endregion

        #region Formato de data

        /// <summary>
        /// Define o formato de exibição (ColProps.Format) das colunas de data da tabela que ainda não têm formato:
        /// só a data quando nenhum valor da coluna tem hora, data e hora quando algum tem.
        /// </summary>
        /// <param name="table">Tabela de resultado (ex.: de uma consulta SQL).</param>
        public static void SetDateTimeFormatTable(DataTable table)
        {
            if (table == null)
                return;

            foreach (DataColumn column in table.Columns)
            {
                if (column.DataType != typeof(DateTime))
                    continue;

                if (!string.IsNullOrEmpty(Convert.ToString(DataProps.GetProps(column, ColProps.Format))))
                    continue;

                DataProps.SetProps(column, ColProps.Format, HasTimeOfDay(column) ? DateTimeFormat : DateFormat);
            }
        }

        private static bool HasTimeOfDay(DataColumn column)
        {
            foreach (DataRow row in column.Table.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                    continue;

                object value = row[column];
                if (value is DateTime && ((DateTime)value).TimeOfDay != TimeSpan.Zero)
                    return true;
            }
            return false;
        }

        #endregion

        #region AutoInc

        /// <summary>
        /// Código de AutoInc (GAUTOINC.CODAUTOINC) dos IDs de GBKDETAILACTION: o que a base já registra para
        /// a tabela e coluna (sistema G, coligada 0), ou o padrão quando não há registro.
        /// </summary>
        /// <param name="dbs">Acesso a banco.</param>
        public static string GetCodigoAutoIncParaGBKDetailAction(IDbServices dbs)
        {
            if (dbs == null)
                throw new ArgumentNullException(nameof(dbs));

            string codigo = SOLRITRAConvert.ToString(dbs.QueryValue(null,
                @"SELECT CODAUTOINC FROM GAUTOINC
                   WHERE CODCOLIGADA = 0 AND CODSISTEMA = 'G' AND NOMETABELA = 'GBKDETAILACTION' AND NOMECOLUNA = 'ID'
                   ORDER BY CODAUTOINC"));

            return string.IsNullOrWhiteSpace(codigo) ? CodAutoIncGBKDetailActionPadrao : codigo.Trim();
        }

        #endregion
    }
}
