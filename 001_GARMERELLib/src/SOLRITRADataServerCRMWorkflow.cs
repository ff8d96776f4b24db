using System;
using System.Data;

namespace GARMEREL.Lib {
	/// <summary>
	/// Representa um fluxo de trabalho do tipo RM CRM.
	/// </summary>
	[Serializable]
	[System.Runtime.Serialization.DataContract]
	[SOLRITRADataServerWorkflow(Name = "RM CRM", TypeId = 1, EditorTypeName = "RM.Lib.WinForms.SOLRITRADataServerWorkflowCRMControl"
		, ServerModuleTypeName = "SOLRITRADataServerWorkflowCRMModule"
		, WorkflowType = typeof(SOLRITRADataServerCRMWorkflow)
		, WorkflowStateType = typeof(SOLRITRADataServerCRMWorkflowState)
		, WorkflowInstanceType = typeof(SOLRITRADataServerCRMWorkflowInstance)
	)]
	public class SOLRITRADataServerCRMWorkflow : SOLRITRADataServerWorkflow {

		/// <summary>
		/// Obtêm ou define o código da coligada do tipo de atendimento.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public int CodColigadaTipoAtendimento { get; set; }
		/// <summary>
		/// Obtêm ou define o código do tipo de atendimento.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public int CodTipoAtendimento { get; set; }
		/// <summary>
		/// Obtêm ou define a descrição do tipo de atendimento.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public string DescricaoTipoAtendimento { get; set; }
		/// <summary>
		/// Obtêm ou define o código do grupo de atendimento.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public int CodGrupoAtendimento { get; set; }
		/// <summary>
		/// Obtêm ou define a descrição do grupo de atendimento.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public string DescricaoGrupoAtendimento { get; set; }
		/// <summary>
		/// Obtêm ou define o código do local do atendimento modelo.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public int CodLocalModelo { get; set; }
		/// <summary>
		/// Obtêm ou define o código da coligada do atendimento modelo.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public int CodColigadaModelo { get; set; }
		/// <summary>
		/// Obtêm ou define o código do atendimento modelo.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public int CodAtendimentoModelo { get; set; }
		/// <summary>
		/// Obtêm ou define a descrição do atendimento modelo.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public string DescricaoAtendimento { get; set; }

		#region Overrides do SOLRITRADatServerWorkflow
		protected override void OnLoadFromRow(DataRow row) {
			base.OnLoadFromRow(row);
			this.CodColigadaTipoAtendimento = SOLRITRAConvert.ToInt32(row["CODCOLIGADATIPOATENDIMENTO"]);
			this.CodTipoAtendimento = SOLRITRAConvert.ToInt32(row["CODTIPOATENDIMENTO"]);
			this.CodGrupoAtendimento = SOLRITRAConvert.ToInt32(row["CODGRUPOATEND"]);
			this.CodColigadaModelo = SOLRITRAConvert.ToInt32(row["CODCOLIGADAMODELO"]);
			this.CodAtendimentoModelo = SOLRITRAConvert.ToInt32(row["CODATENDIMENTOMODELO"]);
			this.CodLocalModelo = SOLRITRAConvert.ToInt32(row["CODLOCALMODELO"]);
			this.DescricaoTipoAtendimento = SOLRITRAConvert.ToString(row["TIPOATENDIMENTO"]);
			this.DescricaoGrupoAtendimento = SOLRITRAConvert.ToString(row["GRUPOATENDIMENTO"]);
			this.DescricaoAtendimento = SOLRITRAConvert.ToString(row["ASSUNTOOC"]);
		}
		protected override void OnSaveToRow(DataRow row) {
			base.OnSaveToRow(row);
			SOLRITRADataServerWorkflowBase.SetRowValue(row, "CODCOLIGADATIPOATENDIMENTO", this.CodColigadaTipoAtendimento);
			SOLRITRADataServerWorkflowBase.SetRowValue(row, "CODTIPOATENDIMENTO", this.CodTipoAtendimento);
			SOLRITRADataServerWorkflowBase.SetRowValue(row, "CODGRUPOATEND", this.CodGrupoAtendimento);
			SOLRITRADataServerWorkflowBase.SetRowValue(row, "CODCOLIGADAMODELO", this.CodColigadaModelo);
			SOLRITRADataServerWorkflowBase.SetRowValue(row, "CODATENDIMENTOMODELO", this.CodAtendimentoModelo);
			SOLRITRADataServerWorkflowBase.SetRowValue(row, "CODLOCALMODELO", this.CodLocalModelo);
		}

		protected override string OnGetCaption() {
			return string.Format(GARMEREL.Lib.Properties.Resources.SLibCaptionDataServerCRMWorkflow
					   , this.DescricaoTipoAtendimento
					   , this.DescricaoGrupoAtendimento
					   , this.DescricaoAtendimento);
		}

		#endregion

		#region Overrides do Object
		public override string ToString() {
			return this.DescricaoTipoAtendimento + " - " +
				   this.DescricaoGrupoAtendimento + " - " +
				   this.DescricaoAtendimento;
		}
		#endregion
	}
}
