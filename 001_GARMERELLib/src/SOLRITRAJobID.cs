/*
 * Identifies a job by ID and ExecID, both -1 when not given, and can hold child job IDs in a list.
 * Two instances count as equal only when both numbers match; the priority flag, the isolation flag
 * and the children play no part.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel;


namespace GARMEREL.Lib
{
	[DataContract(Namespace = "http://www.valrelin.com/")]
	[Serializable]
	public class SOLRITRAJobID : IComparable
	{
		public SOLRITRAJobID(int id, int execID, bool isPriorityJob) :
			this(id, execID)
		{
			IsPriorityJob = isPriorityJob;
		}

		private int _id = -1;
		private int _execID = -1;		

		public SOLRITRAJobID(int id, int execID)
		{
			_id = id;
			_execID = execID;
			Children = new List<SOLRITRAJobID>() ;
		}

		public SOLRITRAJobID(int id) :
			this(id, -1)
		{
			
		}

		public SOLRITRAJobID() :
			this(-1, -1)
		{
		}

		[DataMember(), DefaultValue(-1)]
		public int ID
		{
			get { return _id; }
			set { _id = value; }
		}

		[DataMember(), DefaultValue(-1)]
		public int ExecID
		{
			get { return _execID; }
			set { _execID = value; }
		}

		/// <summary>
		/// With no DataMember, IsolateJob is left out of data-contract serialization.
		/// </summary>
		public bool IsolateJob { get; set; }

		[DataMember(), DefaultValue(false)]
		public bool IsPriorityJob { get; set; }

		public bool HasChildren
		{
			get { return Children != null && Children.Count > 0; }
		}

		public bool Equals(SOLRITRAJobID jobID)
		{
			return ((IComparable)this).CompareTo(jobID) == 0;
		}

		[DataMember()]
		public List<SOLRITRAJobID> Children { get; set; }

		#region IComparable Members

		/// <summary>
		/// Returns 0 for matching ID and ExecID and -1 for anything else, including null and
		/// non-job objects, so it gives no ordering and serves only as an equality test.
		/// </summary>
		int IComparable.CompareTo(object obj)
		{
			if (!(obj is SOLRITRAJobID))
				return -1;

			if (((SOLRITRAJobID)obj).ID == this.ID && ((SOLRITRAJobID)obj).ExecID == this.ExecID)
				return 0;
			else
				return -1;
		}

		#endregion
	}
}
