/*
 * Serializable record tying a trigger name, type and Priority to a workflow given by CodColigada,
 * IdWorkflow and WorkflowName; it has only the default constructor, and ToString returns
 * WorkflowName for display.
 */
using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
	[DataContract(Namespace = "http://www.valrelin.com/", IsReference = true)]
	[Serializable]
	public class SOLRITRAWorkflowActionTrigger
	{
		[DataMember()]
		public int CodColigada { get; set; }

		[DataMember()]
		public int IdWorkflow { get; set; }

		[DataMember()]
		public string WorkflowName { get; set; }

		[DataMember()]
		public string TriggerName { get; set; }

		[DataMember()]
		public int Priority { get; set; }

		[DataMember()]
		public SOLRITRAWorkflowTriggerType TriggerType { get; set; }

		public override string ToString()
		{
			return WorkflowName;
		}
	}
}
