using System;
using System.Data;

namespace GARMEREL.Lib.Jobs
{
    /// <summary>
    /// Informações resumidas de uma execução de job.
    /// </summary>
    public class SOLRITRAJobInfo
    {
        #region Construtores
        /// <summary>
        /// Cria as informações de um job recém-submetido (ainda não executado).
        /// </summary>
        public SOLRITRAJobInfo(SOLRITRAJobID jobId)
        {
            JobID = jobId;
            Status = SOLRITRAJobStatus.NotRun;
        }
        #endregion

        #region Propriedades
        /// <summary>Identificador do job.</summary>
        public SOLRITRAJobID JobID { get; private set; }

        /// <summary>Situação da execução.</summary>
        public SOLRITRAJobStatus Status { get; set; }

        /// <summary>Mensagem da situação.</summary>
        public string StatusMessage { get; set; }

        /// <summary>Progresso da execução (0 a 100).</summary>
        public int Progress { get; set; }
        #endregion

        #region Métodos
        /// <summary>
        /// Lê do servidor de jobs a situação corrente de uma execução.
        /// </summary>
        public static SOLRITRAJobInfo GetJobInfo(SOLRITRAJobID jobId)
        {
            using (IRMSJobData jobData = SOLRITRABroker.CreateServer<IRMSJobData>("SOLRITRAJobData"))
            {
                return FromTable(jobId, jobData.GetJobInfoResumed(jobId));
            }
        }

        /// <summary>
        /// Monta as informações a partir da tabela devolvida por IRMSJobData.GetJobInfoResumed.
        /// </summary>
        public static SOLRITRAJobInfo FromTable(SOLRITRAJobID jobId, DataTable table)
        {
            SOLRITRAJobInfo info = new SOLRITRAJobInfo(jobId);
            if (table == null || table.Rows.Count == 0)
                return info;

            DataRow row = table.Rows[0];
            if (table.Columns.Contains("STATUS") && row["STATUS"] != DBNull.Value)
                info.Status = (SOLRITRAJobStatus)Convert.ToInt32(row["STATUS"]);
            if (table.Columns.Contains("MENSAGEMSTATUS") && row["MENSAGEMSTATUS"] != DBNull.Value)
                info.StatusMessage = Convert.ToString(row["MENSAGEMSTATUS"]);
            if (table.Columns.Contains("PROGRESSO") && row["PROGRESSO"] != DBNull.Value)
                info.Progress = Convert.ToInt32(row["PROGRESSO"]);
            return info;
        }
        #endregion
    }
}
