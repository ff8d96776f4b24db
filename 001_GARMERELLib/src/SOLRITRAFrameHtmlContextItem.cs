using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
	/// <summary>
	/// Item do contexto do Frame/HTML5 (<see cref="SOLRITRAFrameHtmlContext"/>): o nome do campo e o seu valor.
	/// </summary>
	[DataContract(Namespace = "http://www.valrelin.com/")]
	[Serializable()]
	public class SOLRITRAFrameHtmlContextItem
	{
		#region Construtores

		public SOLRITRAFrameHtmlContextItem()
		{
		}

		public SOLRITRAFrameHtmlContextItem(string name)
		{
			Name = name;
		}

		#endregion

		#region Propriedades

		/// <summary>
		/// Nome do campo do contexto (ex.: codColigada)
		/// </summary>
		[Newtonsoft.Json.JsonProperty("name")]
		[DataMember(Order = 1, Name = "name")]
		public string Name { get; set; }

		/// <summary>
		/// Valor do campo (null quando não definido)
		/// </summary>
		[Newtonsoft.Json.JsonProperty("value")]
		[DataMember(Order = 2, Name = "value")]
		public object Value { get; set; }

		/// <summary>
		/// Título do campo, vindo das informações da propriedade do contexto
		/// </summary>
		[Newtonsoft.Json.JsonProperty("caption")]
		[DataMember(Order = 3, Name = "caption")]
		public string Caption { get; set; }

		#endregion
	}
}
