/*
 * Carries the settings of one table column to the client as JSON and is the element type of
 * SOLRITRAProfileTableInfo.Columns. Apart from ColumnName, every property is typed object, so each
 * can hold null, a boolean, a number, a string or a nested structure. The JSON type emitted for a
 * property follows the runtime value it holds. The class has only auto-properties, with no
 * validation or default values.
 */
using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
	/// <summary>
	/// Informações das nas colunas que são enviadas ao client no formato JSON
	/// </summary>
	[DataContract(Namespace = "http://www.valrelin.com/")]
	[Serializable()]
	public sealed class SOLRITRAProfileColumnInfo
	{
		/// <summary>
		/// No DataMember sets a Name, so both DataContractSerializer and Json.NET, which honours
		/// DataContract, write each member under its property name; renaming a property here
		/// changes the names clients receive. Without Order, DataContractSerializer writes the
		/// members in alphabetical order.
		/// </summary>
		[DataMember]
		public string ColumnName { set; get; }

		/// <summary>
		/// Because this flag and the ones after it are typed object, each starts as null until a
		/// caller sets it, and null stays distinct from false.
		/// </summary>
		[DataMember]
		public object AllowDBNull { set; get; }

		[DataMember]
		public object AllowCopyPaste { set; get; }

		[DataMember]
		public object AllowInsert { set; get; }

		[DataMember]
		public object AllowEdit { set; get; }

		[DataMember]
		public object AllowFilter { set; get; }

		[DataMember]
		public object Caption { set; get; }

		[DataMember]
		public object ControlCaption { set; get; }

		[DataMember]
		public object ReadOnly { set; get; }

		[DataMember]
		public object Visible { set; get; }

		[DataMember]
		public object UserVisible { set; get; }

		[DataMember]
		public object ControlVisible { set; get; }

		[DataMember]
		public object UserRequired { set; get; }

		[DataMember]
		public object SecReadOnly { set; get; }

		[DataMember]
		public object SecVisible { set; get; }

		[DataMember]
		public object SecField { set; get; }

		[DataMember]
		public object Origin { set; get; }

		/// <summary>
		/// DisplayIndex, DisplayWidth and MaxLength are typed object as well, so nothing here
		/// requires a number; any range check has to happen where they are filled or read.
		/// </summary>
		[DataMember]
		public object DisplayIndex { set; get; }

		[DataMember]
		public object DisplayWidth { set; get; }

		[DataMember]
		public object MaxLength { set; get; }

		[DataMember]
		public object DefaultValue { set; get; }

		[DataMember]
		public object EmptyText { set; get; }

		[DataMember]
		public object Mask { set; get; }

		[DataMember]
		public object Format { set; get; }

		[DataMember]
		public object DataFormat { set; get; }

		[DataMember]
		public object ControlType { set; get; }

		[DataMember]
		public object ListItems { set; get; }

		[DataMember]
		public object ListValues { set; get; }

		[DataMember]
		public object LookupAction { set; get; }

		[DataMember]
		public object LookupKey { set; get; }

		[DataMember]
		public object LookupKeyField { set; get; }

		[DataMember]
		public object LookupDisplayField { set; get; }

		[DataMember]
		public object LookupResultFields { set; get; }

		[DataMember]
		public object ValueChecked { set; get; }

		[DataMember]
		public object ValueUnChecked { set; get; }

		[DataMember]
		public object ImageGroup { set; get; }

		[DataMember]
		public object HyperLinkFormatedUrl { set; get; }

		[DataMember]
		public object HyperLinkUrlFields { set; get; }

		[DataMember]
		public object HyperLinkFormatedText { set; get; }

		[DataMember]
		public object HyperLinkNewWindow { set; get; }

		[DataMember]
		public object DownloadController { set; get; }

		[DataMember]
		public object TypeTime { set; get; }

		[DataMember]
		public object LookupSearchField { set; get; }

		[DataMember]
		public object MasterViewMemoColumn { set; get; }

		[DataMember]
		public object CallLink { set; get; }

		[DataMember]
		public object LookupDesc { set; get; }

		[DataMember]
		public object AutoInc { set; get; }

		[DataMember]
		public object LookupDataField { set; get; }

		[DataMember]
		public object Alias { set; get; }

		[DataMember]
		public object InitiallyVisible { set; get; }

		[DataMember]
		public object SecTableOrigin { set; get; }

		[DataMember]
		public object ConditionalFormat { set; get; }

		[DataMember]
		public object Fixed { set; get; }

		[DataMember]
		public object MultiLine { set; get; }

		[DataMember]
		public object CalculatedField { set; get; }

		[DataMember]
		public object ControlId { set; get; }

		[DataMember]
		public object ControlParentId { set; get; }

		[DataMember]
		public object ControlEvent { set; get; }

		[DataMember]
		public object ControlLabelLocation { set; get; }

		[DataMember]
		public object LookupFilter { set; get; }

		[DataMember]
		public object ControlDescription { set; get; }

		[DataMember]
		public object IsLookupDescription { set; get; }

		[DataMember]
		public object RemoveLiteralMaskCharactersOnSave { set; get; }

		[DataMember]
		public object LookupDataServer { set; get; }

		/// <summary>
		/// A member added after this one becomes part of the contract in the same way, under its
		/// own property name.
		/// </summary>
		[DataMember]
		public object HtmlFieldId { set; get; }
	}
}
