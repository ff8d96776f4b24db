/*
 * Writes the chosen columns of a DataTable to a UTF-8 file, overwriting any existing file, with
 * semicolons between fields. It writes a header of column names first, then one line for each row
 * that is not deleted.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Exporta as colunas de uma tabela para um arquivo CSV (separado por ponto e vírgula).
    /// </summary>
    public static class SOLRITRAExportToCSV
    {
        private const string Separador = ";";

        public static void Execute(DataTable dataSource, string[] columns, string fileName)
        {
            using (StreamWriter writer = new StreamWriter(fileName, false, Encoding.UTF8))
            {
                writer.WriteLine(string.Join(Separador, columns.Select(Escape)));
                foreach (DataRow row in dataSource.Rows)
                {
                    // Deleted rows are skipped because reading their current values would throw.
                    if (row.RowState == DataRowState.Deleted)
                        continue;
                    writer.WriteLine(string.Join(Separador, columns.Select(c => Escape(Convert.ToString(row[c])))));
                }
            }
        }

        private static string Escape(string value)
        {
            // Only a value that holds a semicolon, a quote or a line break is quoted, with inner
            // quotes doubled: a"b becomes "a""b".
            if (value.IndexOfAny(new[] { ';', '"', '\r', '\n' }) < 0)
                return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
