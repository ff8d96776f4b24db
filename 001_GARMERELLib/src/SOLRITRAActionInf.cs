/*
 * Describes one action entry with public data-contract fields and converts a list of them into a
 * DataTable. GetTable builds fourteen columns in a fixed order, writes one row per item in list
 * order, and stores the three boolean flags as the strings T or F rather than as booleans.
 */
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
	[DataContract(Namespace = "http://www.valrelin.com/")]
	[System.Serializable]
	public class SOLRITRAActionInf
	{
		[DataMember()]
		public string ID;
		[DataMember()]
		public string IDAction;
		[DataMember()]
		public string IDDetailAction;
		[DataMember()]
		public string EntryParameters;
		[DataMember()]
		public string MasterFields;
		[DataMember()]
		public string DetailFields;
		[DataMember()]
		public string GroupName;
		[DataMember()]
		public int GroupIndex;
		[DataMember()]
		public string DetailType;
		[DataMember()]
		public bool Active;
		[DataMember()]
		public bool Required;
		[DataMember()]
		public bool AutoLoad;
		[DataMember()]
		public string Params;
		[DataMember()]
		public int Nivel;

		/// <summary>
		/// Column names are upper-case forms of the field names; GROUPINDEX and NIVEL are int
		/// columns and the rest are string. An empty list gives a table with columns and no rows,
		/// while a null list throws when the foreach starts.
		/// </summary>
		public static DataTable GetTable(List<SOLRITRAActionInf> actionsInf)
		{
			DataTable tTable = new DataTable();

			tTable.Columns.Add("ID", typeof(string));
			tTable.Columns.Add("IDACTION", typeof(string));
			tTable.Columns.Add("IDDETAILACTION", typeof(string));
			tTable.Columns.Add("ENTRYPARAMETERS", typeof(string));
			tTable.Columns.Add("MASTERFIELDS", typeof(string));
			tTable.Columns.Add("DETAILFIELDS", typeof(string));
			tTable.Columns.Add("GROUPNAME", typeof(string));
			tTable.Columns.Add("GROUPINDEX", typeof(int));
			tTable.Columns.Add("DETAILTYPE", typeof(string));
			tTable.Columns.Add("ACTIVE", typeof(string));
			tTable.Columns.Add("REQUIRED", typeof(string));
			tTable.Columns.Add("AUTOLOAD", typeof(string));
			tTable.Columns.Add("PARAMS", typeof(string));
			tTable.Columns.Add("NIVEL", typeof(int));

			foreach (SOLRITRAActionInf tActionInf in actionsInf)
			{
				DataRow tRow = tTable.NewRow();

				tRow["ID"] = tActionInf.ID;
				tRow["IDACTION"] = tActionInf.IDAction;
				tRow["IDDETAILACTION"] = tActionInf.IDDetailAction;
				tRow["ENTRYPARAMETERS"] = tActionInf.EntryParameters;
				tRow["MASTERFIELDS"] = tActionInf.MasterFields;
				tRow["DETAILFIELDS"] = tActionInf.DetailFields;
				tRow["GROUPNAME"] = tActionInf.GroupName;
				tRow["GROUPINDEX"] = tActionInf.GroupIndex;
				tRow["DETAILTYPE"] = tActionInf.DetailType;
				// True becomes "T" and false becomes "F", so readers of ACTIVE, REQUIRED and
				// AUTOLOAD must compare strings.
				tRow["ACTIVE"] = tActionInf.Active ? "T" : "F";
				tRow["REQUIRED"] = tActionInf.Required ? "T" : "F";
				tRow["AUTOLOAD"] = tActionInf.AutoLoad ? "T" : "F";
				tRow["PARAMS"] = tActionInf.Params;
				tRow["NIVEL"] = tActionInf.Nivel;
				tTable.Rows.Add(tRow);
			}

			// AcceptChanges marks every added row as Unchanged, so the returned table reports no
			// pending inserts to GetChanges or a data adapter update.
			tTable.AcceptChanges();

			return tTable;
		}
	}



}
