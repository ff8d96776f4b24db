using System;
using System.Collections.Generic;

namespace GARMEREL.Lib {
	/// <summary>
	/// Uma lista da etapas de um fluxo de trabalho.
	/// </summary>
	[Serializable]
	public class SOLRITRADataServerWorkflowStateList : List<SOLRITRADataServerWorkflowState> {
	}
}
