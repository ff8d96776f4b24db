/*
 * Data contract for an API message: a code, a text, a detailed text and nested detail messages,
 * serialized in that order under lower-case names.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Server
{
	[DataContract(Name = "message", Namespace = "http://www.vendor.example/product/")]
	[Serializable()]
	public class SOLRITRARestApiMessageEntity
	{
		[DataMember(Name = "code", Order = 1)]
		public string Code { get; set; }

		[DataMember(Name = "message", Order = 2)]
		public string Message { get; set; }

		[DataMember(Name = "detailedMessage", Order = 3)]
		public string DetailedMessage { get; set; }

		[DataMember(Name = "details", Order = 4)]
		public List<SOLRITRARestApiMessageEntity> Details { get; set; }

		public SOLRITRARestApiMessageEntity()
		{
			// Starts with empty strings and an empty list, so a fresh instance serializes no null
			// values and callers can add to Details directly.
			Code = string.Empty;
			Message = string.Empty;
			DetailedMessage = string.Empty;
			Details = new List<SOLRITRARestApiMessageEntity>();
		}
	}
}
