using System;
using System.Data;

namespace GARMEREL.Lib {
	/// <summary>
	/// Representa a etapa de um fluxo de trabalho de RM CRM.
	/// </summary>
	[Serializable]
	[System.Runtime.Serialization.DataContract]
	public class SOLRITRADataServerCRMWorkflowState : SOLRITRADataServerWorkflowState {
		/// <summary>
		/// Obtêm ou define o código da coligada da tarefa.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public int CodColigadaTarefa { get; set; }
		/// <summary>
		/// Obtêm ou define o código do tipo de atendimento da tarefa.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public int CodTipoAtendimento { get; set; }
		/// <summary>
		/// Obtêm ou define o código da tarefa.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public int CodTarefa { get; set; }

		#region Overrides do SOLRITRADataServerWorkflowState
		protected override void OnLoadFromRow(DataRow row) {
			base.OnLoadFromRow(row);
			if (row["CODTAREFA"] != System.DBNull.Value) {
				this.CodColigadaTarefa = SOLRITRAConvert.ToInt32(row["CODCOLIGADATAREFA"]);
				this.CodTipoAtendimento = SOLRITRAConvert.ToInt32(row["CODTIPOATENDTAREFA"]);
				this.CodTarefa = SOLRITRAConvert.ToInt32(row["CODTAREFA"]);
			}
			else {
				this.EtapaDefault = true;
			}
		}
		protected override void OnSaveToRow(DataRow row) {
			base.OnSaveToRow(row);
			if (this.CodTarefa > 0) {
				SOLRITRADataServerWorkflowBase.SetRowValue(row, "CODCOLIGADATAREFA", this.CodColigadaTarefa);
				SOLRITRADataServerWorkflowBase.SetRowValue(row, "CODTIPOATENDTAREFA", this.CodTipoAtendimento);
				SOLRITRADataServerWorkflowBase.SetRowValue(row, "CODTAREFA", this.CodTarefa);
			}
		}
		public override bool Compare(SOLRITRADataServerWorkflowState state) {
			if (state.EtapaDefault) {
				return true;
			}
			else if (!(state is SOLRITRADataServerCRMWorkflowState)) {
				return false;
			}

			SOLRITRADataServerCRMWorkflowState wfItem = (SOLRITRADataServerCRMWorkflowState)state;

			return wfItem.CodColigadaTarefa == this.CodColigadaTarefa &&
				  wfItem.CodTipoAtendimento == this.CodTipoAtendimento &&
				  wfItem.CodTarefa == this.CodTarefa;
		}
		#endregion
	}
}
