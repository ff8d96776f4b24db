/*
 * Event arguments that carry a SOLRITRAWorkflowTrigger array, which starts empty rather than null.
 */
using System;

namespace GARMEREL.Lib
{
	public class  DoGetTriggersWorkflowArgs : EventArgs
	{
		public DoGetTriggersWorkflowArgs()
		{

		}

		private SOLRITRAWorkflowTrigger[] _Triggers = new SOLRITRAWorkflowTrigger[0];

		public SOLRITRAWorkflowTrigger[] Triggers
		{
			get { return _Triggers; }
			set { _Triggers = value; }
		}
	}
}
