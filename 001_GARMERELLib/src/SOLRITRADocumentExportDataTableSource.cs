/*
 * Export data source that returns the DataTable stored in its Table property, possibly null.
 */
using System;

using System.Data;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
	[DataContract(Namespace = "http://www.valrelin.com/")]
	[Serializable]
	public class SOLRITRADocumentExportDataTableSource : SOLRITRADocumentExportDataSource
	{
		[DataMember]
		public DataTable Table { get; set; }

		public override DataTable GetTable()
		{
			return Table;
		}
	}
}
