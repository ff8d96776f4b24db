using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
	[DataContract(Namespace = "http://www.valrelin.com/")]
	[Serializable()]
	public class SOLRITRAFrameHtmlContextItemInfo
	{
		/// <summary>
		/// Mensagem de instrução quando o campo é editavél.
		/// Única em toda lista de options.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("message")]
		[DataMember(Order = 0, Name = "message")]
		public string Message { set; get; }

		/// <summary>
		/// Mensagem quando não existe options a serem carregadas
		/// Única em toda lista de options.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("noOptionMessage")]
		[DataMember(Order = 1, Name = "noOptionMessage")]
		public string NoOptionMessage { set; get; }

		/// <summary>
		/// Entradas Description/Value
		/// </summary>
		[Newtonsoft.Json.JsonProperty("options")]
		[DataMember(Order = 1, Name = "options")]
		public List<SOLRITRAFrameHtmlContextItemOption> Options { set; get; }
	}
}
