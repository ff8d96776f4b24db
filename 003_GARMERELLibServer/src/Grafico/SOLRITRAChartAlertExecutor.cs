/*
 * Checks the chart alerts of one alias on each cycle of the executor. InternalExecute loads the
 * alert rows, opens one data server and one chart server for the whole cycle, and passes each row
 * to ExecuteAlert. ExecuteAlert reads the chart's gauge value through GetChartValue and
 * GetChartParams and compares it with the VALORINI..VALORFIM range. It then uses DATAALERTA and
 * PERIODICIDADE to decide whether to send, and sends through SendAlert, which builds one provider
 * class per alert type. The chartAlertServer field is shared by every step and does all reads and
 * writes of alert state.
 */
using System;
using System.Collections;
using System.Data;
using System.Diagnostics;

using GARMEREL.Lib;
using GARMEREL.Lib.Server;

namespace GARMEREL.Lib.Grafico
{
	/// <summary>
	/// Executor dos alertas de gráfico (GALERTAGRAFICO) de um alias: a cada ciclo lê o valor de cada gráfico com alerta
	/// e, quando o valor entra na faixa VALORINI..VALORFIM do alerta, envia o alerta pelos provedores (GTIPOALERTAGRAFICO)
	/// e grava DATAALERTA; quando o valor sai da faixa, limpa DATAALERTA para que o alerta dispare de novo ao voltar a ela.
	/// </summary>
	public class SOLRITRAChartAlertExecutor : SOLRITRAExecutorBase
	{
		/// <summary>
		/// Created once per executor and reused on every cycle for alert reads, recipient and
		/// provider lookups, and DATAALERTA updates.
		/// </summary>
		private readonly SOLRITRAChartAlertServer chartAlertServer;

		public SOLRITRAChartAlertExecutor(string aliasName, int poolingInterval) : base(aliasName, poolingInterval)
		{
			this.chartAlertServer = new SOLRITRAChartAlertServer();
		}

		protected override void InternalExecute()
		{
			using (DataTable dtAlerts = chartAlertServer.GetChartAlerts())
			{
				// With no alert rows the cycle returns before any broker server is created.
				if (dtAlerts.Rows.Count == 0)
					return;

				// Both servers are shared by every alert row of this cycle and disposed once, in
				// the finally block after the loop.
				IRMSDataServer dataServer = SOLRITRABroker.CreateServer<IRMSDataServer>("GlbGraficoData");
				IRMSGraficoServer chartServer = SOLRITRABroker.CreateServer<IRMSGraficoServer>("GlbGraficoServer");
				try
				{
					foreach (DataRow drAlert in dtAlerts.Rows)
					{
						// A failing alert is written to the trace and the loop moves on, so one
						// broken chart does not stop the others. Errors outside this loop are not
						// caught here.
						try
						{
							ExecuteAlert(dataServer, chartServer, drAlert);
						}
						catch (Exception ex)
						{
							Trace.WriteLine(string.Format("Erro ao verificar o alerta do gráfico {0}: {1}", drAlert["CODGRAFICO"], ex.Message));
						}
					}
				}
				finally
				{
					dataServer.Dispose();
					chartServer.Dispose();
				}
			}
		}

