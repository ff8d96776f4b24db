using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
	[DataContract(Namespace = "http://www.valrelin.com/", IsReference = true)]
	[Serializable]
	public class SOLRITRAWorkflowTrigger
	{
		public SOLRITRAWorkflowTrigger(string name, string caption) 
		{
			this.Name = name;
			this.Caption = caption;
		}

		[DataMember()]
		public string Name { get; set; }

		[DataMember()]
		public string Caption { get; set; }

		public override string ToString()
		{
			return Caption;
		}
	}
}
