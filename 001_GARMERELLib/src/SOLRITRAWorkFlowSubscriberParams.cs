/*
 * Serializable parameter holder with one context subscriber, a list of them and a
 * CanExecuteContext flag. Context and Contexts start null and CanExecuteContext starts true; the
 * properties only pass values to and from their fields.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
	[DataContract(Namespace = "http://www.valrelin.com/")]	
	public class SOLRITRAWorkFlowSubscriberParams
	{
		[DataMember()]
		public ContextSubscriber Context
		{
			get { return _Context; }
			set { _Context = value; }
		}

		[DataMember()]
		public List<ContextSubscriber> Contexts
		{
			get { return _Contexts; }
			set { _Contexts = value; }
		}

		[DataMember()]
		public bool CanExecuteContext
		{
			get { return _CanExecuteContext; }
			set { _CanExecuteContext = value; }
		}

		private ContextSubscriber _Context = null;
		private List<ContextSubscriber> _Contexts = null;
		private bool _CanExecuteContext = true;
	}
}
