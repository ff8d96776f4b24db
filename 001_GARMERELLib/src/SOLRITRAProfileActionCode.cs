/*
 * Data contract pairing an action name with a field id, which Json.NET writes as valrelinAction
 * followed by fieldId.
 */
using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
	[DataContract(Namespace = "http://www.valrelin.com/")]
	[Serializable()]
	public class SOLRITRAProfileActionCode
	{
		[DataMember]
		[Newtonsoft.Json.JsonProperty("valrelinAction", Order = 0)]
		public string ValrelinAction { set; get; }

		[DataMember]
		[Newtonsoft.Json.JsonProperty("fieldId", Order = 1)]
		public string FieldId { set; get; }
	}
}
