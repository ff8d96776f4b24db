using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
	/// <summary>
	/// Argumentos de <see cref="IRMSDataServer.ReadLookupValues"/>: campos a retornar e filtro do registro de lookup.
	/// </summary>
	[DataContract(Namespace = "http://www.valrelin.com/")]
	[Serializable]
	public class ReadLookupValuesEventArgs
	{
		#region Construtores

		public ReadLookupValuesEventArgs()
		{
		}

		public ReadLookupValuesEventArgs(SOLRITRAContext context, string[] resultFields, object[] filter, object ownerData, bool isValidating)
		{
			this.Context = context;
			this.ResultFields = resultFields;
			this.Filter = filter;
			this.OwnerData = ownerData;
			this.IsValidating = isValidating;
		}

		#endregion

		#region Propriedades

		/// <summary>Contexto da chamada.</summary>
		[DataMember()]
		public SOLRITRAContext Context { get; set; }

		/// <summary>Campos cujos valores serão retornados.</summary>
		[DataMember()]
		public string[] ResultFields { get; set; }

		/// <summary>Filtro que identifica o registro.</summary>
		[DataMember()]
		public object[] Filter { get; set; }

		/// <summary>Dados do dono (master) do registro.</summary>
		[DataMember()]
		public object OwnerData { get; set; }

		/// <summary>Indica que a leitura é feita para validar o valor digitado.</summary>
		[DataMember()]
		public bool IsValidating { get; set; }

		#endregion
	}
}
