using System;

namespace GARMEREL.Lib {
	/// <summary>
	/// Descreve um tipo de fluxo de trabalho de DataServer: o código gravado em
	/// GDATASERVERWORKFLOW.TIPO, o módulo de servidor que o trata e as classes de
	/// fluxo, etapa e instância.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class SOLRITRADataServerWorkflowAttribute : Attribute {
		/// <summary>
		/// Obtêm ou define o nome do tipo de fluxo.
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// Obtêm ou define o código do tipo de fluxo (GDATASERVERWORKFLOW.TIPO).
		/// </summary>
		public new int TypeId { get; set; }
		/// <summary>
		/// Obtêm ou define o nome do tipo do editor do fluxo.
		/// </summary>
		public string EditorTypeName { get; set; }
		/// <summary>
		/// Obtêm ou define o id do módulo de servidor (IRMSDataServerWorkflowModule) do fluxo.
		/// </summary>
		public string ServerModuleTypeName { get; set; }
		/// <summary>
		/// Obtêm ou define a classe do fluxo.
		/// </summary>
		public Type WorkflowType { get; set; }
		/// <summary>
		/// Obtêm ou define a classe das etapas do fluxo.
		/// </summary>
		public Type WorkflowStateType { get; set; }
		/// <summary>
		/// Obtêm ou define a classe das instâncias do fluxo.
		/// </summary>
		public Type WorkflowInstanceType { get; set; }

		#region Overrides do Object
		public override string ToString() {
			return this.Name;
		}
		#endregion
	}
}
