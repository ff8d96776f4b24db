/*
 * Wraps an action code with a value typed object, so the JSON written for dataValue takes the
 * shape of whatever runtime value is assigned.
 */
using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
	[DataContract(Namespace = "http://www.valrelin.com/")]
	[Serializable()]
	public class SOLRITRAProfileActionInfo
	{
		[DataMember]
		[Newtonsoft.Json.JsonProperty("dataCode", Order = 0)]
		public SOLRITRAProfileActionCode DataCode { set; get; }

		[DataMember]
		[Newtonsoft.Json.JsonProperty("dataValue", Order = 1)]
		public object DataValue { set; get; }
	}
}