		private void ExecuteAlert(IRMSDataServer dataServer, IRMSGraficoServer chartServer, DataRow drAlert)
		{
			// Convert throws on a null key or range column, so such a row is skipped through the
			// caller's catch. A null CODUSUARIO becomes an empty string.
			int codColigada = Convert.ToInt32(drAlert["CODCOLIGADA"]);
			int codGrafico = Convert.ToInt32(drAlert["CODGRAFICO"]);
			string codUsuario = Convert.ToString(drAlert["CODUSUARIO"]);
			double start = Convert.ToDouble(drAlert["VALORINI"]);
			double end = Convert.ToDouble(drAlert["VALORFIM"]);

			// The chart is read as the alert owner (CODUSUARIO) in its company, while
			// CodUsuarioServico carries the user name from the executor's own context.
			SOLRITRAContext context = new SOLRITRAContext();
			context.CodColigada = codColigada;
			context.CodUsuario = codUsuario;
			context.CodUsuarioServico = SOLRITRAContextManager.GetContextData().UserFullName;

			string chartTitle;
			double valor = GetChartValue(dataServer, chartServer, codColigada, codGrafico, context, out chartTitle);
			// NaN means no value could be read, and the alert state is left untouched: DATAALERTA
			// is neither set nor cleared.
			if (double.IsNaN(valor))
				return;

			// The range is inclusive: with VALORINI 10 and VALORFIM 20, the values 10 and 20 fire
			// and 9.9 and 20.1 do not. Leaving the range clears DATAALERTA, and only when it is
			// set, which re-arms the alert for its next entry.
			if (valor < start || valor > end)
			{
				if (drAlert["DATAALERTA"] != DBNull.Value)
					chartAlertServer.SetOnEnterNull(codColigada, codGrafico, start, end, codUsuario);
				return;
			}

			// An alert that has already fired is resent only once PERIODICIDADE has elapsed since
			// DATAALERTA. For example, "H;2" with DATAALERTA at 08:00 sends again from 10:00. An
			// empty or malformed value never resends while the value stays in range.
			if (drAlert["DATAALERTA"] != DBNull.Value && !PeriodElapsed(Convert.ToString(drAlert["PERIODICIDADE"]), Convert.ToDateTime(drAlert["DATAALERTA"])))
				return;

			// Recipients are read once, and the same table goes into every alert type's context.
			DataTable users = chartAlertServer.GetUsersMailToSendAlert(codUsuario, codColigada, codGrafico);
			using (DataTable dtTypes = chartAlertServer.GetTypeAlerts(codColigada, codGrafico, codUsuario, start, end))
			{
				// One context per alert type row, each with its own PARAMS. All contexts carry the
				// same value, range and chart title.
				foreach (DataRow drType in dtTypes.Rows)
				{
					SOLRITRAChartAlertContext alertContext = new SOLRITRAChartAlertContext(codGrafico, codColigada, codUsuario,
						Convert.ToString(drAlert["TITULO"]), Convert.ToString(drAlert["DESCRICAO"]), users, Convert.ToString(drType["PARAMS"]));
					alertContext.Valor = valor;
					alertContext.Start = start;
					alertContext.End = end;
					alertContext.ChartTitle = chartTitle;
					alertContext.CodUsuarioCriador = Convert.ToString(drAlert["CODUSUARIOCRIADOR"]);
					SendAlert(Convert.ToString(drType["TIPOALERTA"]), alertContext);
				}
			}
			// DATAALERTA is written only after every type has been sent without an exception
			// escaping. A provider that is not found is only traced and does not stop this write.
			chartAlertServer.SetAlertDate(codColigada, codGrafico, start, end, codUsuario);
		}

		/// <summary>
		/// Valor do gauge do gráfico (NaN se o gráfico não existe, não tem layout ou a fonte de dados não retornou valor).
		/// </summary>
		private double GetChartValue(IRMSDataServer dataServer, IRMSGraficoServer chartServer, int codColigada, int codGrafico, SOLRITRAContext context, out string chartTitle)
		{
			chartTitle = null;
			// ReadRecord with the key {CODCOLIGADA, CODGRAFICO} gives the GGRAFICO row and the
			// GGRAFICOPARAMS table. A missing row or a null LAYOUT yields NaN, with the title left
			// null.
			using (DataSet dsChart = dataServer.ReadRecord(context, new object[] { codColigada, codGrafico }, null))
			{
				DataTable dtChart = dsChart.Tables["GGRAFICO"];
				if (dtChart == null || dtChart.Rows.Count == 0 || dtChart.Rows[0]["LAYOUT"] == DBNull.Value)
					return double.NaN;
				chartTitle = Convert.ToString(dtChart.Rows[0]["NOME"]);

				object[] pkFonteDados = new object[] { dtChart.Rows[0]["IDFONTEDADOS"] };
				// A null PARAMSFONTEDADOS becomes "", which splits into one empty parameter. "A;B"
				// gives two parameters.
				string[] internalParams = Convert.ToString(dtChart.Rows[0]["PARAMSFONTEDADOS"]).Split(';');
				object[] chartParams = GetChartParams(chartServer, pkFonteDados, internalParams, dsChart.Tables["GGRAFICOPARAMS"], context);
				// Only the first table and its first row are used. The gauge column name comes
				// from the chart server.
				DataTable dt = chartServer.GetChartDataFromProvider(pkFonteDados, internalParams, chartParams, context).Tables[0];
				string gaugeValueColumn = chartServer.GetGaugeValueColumn(codColigada, codGrafico);
				if (dt.Rows.Count == 0 || !dt.Columns.Contains(gaugeValueColumn) || dt.Rows[0][gaugeValueColumn] == DBNull.Value)
					return double.NaN;
				return Convert.ToDouble(dt.Rows[0][gaugeValueColumn]);
			}
		}

