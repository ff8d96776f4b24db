/*
 * Holds a configure-permission flag and a list of linked actions, each a name and key pair.
 * Actions is created on first read, so callers get a list to add to instead of null, and its
 * private setter keeps code outside this class from replacing it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
	[DataContract(Namespace = "http://www.valrelin.com/", IsReference = true)]
	[System.Serializable]
	public class SOLRITRALinkedActionsSettings
	{
		[DataMember()]
		public bool AllowConfigure { get; private set; } = false;

		private List<SOLRITRALinkedAction> _actions = null;

		public SOLRITRALinkedActionsSettings(bool allowConfigure)
		{
			this.AllowConfigure = allowConfigure;
		}

		[DataMember()]
		public List<SOLRITRALinkedAction> Actions
		{
			get
			{
				if (_actions == null)
					_actions = new List<SOLRITRALinkedAction>();

				return _actions;
			}

			private set { _actions = value; }
		}

		[DataContract(Namespace = "http://www.valrelin.com/", IsReference = true)]
		[System.Serializable]
		public class SOLRITRALinkedAction
		{
			[DataMember()]
			public string ActionName { get; set; }

			[DataMember()]
			public string ActionKey { get; set; }

			public override string ToString()
			{
				return ActionName;
			}

			/// <summary>
			/// The two strings are copied into a new instance, so setting the copy's properties
			/// leaves the original unchanged.
			/// </summary>
			public SOLRITRALinkedAction Clone()
			{
				SOLRITRALinkedAction action = new SOLRITRALinkedAction();

				action.ActionName = this.ActionName;
				action.ActionKey = this.ActionKey;				

				return action;
			}
		}
	}
}
