using System.Data;
using System.ServiceModel;

using GARMEREL.Lib;

namespace GARMEREL.Lib.Grafico
{
	/// <summary>
	/// Servidor de gráficos (GlbGraficoServer): dados, parâmetros e imagem dos gráficos de GGRAFICO.
	/// </summary>
	[ServiceContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
	public interface IRMSGraficoServer : IRMSServer
	{
		#region Métodos

		/// <summary>
		/// Executa a fonte de dados do gráfico e retorna os seus dados.
		/// </summary>
		/// <param name="pkProvider">Chave da fonte de dados (IDFONTEDADOS).</param>
		/// <param name="internalParams">Parâmetros internos da fonte de dados (PARAMSFONTEDADOS).</param>
		/// <param name="chartParams">Pares nome/valor dos parâmetros do gráfico.</param>
		/// <param name="context">Contexto do usuário do gráfico.</param>
		[OperationContract]
		DataSet GetChartDataFromProvider(object[] pkProvider, object[] internalParams, object[] chartParams, SOLRITRAContext context);

		/// <summary>
		/// Parâmetros (NOME) que a fonte de dados do gráfico pede.
		/// </summary>
		[OperationContract]
		DataTable GetProviderParameters(object[] pkProvider, object[] internalParams, SOLRITRAContext context);

		/// <summary>
		/// Nome da coluna dos dados do gráfico que tem o valor do gauge.
		/// </summary>
		[OperationContract]
		string GetGaugeValueColumn(int codColigada, int codGrafico);

		/// <summary>
		/// Imagem do gráfico informado pela chave.
		/// </summary>
		[OperationContract]
		byte[] GetChartImage(object[] primaryKey, SOLRITRAContext context);

		#endregion Métodos
	}
}
