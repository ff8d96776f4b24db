/*
 * Describes one workflow action by CodColigada, IdWorkflow, ActionType, WorkflowName, a Refresh
 * flag and an Order, all set through the constructor or the public setters; ToString returns
 * WorkflowName, so lists show that text.
 */
using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
	[DataContract(Namespace = "http://www.valrelin.com/", IsReference = true)]
	[Serializable]
	public class SOLRITRAWorkflowActionInfo
	{
		public SOLRITRAWorkflowActionInfo(int codColigada, int idWorkflow, SOLRITRAWorkflowActionType actionType, string workflowName, bool refresh, int order)
		{
			this.CodColigada = codColigada;
			this.IdWorkflow = idWorkflow;
			this.ActionType = actionType;
			this.WorkflowName = workflowName;
			this.Refresh = refresh;
			this.Order = order;
		}

		[DataMember()]
		public int CodColigada { get; set; }

		[DataMember()]
		public int IdWorkflow { get; set; }

		[DataMember()]
		public SOLRITRAWorkflowActionType ActionType { get; set; }

		[DataMember()]
		public string WorkflowName { get; set; }

		[DataMember()]
		public bool Refresh { get; set; }

		[DataMember()]
		public int Order { get; set; }

		public override string ToString()
		{
			return WorkflowName;
		}
	}
}
