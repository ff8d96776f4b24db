/*
 * Serializable record of a company code, two system names and an integration flag, keyed by their
 * concatenation.
 */
using System;

namespace GARMEREL.Lib.Server
{
	[Serializable]
	public class IntegracaoSistemas
	{
		public int CodColigada { get; set; }
		public string SistemaA { get; set; }
		public string SistemaB { get; set; }
		public bool Integrado { get; set; }

		public override string ToString()
		{
			return GeraChave( CodColigada, SistemaA, SistemaB );
		}

		/// <summary>
		/// There is no separator, so (1, "AB", "C") and (1, "A", "BC") both give "1ABC".
		/// </summary>
		public static string GeraChave( int codColigada, string sistemaA, string sistemaB )
		{
			return string.Format( "{0}{1}{2}", codColigada, sistemaA, sistemaB );
		}
	}
}
