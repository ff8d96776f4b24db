using System;
using System.Collections.Generic;
using System.Data;

namespace GARMEREL.Lib {
	/// <summary>
	/// Representa um fluxo de trabalho configurado para um DataServer (tabela GDATASERVERWORKFLOW).
	/// O tipo concreto (RM CRM, VALRELIN ECM) é descrito pelo atributo SOLRITRADataServerWorkflowAttribute.
	/// </summary>
	[Serializable]
	[System.Runtime.Serialization.DataContract]
	[System.Runtime.Serialization.KnownType(typeof(SOLRITRADataServerCRMWorkflow))]
	[System.Runtime.Serialization.KnownType(typeof(SOLRITRADataServerECMWorkflow))]
	public abstract class SOLRITRADataServerWorkflow : SOLRITRADataServerWorkflowBase {
		private SOLRITRADataServerWorkflowStateList _States = new SOLRITRADataServerWorkflowStateList();

		/// <summary>
		/// Obtêm ou define a chave primária do fluxo.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public int Id { get; set; }
		/// <summary>
		/// Obtêm ou define o nome do DataServer do fluxo.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public string DataServerName { get; set; }
		/// <summary>
		/// Obtêm ou define o nome da ação do DataServer do fluxo.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public string ActionName { get; set; }
		/// <summary>
		/// Obtêm ou define a condição para geração do fluxo para um registro.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public string Condition { get; set; }
		/// <summary>
		/// Obtêm ou define o assunto da solicitação.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public string Subject { get; set; }
		/// <summary>
		/// Obtêm ou define o texto da solicitação.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public string Text { get; set; }
		/// <summary>
		/// Obtêm ou define se o fluxo é gerado na inclusão de um novo registro.
		/// </summary>
		[System.Runtime.Serialization.DataMember] public bool CreateOnNewRecord { get; set; }
		/// <summary>
		/// Obtêm ou define as etapas do fluxo.
		/// </summary>
		[System.Runtime.Serialization.DataMember]
		public SOLRITRADataServerWorkflowStateList States {
			get { return _States ?? (_States = new SOLRITRADataServerWorkflowStateList()); }
			set { _States = value; }
		}
		/// <summary>
		/// Obtêm a descrição do fluxo.
		/// </summary>
		public string Caption {
			get { return this.OnGetCaption(); }
		}

		/// <summary>
		/// Retorna os tipos de fluxo de trabalho disponíveis (classes marcadas com
		/// SOLRITRADataServerWorkflowAttribute nos assemblies carregados).
		/// </summary>
		public static SOLRITRADataServerWorkflowAttribute[] GetWorkflowTypes() {
			List<SOLRITRADataServerWorkflowAttribute> types = new List<SOLRITRADataServerWorkflowAttribute>();
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
				if (assembly.IsDynamic || !ReferencesLib(assembly))
					continue;
				Type[] assemblyTypes;
				try {
					assemblyTypes = assembly.GetTypes();
				}
				catch (System.Reflection.ReflectionTypeLoadException e) {
					assemblyTypes = e.Types;
				}
				foreach (Type type in assemblyTypes) {
					if (type == null || !typeof(SOLRITRADataServerWorkflow).IsAssignableFrom(type))
						continue;
					SOLRITRADataServerWorkflowAttribute attribute = SOLRITRAReflectionUtils.GetAtrribute<SOLRITRADataServerWorkflowAttribute>(type);
					if (attribute != null && !types.Exists(a => a.TypeId == attribute.TypeId))
						types.Add(attribute);
				}
			}
			types.Sort((a, b) => a.TypeId.CompareTo(b.TypeId));
			return types.ToArray();
		}

		private static bool ReferencesLib(System.Reflection.Assembly assembly) {
			System.Reflection.AssemblyName lib = typeof(SOLRITRADataServerWorkflow).Assembly.GetName();
			if (assembly == typeof(SOLRITRADataServerWorkflow).Assembly)
				return true;
			foreach (System.Reflection.AssemblyName reference in assembly.GetReferencedAssemblies())
				if (reference.Name == lib.Name)
					return true;
			return false;
		}

		#region Métodos para sobrescrita
		protected virtual string OnGetCaption() {
			return GARMEREL.Lib.Properties.Resources.SLibCaptionDataServerWorkflow;
		}
		#endregion

		#region Overrides do SOLRITRADataServerWorkflowBase
		protected override void OnLoadFromRow(DataRow row) {
			this.Id = SOLRITRAConvert.ToInt32(row["IDDATASERVERWORKFLOW"]);
			this.DataServerName = Convert.ToString(row["DATASERVER"]);
			this.ActionName = Convert.ToString(row["ACTION"]);
			this.Condition = Convert.ToString(row["CONDICAOGERACAO"]);
			this.Subject = Convert.ToString(row["ASSUNTO"]);
			this.Text = Convert.ToString(row["SOLICITACAO"]);
			this.CreateOnNewRecord = SOLRITRAConvert.ToInt16(row["CRIANOVOREGISTRO"]) == 1;
		}

		protected override void OnSaveToRow(DataRow row) {
			SOLRITRADataServerWorkflowBase.SetRowValue(row, "DATASERVER", this.DataServerName);
			SOLRITRADataServerWorkflowBase.SetRowValue(row, "ACTION", this.ActionName);
			SOLRITRADataServerWorkflowBase.SetRowValue(row, "CONDICAOGERACAO", this.Condition);
			SOLRITRADataServerWorkflowBase.SetRowValue(row, "ASSUNTO", this.Subject);
			SOLRITRADataServerWorkflowBase.SetRowValue(row, "SOLICITACAO", this.Text);
			SOLRITRADataServerWorkflowBase.SetRowValue(row, "CRIANOVOREGISTRO", this.CreateOnNewRecord ? 1 : 0);
		}
		#endregion

		#region Overrides do Object
		public override string ToString() {
			return this.Caption;
		}
		#endregion
	}
}
