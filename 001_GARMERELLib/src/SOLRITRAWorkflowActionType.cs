using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
	/// <summary>
	/// Tipo de uma ação de workflow oferecida ao usuário (SOLRITRAWorkflowActionInfo).
	/// </summary>
	[DataContract(Namespace = "http://www.valrelin.com/")]
	[Serializable]
	public enum SOLRITRAWorkflowActionType
	{
		/// <summary>Ação executada sobre os registros selecionados.</summary>
		[EnumMember] Record = 0,
		/// <summary>Ação executada como processo, sem registro selecionado.</summary>
		[EnumMember] Process = 1
	}
}
