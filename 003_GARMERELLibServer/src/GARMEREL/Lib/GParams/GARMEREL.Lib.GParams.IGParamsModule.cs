using System;
using GARMEREL.Lib;

namespace GARMEREL.Lib.GParams
{
	/// <summary>
	/// Módulo servidor de regras de negócio da classe GParams.
	/// </summary>	
	public interface IGParamsModule : IRMSModule, System.IDisposable, GARMEREL.Lib.Server.IRMSBaseObject
	{
		#region Propriedades

		/// <summary>
		/// Realiza o Cache apenas de alguns parâmetros do sistema de GParams para melhor desempenho.
		/// </summary>
		IGPARAMS_GET CachedGParams { get; }

		#endregion Propriedades

	}
}
