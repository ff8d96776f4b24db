using System;
using System.Data;

namespace GARMEREL.Lib {
	/// <summary>
	/// Representa a etapa de um fluxo de trabalho.
	/// </summary>
	[Serializable]
	[System.Runtime.Serialization.DataContract]
	[System.Runtime.Serialization.KnownType(typeof(SOLRITRADataServerCRMWorkflowState))]
	[System.Runtime.Serialization.KnownType(typeof(SOLRITRADataServerECMWorkflowState))]
	public class SOLRITRADataServerWorkflowState : SOLRITRADataServerWorkflowBase {
		/// <summary>
		/// Obtêm ou define a chave primária da etapa.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public int Id { get; set; }
		/// <summary>
		/// Obtêm ou define a descrição da etapa.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public string Caption { get; set; }
		/// <summary>
		/// Obtêm ou define a condição para bloqueio da edição do registro.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public string Condition { get; set; }
		/// <summary>
		/// Obtêm ou define se a edição do registro será bloqueada.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public bool LockRecord { get; set; }
		/// <summary>
		/// Obtêm ou define se a ação da etapa será bloqueada caso o fluxo não 
		/// seja do RM.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public bool LockProcess { get; set; }
		/// <summary>
		/// Obtêm ou define as ações que serão aplicadas a etapa.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public string ActionNames { get; set; }
		/// <summary>
		/// Obtêm ou define os processos de servidor que serão executados para a etapa.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public string ProcessNames { get; set; }
		/// <summary>
		/// Obtêm ou define se a etapa é a etapa padrão.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public bool EtapaDefault { get; set; } = false;

		/// <summary>
		/// Compara a etapa atual com outra etapa.
		/// </summary>
		/// <param name="state">Etapa.</param>
		/// <returns>True, caso etapa coincida.</returns>
		public virtual bool Compare(SOLRITRADataServerWorkflowState state) {
			return false;
		}

		#region Overrides do SOLRITRAPersistentObject
		protected override void OnLoadFromRow(DataRow row) {
			this.Id = SOLRITRAConvert.ToInt32(row["IDDATASERVERWORKFLOWSTATE"]);
			this.Condition = Convert.ToString(row["CONDICAOBLOQUEIO"]);
			this.LockRecord = SOLRITRAConvert.ToInt16(row["BLOQUEAREDICAO"]) == 1;
			this.LockProcess = SOLRITRAConvert.ToInt16(row["BLOQUEARPROCESSOS"]) == 1;
			this.ActionNames = Convert.ToString(row["ACTIONPROCESSOS"]);
			this.ProcessNames = Convert.ToString(row["SERVERPROCESSOS"]);
		}

		protected override void OnSaveToRow(DataRow row) {
			SOLRITRADataServerWorkflowBase.SetRowValue(row, "CONDICAOBLOQUEIO", this.Condition);
			SOLRITRADataServerWorkflowBase.SetRowValue(row, "BLOQUEAREDICAO", this.LockRecord ? 1 : 0);
			SOLRITRADataServerWorkflowBase.SetRowValue(row, "BLOQUEARPROCESSOS", this.LockProcess ? 1 : 0);
			SOLRITRADataServerWorkflowBase.SetRowValue(row, "ACTIONPROCESSOS", this.ActionNames);
			SOLRITRADataServerWorkflowBase.SetRowValue(row, "SERVERPROCESSOS", this.ProcessNames);
		}
		#endregion

		#region Overrides do Object
		public override string ToString() {
			return this.Caption;
		}
		#endregion
	}
}
