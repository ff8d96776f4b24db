/*
 * Service contract for showing a chart by company and chart id, on its own or inside a Windows
 * Forms container. Afterwards the chart can be refreshed, its parameters read, and it can be
 * saved, mailed, described or given clickable links.
 */
using System.Data;
using System.ServiceModel;
using System.Windows.Forms;
using System;

namespace GARMEREL.Lib
{
	[ServiceContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
	public interface IGlbGraficoViewAction
	{
		/// <summary>
		/// The ownerData overloads take userParams as a plain array; the other two use params, so
		/// callers may list the parameters inline.
		/// </summary>
		[OperationContract]
		void Execute(int codColigada, int idGrafico, object[] userParams, object ownerData);

		[OperationContract]
		void Execute(int codColigada, int idGrafico, params object[] userParams);

		[OperationContract]
		void Execute(Control container, int codColigada, int idGrafico, params object[] userParams);

		[OperationContract]
		void Execute(Control container, int codColigada, int idGrafico, object[] userParams, object ownerData);

		[OperationContract]
		void Refresh();

		[OperationContract]
		void GetParams();

		[OperationContract]
		bool IsParamAcessible();

		[OperationContract]
		void SaveChart(string chartFileName);

		[OperationContract]
		void SentMailChart();

		[OperationContract]
		void ShowChartInfo();

		[OperationContract]
		void ShowChartInfo(Control container);

		[OperationContract]
		void InsertLink(string nome, int index, EventHandler click);

		[OperationContract]
		void ParamEnable(bool enable);

		[OperationContract]
		DataTable GetParamsExec(int codColigada, int idGrafico);
	}
}
