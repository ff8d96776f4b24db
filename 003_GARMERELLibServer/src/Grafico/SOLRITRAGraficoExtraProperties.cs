using System;

namespace GARMEREL.Lib.Grafico
{
	/// <summary>
	/// Propriedades extras do gráfico, gravadas em XML na coluna GGRAFICO.EXTPROPS.
	/// </summary>
	[Serializable]
	public class SOLRITRAGraficoExtraProperties
	{
	}
}
