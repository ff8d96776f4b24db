/*
 * Groups a table name with its column descriptions for the client, written by Json.NET as
 * tableName followed by columns. Columns stays null until a caller assigns a list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
	[DataContract(Namespace = "http://www.valrelin.com/")]
	[Serializable()]
	public class SOLRITRAProfileTableInfo
	{
		/// <summary>
		/// As a const, DATA_CODE is static and belongs to no instance, so it is not part of any
		/// serialized object; callers reach it as SOLRITRAProfileTableInfo.DATA_CODE.
		/// </summary>
		[DataMember]
		[Newtonsoft.Json.JsonIgnore]
		public const string DATA_CODE = "tableInfo";

		[DataMember]
		[Newtonsoft.Json.JsonProperty("tableName", Order = 0)]
		public string TableName { set; get; }
		
		[DataMember]
		[Newtonsoft.Json.JsonProperty("columns", Order = 1)]
		public List<SOLRITRAProfileColumnInfo> Columns { set; get; }
	}
}
