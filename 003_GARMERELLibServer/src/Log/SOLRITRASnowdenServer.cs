using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GARMEREL.Lib.Log;
using GARMEREL.Lib.Monitoring.Tracklog;
using GARMEREL.Lib.Server.Snowden;
using Newtonsoft.Json;
using Totvs.Snowden.Dto.Logs;

namespace GARMEREL.Lib.Server.Log
{
    /// <summary>
    /// Servidor do log crítico (Snowden), executado pelo job <see cref="SOLRITRASendCriticalLogProc"/>.
    /// Leva ao banco (GCRITICALLOG e GCRITICALLOGDADO) os registros que o <see cref="SOLRITRASnowden"/> gravou nos
    /// arquivos "CriticalLog" da pasta de log e envia ao fabricante, pelo cliente Snowden (<see cref="SnowdenApi"/>),
    /// os registros ainda não enviados, marcando a data do envio (DATAENVIO).
    /// </summary>
    [SOLRITRAServerInfo("")]
    public class SOLRITRASnowdenServer : SOLRITRAServer
    {
        private const string ImportingExtension = ".importing";

        #region Métodos Públicos
        /// <summary>
        /// Grava no banco os registros dos arquivos locais do log crítico e envia ao fabricante os pendentes.
        /// </summary>
        public async Task SendCriticalLogToValrelin()
        {
            InitServer();
            ImportLocalFiles();

            DataTable pendentes = DBS.QuerySelect("GCRITICALLOG",
                "SELECT L.IDCRITICALLOG, L.DATA, L.HOSTNAME, L.APLICACAO, L.USUARIO, L.MENSAGEM, L.TIPO, D.DADOS, D.STACKTRACE " +
                "FROM GCRITICALLOG L LEFT JOIN GCRITICALLOGDADO D ON D.IDCRITICALLOG = L.IDCRITICALLOG WHERE L.DATAENVIO IS NULL");
            if (pendentes.Rows.Count == 0)
                return;

            List<LogEntry> logs = pendentes.Rows.Cast<DataRow>().Select(row => new LogEntry
            {
                Id = Convert.ToString(row["IDCRITICALLOG"]),
                Date = Convert.ToDateTime(row["DATA"]),
                HostName = Convert.ToString(row["HOSTNAME"]),
                ApplicationName = Convert.ToString(row["APLICACAO"]),
                UserName = Convert.ToString(row["USUARIO"]),
                Message = Convert.ToString(row["MENSAGEM"]),
                LogType = ((LogTypes)Convert.ToInt32(row["TIPO"])).ToString(),
                Data = Convert.ToString(row["DADOS"]),
                StackTrace = Convert.ToString(row["STACKTRACE"])
            }).ToList();

            await SnowdenApi.Instance.Logs.PublishLogsAsync(logs).ConfigureAwait(false);

            DateTime dataEnvio = DBS.ServerNow();
            foreach (LogEntry log in logs)
                DBS.QueryExec("UPDATE GCRITICALLOG SET DATAENVIO = :DATAENVIO WHERE IDCRITICALLOG = :IDCRITICALLOG", dataEnvio, log.Id);
        }
        #endregion

        #region Métodos Privados
        /// <summary>
        /// Grava no banco cada linha (um <see cref="SOLRITRASnowdenLog"/> em JSON) dos arquivos do log crítico.
        /// O arquivo é renomeado antes da leitura (o SOLRITRASnowden passa a gravar num novo) e apagado depois de gravado.
        /// </summary>
        private void ImportLocalFiles()
        {
            string folder = Path.Combine(SOLRITRATracklog.LogPath, SOLRITRASnowden.CriticalLogFolder);
            if (!Directory.Exists(folder))
                return;

            foreach (string file in Directory.GetFiles(folder, SOLRITRASnowden.CriticalLogPrefix + "_*.log"))
            {
                try
                {
                    File.Move(file, file + ImportingExtension);
                }
                catch (IOException)
                {
                    // em uso: fica para a próxima execução
                }
            }

            // Inclui os arquivos que uma execução anterior renomeou e não terminou de gravar
            foreach (string importing in Directory.GetFiles(folder, SOLRITRASnowden.CriticalLogPrefix + "_*.log" + ImportingExtension))
            {
                foreach (string line in File.ReadAllLines(importing).Where(l => !string.IsNullOrWhiteSpace(l)))
                    InsertLog(JsonConvert.DeserializeObject<SOLRITRASnowdenLog>(line));
                File.Delete(importing);
            }
        }

        private void InsertLog(SOLRITRASnowdenLog log)
        {
            string id = Guid.NewGuid().ToString();
            string usuario = SOLRITRAContextManager.Principal.Identity.Name;
            DBS.QueryExec("INSERT INTO GCRITICALLOG (IDCRITICALLOG, DATA, HOSTNAME, APLICACAO, USUARIO, MENSAGEM, TIPO, " +
                          "RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                          "VALUES (:IDCRITICALLOG, :DATA, :HOSTNAME, :APLICACAO, :USUARIO, :MENSAGEM, :TIPO, :RECCREATEDBY, $DATE, :RECMODIFIEDBY, $DATE)",
                id, log.Date, log.HostName, log.ApplicationName, log.UserName, log.Message, (int)log.LogType, usuario, usuario);
            DBS.QueryExec("INSERT INTO GCRITICALLOGDADO (IDCRITICALLOG, DATA, DADOS, STACKTRACE, " +
                          "RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                          "VALUES (:IDCRITICALLOG, :DATA, :DADOS, :STACKTRACE, :RECCREATEDBY, $DATE, :RECMODIFIEDBY, $DATE)",
                id, log.Date, log.Dados, log.StackTrace, usuario, usuario);
        }
        #endregion
    }
}
