/*
 * Periodically records a single numeric value per active chart history: each history row is
 * checked against its last stored date and period, and due charts are loaded under a context for
 * the history's company and user. The chart's data provider is queried with parameters resolved
 * from per-user or shared values, and the gauge value column of the first returned row is saved as
 * a new history entry. The data and chart servers are created only when at least one history
 * exists and are disposed after the loop over all histories.
 */
using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;

using GARMEREL.Lib;
using GARMEREL.Lib.Grafico;

namespace GARMEREL.Lib.Server
{
    public class SOLRITRAChartHistoryExecutor : SOLRITRAExecutorBase
    {
        /// <summary>
        /// Created once in the constructor and reused across runs; it lists the histories, reads
        /// each history's last data and stores new values.
        /// </summary>
        SOLRITRAChartHistoryServer chartHistoryServer;

        public SOLRITRAChartHistoryExecutor(string aliasName, int poolingInterval) : base(aliasName, poolingInterval) {
            this.chartHistoryServer = new SOLRITRAChartHistoryServer();
        }

        /// <summary>
        /// Runs once per polling interval through the base class; exceptions that escape here go to
        /// ExecuteOnException.
        /// </summary>
        protected override void InternalExecute() {
            using (DataTable dtHistories = chartHistoryServer.GetChartHistories()) {
                //inicializa servidores de acesso banco
                IRMSDataServer dataServer = null;
                IRMSGraficoServer chartServer = null;
                // With no history rows the servers stay null, which is harmless because the loop
                // below then has nothing to process.
                if (dtHistories.Rows.Count > 0) {
                    dataServer = SOLRITRABroker.CreateServer<IRMSDataServer>("GlbGraficoData");
                    chartServer = SOLRITRABroker.CreateServer<IRMSGraficoServer>("GlbGraficoServer");
                }
                // Only rows whose ATIVO is non-null and not the text "0" are processed.
                foreach (DataRow drHistory in dtHistories.Rows.Cast<DataRow>().Where(r => r["ATIVO"] != DBNull.Value && r["ATIVO"].ToString() != "0")) {

                    int codColigada = Convert.ToInt32(drHistory["CODCOLIGADA"]);
                    int codGrafico = Convert.ToInt32(drHistory["CODGRAFICO"]);
                    string codUsuario = Convert.ToString(drHistory["CODUSUARIO"]);

                    using (DataTable dtHistory = chartHistoryServer.GetHistoryData(codColigada, codGrafico)) {

                        // Only the first row of the history data is checked; a null DATA means the
                        // chart is sampled immediately. For example, PERIODICIDADE "H;6" with a
                        // last DATA of 08:00 gives a due time of 14:00, so a run at 13:59 skips
                        // the chart.
                        if ((dtHistory.Rows[0]["DATA"] != DBNull.Value)) {

                            string[] period = drHistory["PERIODICIDADE"].ToString().Split(';');
                            DateTime dataBanco = ParseDateHistory(period, Convert.ToDateTime(dtHistory.Rows[0]["DATA"]));

                            if (DateTime.Now < dataBanco) {
                                continue;
                            }
                        }
                    }

                    // Chart reads and the saved value use the history's company and user rather
                    // than the service's own context.
                    SOLRITRAContext newContext = ChangeContext(codColigada, codUsuario);

                    // The record key is company plus chart code, and the result is expected to
                    // carry the GGRAFICO and GGRAFICOPARAMS tables.
                    using (DataSet datasetGrafico = dataServer.ReadRecord(newContext, new object[] { codColigada, codGrafico }, null)) {
                        using (DataTable dtChart = datasetGrafico.Tables["GGRAFICO"]) {
                            using (DataTable dtChartParams = datasetGrafico.Tables["GGRAFICOPARAMS"]) {
                                if (dtChart.Rows.Count > 0) {
                                    string chartTitle = dtChart.Rows[0]["NOME"].ToString();
                                    object layout = dtChart.Rows[0]["LAYOUT"];
                                    // Charts with no stored layout are skipped without being
                                    // sampled.
                                    if (layout != DBNull.Value && layout != null) {
                                        InternalExecuteChartHistory(chartServer, codColigada, codGrafico, newContext, dtChart, dtChartParams, chartTitle, layout);
                                    }
                                }
                            }
                        }
                    }
                }

                if (dataServer != null) dataServer.Dispose();
                if (chartServer != null) chartServer.Dispose();
          
            }
        }

