using System;
using System.Data;

namespace GARMEREL.Lib {
	/// <summary>
	/// Representa um fluxo de trabalho do tipo VALRELIN ECM.
	/// </summary>
	[Serializable]
	[System.Runtime.Serialization.DataContract]
	[SOLRITRADataServerWorkflow(Name = "VALRELIN ECM", TypeId = 2, EditorTypeName = "RM.Lib.WinForms.SOLRITRADataServerWorkflowECMControl"
		, ServerModuleTypeName = "SOLRITRADataServerWorkflowECMModule"
		, WorkflowType = typeof(SOLRITRADataServerECMWorkflow)
		, WorkflowStateType = typeof(SOLRITRADataServerECMWorkflowState)
		, WorkflowInstanceType = typeof(SOLRITRADataServerECMWorkflowInstance)
	)]
	public class SOLRITRADataServerECMWorkflow : SOLRITRADataServerWorkflow {
		/// <summary>
		/// Obtêm ou define o código da empresa do VALRELIN ECM.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public int CompanyId { get; set; }
		/// <summary>
		/// Obtêm ou define o código do processo do VALRELIN ECM.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public string ProcessId { get; set; }
		/// <summary>
		/// Obtêm ou define a descrição do processo.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public string ProcessDescription { get; set; }
		/// <summary>
		/// Obtêm ou define o login de quem atualizou o modelo.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public string ColleagueId { get; set; }


		#region Overrides do SOLRITRAPersistentObject
		protected override void OnLoadFromRow(DataRow row) {
			base.OnLoadFromRow(row);
			this.CompanyId = SOLRITRAConvert.ToInt32(row["FLUIGCOMPANYID"]);
			this.ProcessId = Convert.ToString(row["FLUIGPROCESSID"]);
			this.ProcessDescription = Convert.ToString(row["FLUIGPROCESSDESCRIPTION"]);
			this.ColleagueId = Convert.ToString(row["FLUIGCOLLEAGUEID"]);
		}
		protected override void OnSaveToRow(DataRow row) {
			base.OnSaveToRow(row);
			SOLRITRADataServerWorkflowBase.SetRowValue(row, "FLUIGCOMPANYID", this.CompanyId);
			SOLRITRADataServerWorkflowBase.SetRowValue(row, "FLUIGPROCESSID", this.ProcessId);
			SOLRITRADataServerWorkflowBase.SetRowValue(row, "FLUIGPROCESSDESCRIPTION", this.ProcessDescription);
			SOLRITRADataServerWorkflowBase.SetRowValue(row, "FLUIGCOLLEAGUEID", this.ColleagueId);
		}
		protected override string OnGetCaption() {
			return string.Format(GARMEREL.Lib.Properties.Resources.SLibCaptionDataServerECMWorkflow
					   , this.ProcessId, this.ProcessDescription);
		}
		#endregion

		#region Overrides do Object
		public override string ToString() {
			return this.ProcessId + " - " + this.ProcessDescription;
		}
		#endregion 
	}
}
