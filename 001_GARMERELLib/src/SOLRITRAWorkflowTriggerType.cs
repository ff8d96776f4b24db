using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
	/// <summary>
	/// Momento em que um trigger de workflow (SOLRITRAWorkflowActionTrigger) é disparado
	/// em relação à operação do servidor (ex.: ApiPostPre / ApiPostPost).
	/// </summary>
	[DataContract(Namespace = "http://www.valrelin.com/")]
	[Serializable]
	public enum SOLRITRAWorkflowTriggerType
	{
		/// <summary>Antes da operação.</summary>
		[EnumMember] Pre = 0,
		/// <summary>Depois da operação.</summary>
		[EnumMember] Post = 1
	}
}
