/*
 * Serializable bundle of the inputs for one lookup read: a data server name, the result fields,
 * filter values, an owner object and a validating flag. The constructor fills every member, and
 * each property is a plain pass-through to its backing field with no checks, so null arrays or
 * names are kept exactly as given.
 */
using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
	[DataContract(Namespace = "http://www.valrelin.com/")]
	[Serializable]
	public class ReadLookupValuesAssyncItem
	{
		private string[] _resultFields;
		private object[] _filter;
		private object _ownerData;
		private bool _isValidating;
		private string _dataServerName = null;				

		/// <summary>
		/// This is the only constructor, so callers must supply all five values to create an item
		/// in code.
		/// </summary>
		public ReadLookupValuesAssyncItem(string dataServerName, string[] resultFields, object[] filter, object ownerData, bool isValidating)
		{
			this.DataServerName = dataServerName;
			this.ResultFields = resultFields;
			this.Filter = filter;
			this.OwnerData = ownerData;
			this.IsValidating = isValidating;
		}

		[DataMember()]
		public string DataServerName
		{
			get
			{
				return _dataServerName;
			}

			set
			{
				_dataServerName = value;
			}
		}

		[DataMember()]
		public string[] ResultFields
		{
			get
			{
				return _resultFields;
			}

			set
			{
				_resultFields = value;
			}
		}

		[DataMember()]
		public object[] Filter
		{
			get
			{
				return _filter;
			}

			set
			{
				_filter = value;
			}
		}

		[DataMember()]
		public object OwnerData
		{
			get
			{
				return _ownerData;
			}

			set
			{
				_ownerData = value;
			}
		}

		[DataMember()]
		public bool IsValidating
		{
			get
			{
				return _isValidating;
			}

			set
			{
				_isValidating = value;
			}
		}
	}
}
