/*
 * Holds the database side of chart history and the lifecycle of its background executors.
 * NotifyRegister and Start give the shared notify singleton a GetExecutor callback; it builds a
 * started SOLRITRAChartHistoryExecutor for each alias with history turned on. Stop, ForceStop,
 * NotifyUnregister and Check reach those executors through the same singleton. The query methods
 * are the ones that executor calls on every poll: list the history settings, find the last sample
 * date, insert a new sample.
 */
using System;
using System.Data;

using GARMEREL.Lib;

namespace GARMEREL.Lib.Server {
    /// <summary>
    /// Classe responsável por gerenciar o chart history.
    /// </summary>
    [SingletonAttribute]
    [SOLRITRAServerInfo("", "")]
    public class SOLRITRAChartHistoryServer : SOLRITRAServer, IRMSServerNotifyRegister, IRMSHotReload {
        public void NotifyRegister() {
            SOLRITRANotifyServerOthersSingleton.Instance().LoadAlias();
            SOLRITRANotifyServerOthersSingleton.Instance().StartAllAlias(ServerClassName, GetExecutor);
        }

        /// <summary>
        /// Uses only the first alias that matches, and returns null when none exists or when
        /// CreateChartHistoryExecutor declines or fails.
        /// </summary>
        private SOLRITRAExecutorBase GetExecutor(string aliasName) {
            DbAliasHelper dbAliasHelper = new DbAliasHelper();
            DbAlias[] dbAliases = dbAliasHelper.GetDbAlias(aliasName);
            if (dbAliases != null && dbAliases.Length != 0) {
                return this.CreateChartHistoryExecutor(dbAliases[0]);
            }
            return null;
        }

        public void NotifyUnregister() {
            SOLRITRANotifyServerOthersSingleton.Instance().StopAllAlias(ServerClassName);
        }

        /// <summary>
        /// Returns null when history is off for the alias; errors while creating or starting the
        /// executor are traced and turned into null.
        /// </summary>
        private SOLRITRAChartHistoryExecutor CreateChartHistoryExecutor(DbAlias alias) {

            if (alias.ChartHistoryEnabled) {
                string aliasName = alias.Alias;
                int chartHistoryInterval = alias.ChartHistoryPollingInterval;
                System.Diagnostics.Trace.WriteLine("Criando ChartHistory: alias=" + aliasName);
                try {
                    SOLRITRAChartHistoryExecutor chartHistoryEx = new SOLRITRAChartHistoryExecutor(aliasName, chartHistoryInterval);
                    chartHistoryEx.Start();

                    return chartHistoryEx;
                } catch (Exception ex) {
                    System.Diagnostics.Trace.WriteLine(string.Format("Erro ao criar ChartHistory para o alias {0}: {1}", aliasName, ex.Message));
                }
            }
            return null;
        }

        public DataTable GetChartHistories() {
            InitServer();
            return DBS.QuerySelect("GHISTORICOGRAFICO", @"SELECT * FROM GHISTORICOGRAFICO (NOLOCK)");
        }

        public DataTable GetHistoryData(int codColigada, int codGrafico) {
            InitServer();
            // Always one row: DATA is the latest sample time for the chart and company, or null
            // when none exists yet.
            return DBS.QuerySelect("GDADOSHISTORICOGRAFICO", @"SELECT MAX(DATA) AS DATA FROM GDADOSHISTORICOGRAFICO (NOLOCK) WHERE CODCOLIGADA = :CODCOLIGADA AND CODGRAFICO = :CODGRAFICO", codColigada, codGrafico);
        }

        /// <summary>
        /// Adds a new sample rather than updating one, timed with the local DateTime.Now;
        /// codUsuario fills both audit user columns.
        /// </summary>
        public void SetHistoryDate(int codColigada, int codGrafico, double valor, string codUsuario) {
            InitServer();
            DBS.QueryExec(@"INSERT INTO GDADOSHISTORICOGRAFICO(CODCOLIGADA, CODGRAFICO, DATA, VALOR, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON)
                              VALUES(:CODCOLIGADA, :CODGRAFICO, :DATA, :VALOR, :RECCREATEDBY, $DATE, :RECMODIFIEDBY, $DATE)", codColigada, codGrafico, DateTime.Now, valor, codUsuario, codUsuario);
        }

        public void Start(StartParams parms) {
            SOLRITRANotifyServerOthersSingleton.Instance().StartByAlias(ServerClassName, parms.AliasName, GetExecutor);
        }

        public void Stop(StopParams parms) {
            SOLRITRANotifyServerOthersSingleton.Instance().StopByAlias(parms.AliasName, ServerClassName);
        }

        public void ForceStop(ForceStopParams parms) {
            SOLRITRANotifyServerOthersSingleton.Instance().StopByAlias(parms.AliasName, ServerClassName);
        }

        public CheckResult Check(CheckParams parms) {
            return SOLRITRANotifyServerOthersSingleton.Instance().CheckByAlias(parms.AliasName, ServerClassName);
        }
    }
}
