using System;

namespace GARMEREL.Lib.Server
{
	/// <summary>
	/// Utilizada no processo de Regra de Negócio, buscando identificar o erro de
	/// "UnableAbortException" do COM Plus.
	/// </summary>
	public class SOLRITRAProcessAbortException : SystemException
	{
    /// <summary>
    /// Cria uma instância da exceção contendo uma mensagem padrão
    /// </summary>
		public SOLRITRAProcessAbortException() : base(GARMEREL.Lib.Server.Properties.Resources.UnableAbortBusinessRule)
		{
		}

		public SOLRITRAProcessAbortException(string message) : base(message)
		{
		}
	}
}
