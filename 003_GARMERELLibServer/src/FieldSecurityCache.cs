/*
 * Serializable holder pairing a data table with its optional last-modification time.
 */
using System;
using System.Data;
using GARMEREL.Lib.Utils;

namespace GARMEREL.Lib.Server
{
	[Serializable]
	public struct FieldSecurityCache
	{
		public DateTime? LastModification { get; set; }
		public DataTable Items { get; set; }
	}
	
}
