using System;
using System.Data;

namespace GARMEREL.Lib {
	/// <summary>
	/// Representa uma instancia de workflow do tipo RM CRM.
	/// </summary>
	[Serializable]
	[System.Runtime.Serialization.DataContract]
	public class SOLRITRADataServerCRMWorkflowInstance : SOLRITRADataServerWorkflowInstance {
		/// <summary>
		/// Obtêm ou define o código da coligada do atendimento.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public int CodColigadaAtendimento { get; set; }
		/// <summary>
		/// Obtêm ou define o código do local do atendimento.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public int CodLocalAtendimento { get; set; }
		/// <summary>
		/// Obtêm ou define o código do atendimento.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public int CodAtendimento { get; set; }

		#region Overrides do SOLRITRADataServerWorkflowInstance
		protected override void OnLoadFromRow(DataRow row) {
			base.OnLoadFromRow(row);
			this.CodColigadaAtendimento = SOLRITRAConvert.ToInt32(row["CODCOLIGADAATENDIMENTO"]);
			this.CodAtendimento = SOLRITRAConvert.ToInt32(row["CODATENDIMENTO"]);
			this.CodLocalAtendimento = SOLRITRAConvert.ToInt32(row["CODLOCALATENDIMENTO"]);
		}
		protected override void OnSaveToRow(DataRow row) {
			base.OnSaveToRow(row);
			SOLRITRADataServerWorkflowBase.SetRowValue(row, "CODCOLIGADAATENDIMENTO", this.CodColigadaAtendimento);
			SOLRITRADataServerWorkflowBase.SetRowValue(row, "CODATENDIMENTO", this.CodAtendimento);
			SOLRITRADataServerWorkflowBase.SetRowValue(row, "CODLOCALATENDIMENTO", this.CodLocalAtendimento);
		}
		#endregion
	}
}