        private void InternalExecuteChartHistory(IRMSGraficoServer chartServer, int codColigada, int codGrafico, SOLRITRAContext context, DataTable dtChart, DataTable dtChartParams, string tituloGrafico, object chartLayout) {
            using (StringReader reader = new StringReader(chartLayout.ToString())) {
                string extProps = Convert.ToString(dtChart.Rows[0]["EXTPROPS"]);
                SOLRITRAUtils.XMLToObject(extProps, typeof(SOLRITRAGraficoExtraProperties));

                // The provider is identified by the chart's IDFONTEDADOS, and its internal
                // parameters come from PARAMSFONTEDADOS split on ';'.
                object[] pkFonteDados = new object[] { dtChart.Rows[0]["IDFONTEDADOS"] };
                string[] internalParams = dtChart.Rows[0]["PARAMSFONTEDADOS"].ToString().Split(';');
                object[] chartParams = this.GetChartParams(chartServer, pkFonteDados, internalParams, dtChartParams, false, context);
                DataTable dt = null;
                try {
                    dt = chartServer.GetChartDataFromProvider(pkFonteDados, internalParams, chartParams, context).Tables[0];
                    // An empty provider result leaves the history unchanged.
                    if (dt.Rows.Count <= 0) {
                        return;
                    }
                } catch {
                    // Provider failures are only traced and not rethrown, so one faulty chart does
                    // not stop the other histories.
                    System.Diagnostics.Trace.Write(string.Format("Ocorreu um erro na recuperação dos dados do gráfico {0}, verifique a fonte de dados do mesmo e sua parametrização.", tituloGrafico));
                }
                double valor = double.MinValue;

                try {
                    // The value is read from the first data row only and saved with the context's
                    // user; a missing column is traced rather than thrown.
                    string gaugeValueColumn = chartServer.GetGaugeValueColumn(codColigada, codGrafico);
                    if (dt.Columns.Contains(gaugeValueColumn)) {
                        valor = Convert.ToDouble(dt.Rows[0][gaugeValueColumn]);
                        this.chartHistoryServer.SetHistoryDate(codColigada, codGrafico, valor, context.CodUsuario);
                    } else {
                        Trace.WriteLine("Verifique o campo valor do gráfico " + tituloGrafico + " pois não foi possível encontrar o campo " + gaugeValueColumn);
                    }
                } catch (Exception ex) {
                    Trace.WriteLine("ocorreu um erro ao salvar dados de historico don gráfico : " + tituloGrafico + "\r\nErro: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// The first entry selects the unit ("D" or empty means days, anything else hours), and the
        /// second is the amount, defaulting to 1. Dots are turned into commas before parsing, so
        /// "1.5" reads as 1.5 only under a culture with a comma decimal separator. Example:
        /// ["D","2"] applied to day 1 at 10:00 returns day 3 at 10:00, and an empty PERIODICIDADE
        /// splits to [""], which means one day later.
        /// </summary>
        private static DateTime ParseDateHistory(string[] period, DateTime dateHistory) {

            string expr = period[0];
            if (string.IsNullOrEmpty(expr)) {
                expr = "D";
            }

            double num;
            if (period.Length < 2 || string.IsNullOrEmpty(period[1])) {
                num = 1.0;
            } else {
                num = double.Parse(period[1].Replace('.', ','));
            }

            if (expr == "D") {
                dateHistory = dateHistory.AddDays(num);
            } else {
                dateHistory = dateHistory.AddHours(num);
            }
            return dateHistory;
        }

        /// <summary>
        /// The service user name is taken from the current context data, while the company and user
        /// come from the history row.
        /// </summary>
        private static SOLRITRAContext ChangeContext(int codColigada, string codUsuario) {

            SOLRITRAContext newContext = new SOLRITRAContext();
            CorporePrincipal user = SOLRITRAContextManager.GetContextData();

            newContext.CodUsuario = codUsuario;
            newContext.CodColigada = codColigada;
            newContext.CodUsuarioServico = user.UserFullName;

            return newContext;
        }

        /// <summary>
        /// Logs failures from a whole run using the resource message format.
        /// </summary>
        protected override void ExecuteOnException(Exception exception) {
            Trace.WriteLine(string.Format(GARMEREL.Lib.Server.Properties.Resources.SLibMsgErrorChartHistory, exception.Message));
        }

        /// <summary>
        /// Returns a flat array of name/value pairs in the provider's parameter order; an empty
        /// array if the provider defines none. For each name, a value saved for the context's user
        /// is used first, then a shared value (CODUSUARIO null), otherwise null. Example: provider
        /// parameters A and B, with A=5 for the user and A=1 shared, give [A,5,B,null].
        /// </summary>
        private object[] GetChartParams(IRMSGraficoServer chartServer, object[] pkProvider, object[] internalParams, DataTable dtChartParams, bool reEnteringParams, SOLRITRAContext context) {
            ArrayList parameters = new ArrayList();
            using (DataTable dtChartParameters = chartServer.GetProviderParameters(pkProvider, internalParams, context)) {
   
                if(dtChartParameters == null || dtChartParameters.Rows.Count <= 0)
                    return new object[] { };

                dtChartParams.Compute("COUNT(NOME)", "VALOR IS NOT NULL AND VALOR <> ''");

                foreach (DataRow row in dtChartParameters.Rows) {
                    object value = null;
                    DataRow[] foundRows = dtChartParams.Select(string.Format("NOME='{0}' AND CODUSUARIO = '{1}'", row["NOME"], context.CodUsuario));
                    if (foundRows.Length != 0) {
                        value = foundRows[0]["VALOR"];
                    } else {
                        DataRow[] foundRows2 = dtChartParams.Select(string.Format("NOME='{0}' AND CODUSUARIO IS NULL", row["NOME"]));
                        if (foundRows2.Length != 0) {
                            value = foundRows2[0]["VALOR"];
                        }
                    }
                    parameters.Add(row["NOME"]);
                    parameters.Add(value);
                }
            }
            return parameters.ToArray();
        }
    }

}
