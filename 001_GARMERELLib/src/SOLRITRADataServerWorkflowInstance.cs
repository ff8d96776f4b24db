using System;
using System.Data;

namespace GARMEREL.Lib {
	/// <summary>
	/// Representa uma instancia de workflow configurada para execução quando 
	/// um servidor executar uma ação.
	/// </summary>
	[Serializable]
	[System.Runtime.Serialization.DataContract]
	public class SOLRITRADataServerWorkflowInstance : SOLRITRADataServerWorkflowBase {
		/// <summary>
		/// Obtêm ou define o código da coligada da instancia.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public int CompanyId { get; set; }
		/// <summary>
		/// Obtêm ou define a chave primária.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public int Id { get; set; }
		/// <summary>
		/// Obtêm ou define o id do fluxo de trabalho.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public int IdWorkflow { get; set; }
		/// <summary>
		/// Obtêm ou define se a instancia está ativa.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public bool Active { get; set; }
		/// <summary>
		/// Obtêm ou define o nome da ação que a instancia será executada.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public string ActionName { get; set; }
		/// <summary>
		/// Obtêm ou define o nome do dataserver onde a instancia será aplicada.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public string DataServerName { get; set; }
		/// <summary>
		/// Obtêm ou define a chave primária do registro da tabela Y9999 onde a instancia será aplicada.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public string RecordPK { get; set; }

		#region Overrides do SOLRITRADataServerWorkflowBase
		protected override void OnLoadFromRow(DataRow row) {
			this.Id = SOLRITRAConvert.ToInt32(row["IDDATASERVERWORKFLOWITEM"]);
			this.IdWorkflow = SOLRITRAConvert.ToInt32(row["IDDATASERVERWORKFLOW"]);
			this.Active = SOLRITRAConvert.ToInt16(row["ATIVO"]) == 1;
			this.ActionName = Convert.ToString(row["ACTION"]);
			this.DataServerName = Convert.ToString(row["DATASERVER"]);
			this.RecordPK = Convert.ToString(row["PK"]);
		}

		protected override void OnSaveToRow(DataRow row) {
			SOLRITRADataServerWorkflowBase.SetRowValue(row, "ATIVO", this.Active ? 1 : 0);
			SOLRITRADataServerWorkflowBase.SetRowValue(row, "ACTION", this.ActionName);
			SOLRITRADataServerWorkflowBase.SetRowValue(row, "DATASERVER", this.DataServerName);
			SOLRITRADataServerWorkflowBase.SetRowValue(row, "PK", this.RecordPK);
		}
		#endregion
	}
}
