using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
	/// <summary>
	/// Argumentos de <see cref="IRMSLookupServer.ReadLookupValuesAssync"/>: várias leituras de lookup feitas em paralelo.
	/// </summary>
	[DataContract(Namespace = "http://www.valrelin.com/")]
	[Serializable]
	public class ReadLookupValuesAssyncEventArgs
	{
		public ReadLookupValuesAssyncEventArgs()
		{
			this.Items = new List<ReadLookupValuesAssyncItem>();
		}

		/// <summary>Contexto da chamada, propagado para cada data server.</summary>
		[DataMember()]
		public SOLRITRAContext Context { get; set; }

		/// <summary>Leituras de lookup a executar.</summary>
		[DataMember()]
		public List<ReadLookupValuesAssyncItem> Items { get; set; }
	}
}
