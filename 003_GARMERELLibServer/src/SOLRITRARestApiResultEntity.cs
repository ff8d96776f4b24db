/*
 * Generic API result wrapper that holds an item of a reference type, an error message and an HTTP
 * status.
 */
using System;
using System.Net;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace GARMEREL.Lib.Server
{
	[DataContract(Name = "result", Namespace = "http://www.vendor.example/product/")]
	[Serializable()]
	public class SOLRITRARestApiResultEntity<T> where T : class
	{
		[DataMember(Name = "item", Order = 1)]
		public T Item { get; set; }

		/// <summary>
		/// Like StatusCode, this property is not marked DataMember, so under the DataContract
		/// opt-in, Json.NET included, only Item is serialized.
		/// </summary>
		public SOLRITRARestApiErrorEntity Message { get; set; }

		public HttpStatusCode StatusCode { get; set; }
	}
}