		/// <summary>
		/// Builds a flat name/value array: provider parameters P1 and P2 give {P1, v1, P2, v2}.
		/// Each value is the saved VALOR for the alert owner, falling back to the row with a null
		/// CODUSUARIO, and is null when neither exists.
		/// </summary>
		private static object[] GetChartParams(IRMSGraficoServer chartServer, object[] pkProvider, object[] internalParams, DataTable dtChartParams, SOLRITRAContext context)
		{
			ArrayList parameters = new ArrayList();
			using (DataTable dtParameters = chartServer.GetProviderParameters(pkProvider, internalParams, context))
			{
				// A null parameter table gives an empty array, so the provider runs with no chart
				// parameters.
				if (dtParameters == null)
					return new object[] { };
				foreach (DataRow row in dtParameters.Rows)
				{
					object value = null;
					if (dtChartParams != null)
					{
						DataRow[] found = dtChartParams.Select(string.Format("NOME='{0}' AND CODUSUARIO = '{1}'", row["NOME"], context.CodUsuario));
						if (found.Length == 0)
							found = dtChartParams.Select(string.Format("NOME='{0}' AND CODUSUARIO IS NULL", row["NOME"]));
						if (found.Length != 0)
							value = found[0]["VALOR"];
					}
					parameters.Add(row["NOME"]);
					parameters.Add(value);
				}
			}
			return parameters.ToArray();
		}

		/// <summary>
		/// PERIODICIDADE "D;n" (dias) ou "H;n" (horas): diz se o alerta já enviado em DATAALERTA deve ser enviado de novo.
		/// Sem periodicidade o alerta é enviado uma vez a cada entrada do valor na faixa.
		/// </summary>
		private static bool PeriodElapsed(string periodicidade, DateTime dataAlerta)
		{
			string[] period = (periodicidade ?? string.Empty).Split(';');
			double num;
			// The expected format is "kind;n", with n parsed in invariant culture after ','
			// becomes '.', so "D;1,5" means 1.5 days. Fewer than two parts, or a non-number,
			// returns false.
			if (period.Length < 2 || !double.TryParse(period[1].Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out num))
				return false;
			// Any kind other than "H" counts as days, so "D;1" and "X;1" both add one day.
			DateTime next = period[0] == "H" ? dataAlerta.AddHours(num) : dataAlerta.AddDays(num);
			// Compared against local time, like the DATAALERTA value read from the row.
			return DateTime.Now >= next;
		}

		private void SendAlert(string tipoAlerta, SOLRITRAChartAlertContext alertContext)
		{
			using (DataTable dtProvider = chartAlertServer.GetProvider(tipoAlerta))
			{
				if (dtProvider.Rows.Count == 0)
					return;
				// The provider is built from CLASSE and ASSEMBLY through the broker, and Activator
				// needs a public parameterless constructor. A type that does not implement
				// IRMSChartAlertProvider is treated like a missing one.
				Type type = SOLRITRABroker.CreateClientType(dtProvider.Rows[0]["CLASSE"].ToString(), dtProvider.Rows[0]["ASSEMBLY"].ToString());
				IRMSChartAlertProvider provider = type == null ? null : Activator.CreateInstance(type) as IRMSChartAlertProvider;
				if (provider == null)
				{
					Trace.WriteLine(string.Format("Provedor de alerta de gráfico não encontrado: {0}", tipoAlerta));
					return;
				}
				try
				{
					provider.SendChartAlert(alertContext);
				}
				finally
				{
					// The provider is disposed even when SendChartAlert throws. The exception
					// still reaches the per-row catch in InternalExecute.
					if (provider is IDisposable)
						((IDisposable)provider).Dispose();
				}
			}
		}

		/// <summary>
		/// Override of the base's exception hook. Only the message is traced, without the stack.
		/// </summary>
		protected override void ExecuteOnException(Exception exception)
		{
			Trace.WriteLine(string.Format("Erro ao executar os alertas de gráfico: {0}", exception.Message));
		}
	}
}
