using System;
using System.Data;

namespace GARMEREL.Lib {
	/// <summary>
	/// Representa uma instancia de workflow do tipo VALRELIN ECM.
	/// </summary>
	[Serializable]
	[System.Runtime.Serialization.DataContract]
	public class SOLRITRADataServerECMWorkflowInstance : SOLRITRADataServerWorkflowInstance {
		/// <summary>
		/// Obtêm ou define o código da solicitação do VALRELIN ECM.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public int ProcessInstanceID { get; set; }

		#region Overrides do SOLRITRADataServerWorkflowInstance
		protected override void OnLoadFromRow(DataRow row) {
			base.OnLoadFromRow(row);
			if (row.Table.Columns.Contains("FLUIGCOMPANYID"))
				this.CompanyId = SOLRITRAConvert.ToInt32(row["FLUIGCOMPANYID"]);
			this.ProcessInstanceID = SOLRITRAConvert.ToInt32(row["FLUIGPROCESSID"]);
		}
		protected override void OnSaveToRow(DataRow row) {
			base.OnSaveToRow(row);
			if (row.Table.Columns.Contains("FLUIGCOMPANYID"))
				SOLRITRADataServerWorkflowBase.SetRowValue(row, "FLUIGCOMPANYID", this.CompanyId);
			SOLRITRADataServerWorkflowBase.SetRowValue(row, "FLUIGPROCESSID", this.ProcessInstanceID);
		}
		#endregion
	}
}
