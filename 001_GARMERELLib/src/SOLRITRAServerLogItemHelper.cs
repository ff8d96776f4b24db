using System.Data;
using System.Linq;
using GARMEREL.Lib.Monitoring.Tracklog;
using GARMEREL.Lib.TargetLog;
using Newtonsoft.Json;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Resultado e gravação dos itens do log de servidor.
    /// </summary>
    public static class SOLRITRAServerLogItemHelper
    {
        /// <summary>
        /// Texto do resultado de uma operação: resumo para DataTable e DataSet, o próprio valor para os demais.
        /// </summary>
        public static string GetResult(object result)
        {
            var table = result as DataTable;
            if (table != null)
                return string.Format("DataTable [{0}] with '{1:000}' Rows and '{2:000}' Columns", table.TableName, table.Rows.Count, table.Columns.Count);

            var set = result as DataSet;
            if (set != null)
                return string.Format("DataSet [{0}] with '{1:000}' Tables: {2}", set.DataSetName, set.Tables.Count,
                    string.Join("; ", set.Tables.Cast<DataTable>().Select(GetResult)));

            return result?.ToString();
        }

        /// <summary>
        /// Grava o item, em JSON, no tracklog (alvo RmLib.Lib.ServerLog, arquivo): em Verbose, ou em Warning quando
        /// a operação teve erro. Com o nível mínimo padrão, só os itens com erro chegam ao arquivo.
        /// </summary>
        public static void PushLog(SOLRITRAServerLogItem item)
        {
            if (item == null)
                return;

            string json = JsonConvert.SerializeObject(item);
            if (item.HasErrors)
                SOLRITRATracklog.Warning(LogOption.File, RmLib.Lib.ServerLog, json);
            else
                SOLRITRATracklog.Verbose(LogOption.File, RmLib.Lib.ServerLog, json);
        }
    }
}
