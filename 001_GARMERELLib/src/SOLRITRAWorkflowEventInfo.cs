/*
 * Records which delegate and source code handle an event of a named workflow activity, and keeps
 * such records in a list type with lookups by activity. Every lookup matches names with
 * String.Compare, so matching is case-sensitive and two nulls count as equal.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
	[DataContract(Namespace = "http://www.valrelin.com/")]
	[System.Serializable]
	public class SOLRITRAWorkflowEventInfo
	{
		[DataMember()]
		public string ActivityName { get; set; }
		[DataMember()]
		public string EventName { get; set; }
		[DataMember()]
		public string DelegateName { get; set; }
		[DataMember()]
		public string DelegateType { get; set; }
		[DataMember()]
		public string SourceCode { get; set; }
		/// <summary>
		/// Having NonSerialized and no DataMember, EventAssigned is dropped by both serializers and
		/// reads false after a round trip.
		/// </summary>
		[NonSerialized()]
		public bool EventAssigned = false;
	}

	[System.Serializable]
	public class SOLRITRAWorkflowEventInfoList : List<SOLRITRAWorkflowEventInfo>
	{
		/// <summary>
		/// Returns a new list holding the same event objects in their original order; an unknown
		/// name gives an empty list.
		/// </summary>
		public SOLRITRAWorkflowEventInfoList GetEvents(string activityName)
		{
			SOLRITRAWorkflowEventInfoList list = new SOLRITRAWorkflowEventInfoList();
			foreach (SOLRITRAWorkflowEventInfo evtInfo in this)
				if (String.Compare(evtInfo.ActivityName, activityName) == 0)
					list.Add(evtInfo);
			return list;
		}

		public SOLRITRAWorkflowEventInfo FindEvent(string activityName, string eventName)
		{
			foreach (SOLRITRAWorkflowEventInfo evtInfo in this)
				if (String.Compare(evtInfo.ActivityName, activityName) == 0 && String.Compare(evtInfo.EventName, eventName) == 0)
					return evtInfo;
			// FindEvent gives the first record matching both names, or null when none does.
			return null;
		}

		public void RemoveActivity(string activityName)
		{
			// Walking backwards lets RemoveAt shift only items already checked, so no match is
			// skipped.
			for (int i = this.Count - 1; i >= 0; i--)
			{
				SOLRITRAWorkflowEventInfo evt = this[i];
				if (String.Compare(evt.ActivityName, activityName) == 0)
					this.RemoveAt(i);
			}
		}
	}
}
