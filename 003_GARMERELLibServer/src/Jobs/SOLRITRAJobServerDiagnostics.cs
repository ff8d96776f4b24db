using System;
using System.Data;

namespace GARMEREL.Lib.Jobs
{
    /// <summary>
    /// Diagnóstico de um servidor de jobs (tabela GKNOWNJOBSERVERDIAGNOSTIC): uso de CPU e memória,
    /// processos na fila e em execução.
    /// </summary>
    public class SOLRITRAJobServerDiagnostics
    {
        #region Tipos
        /// <summary>
        /// Situação de uma execução de job usada na contagem (coluna STATUS de GJOBXEXECUCAO).
        /// </summary>
        public enum StatusExecution
        {
            /// <summary>Aguardando execução.</summary>
            NotRun = 0,
            /// <summary>Em execução.</summary>
            Running = 1
        }
        #endregion

        #region Propriedades
        public string ServerName { get; set; }

        public int? PercentageOfCpuInUse { get; set; }

        public int? PercentageOfMemoryInUse { get; set; }

        public int ProcessesInTheQueue { get; set; }

        public int RunningProcesses { get; set; }

        public DateTime? LastCollectedDiagnosticAt { get; set; }
        #endregion

        #region Linha da tabela
        /// <summary>
        /// Carrega o diagnóstico da linha de GKNOWNJOBSERVERDIAGNOSTIC.
        /// </summary>
        public void LoadFromRow(DataRow row)
        {
            ServerName = row["SERVERNAME"] as string;
            PercentageOfCpuInUse = ToNullableInt(row["CPUUSAGE"]);
            PercentageOfMemoryInUse = ToNullableInt(row["MEMORYUSAGE"]);
            ProcessesInTheQueue = ToNullableInt(row["PROCESSESINQUEUE"]) ?? 0;
            RunningProcesses = ToNullableInt(row["RUNNINGPROCESSES"]) ?? 0;
            LastCollectedDiagnosticAt = row["LASTCOLLECTEDAT"] == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(row["LASTCOLLECTEDAT"]);
        }

        /// <summary>
        /// Grava o diagnóstico na linha de GKNOWNJOBSERVERDIAGNOSTIC.
        /// </summary>
        public void SaveToRow(DataRow row)
        {
            row["SERVERNAME"] = ServerName;
            row["CPUUSAGE"] = (object)PercentageOfCpuInUse ?? DBNull.Value;
            row["MEMORYUSAGE"] = (object)PercentageOfMemoryInUse ?? DBNull.Value;
            row["PROCESSESINQUEUE"] = ProcessesInTheQueue;
            row["RUNNINGPROCESSES"] = RunningProcesses;
            row["LASTCOLLECTEDAT"] = (object)LastCollectedDiagnosticAt ?? DBNull.Value;
        }

        private static int? ToNullableInt(object value)
        {
            return value == null || value == DBNull.Value ? (int?)null : Convert.ToInt32(value);
        }
        #endregion
    }
}
