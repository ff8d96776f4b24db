/*
 * Identifies a dependency by a provider name and a key of any values, and compares two of them by
 * content.
 */
using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
	[DataContract(Namespace = "http://www.valrelin.com/", IsReference = true)]
	[Serializable]
	public class SOLRITRAActivityDependency
	{
		public SOLRITRAActivityDependency(string providerName, params object[] key)
		{
			this.ProviderName = providerName;
			this.Key = key;
		}

		[DataMember()]
		public string ProviderName { get; set; }

		[DataMember()]
		public object[] Key { get; set; }		

		/// <summary>
		/// Names must match under String.Compare, which is case-sensitive; keys match when both are
		/// null, or when they have equal length and each pair has equal Convert.ToString text, so 5
		/// and "5" count as equal. A null argument throws, and object.Equals is not overridden, so
		/// default collection equality does not call this.
		/// </summary>
		public bool Equals(SOLRITRAActivityDependency dependency)
		{
			if (string.Compare(ProviderName, dependency.ProviderName) != 0)
				return false;

			if ((this.Key == null && dependency.Key == null))
				return true;

			if (Key == null || dependency.Key == null)
				return false;

			if (Key.Length != dependency.Key.Length)
				return false;

			for (int i = 0; i < this.Key.Length; i++)
			{
				if (string.Compare(Convert.ToString(this.Key[i]), Convert.ToString(dependency.Key[i])) != 0)
					return false;
			}

			return true;
		}
	}
}
