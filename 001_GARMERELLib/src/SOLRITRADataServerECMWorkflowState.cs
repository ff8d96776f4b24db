using System;
using System.Data;

namespace GARMEREL.Lib {
	/// <summary>
	/// Representa a etapa de um fluxo de trabalho de VALRELIN ECM.
	/// </summary>
	[Serializable]
	[System.Runtime.Serialization.DataContract]
	public class SOLRITRADataServerECMWorkflowState : SOLRITRADataServerWorkflowState {
		/// <summary>
		/// Obtêm ou define o código da etapa.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public int StateId { get; set; }
		/// <summary>
		/// Obtêm ou define o nome da etapa.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public string StateName { get; set; }


		#region Overrides do SOLRITRADataServerWorkflowState
		protected override void OnLoadFromRow(DataRow row) {
			base.OnLoadFromRow(row);
			this.StateId = SOLRITRAConvert.ToInt32(row["FLUIGSTATEID"]);
			this.StateName = Convert.ToString(row["FLUIGSTATENAME"]);
		}

		protected override void OnSaveToRow(DataRow row) {
			base.OnSaveToRow(row);
			SOLRITRADataServerWorkflowBase.SetRowValue(row, "FLUIGSTATEID", this.StateId);
			SOLRITRADataServerWorkflowBase.SetRowValue(row, "FLUIGSTATENAME", this.StateName);
		}

		public override bool Compare(SOLRITRADataServerWorkflowState state) {
			SOLRITRADataServerECMWorkflowState wfItem = (SOLRITRADataServerECMWorkflowState)state;
			return wfItem.StateId == this.StateId;
		}
		#endregion
	}
}
