using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
	[DataContract(Namespace = "http://www.valrelin.com/")]
	[Serializable()]
	public class SOLRITRAFrameHtmlContextItemOption
	{
		/// <summary>
		/// Options: Descrição do item no combobox.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("description")]
		[DataMember(Order = 0, Name = "description")]
		public string Description { set; get; }

		/// <summary>
		/// Options: Valor do item no combobox.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("value")]
		[DataMember(Order = 1, Name = "value")]
		public object Value { set; get; }
	}
}
