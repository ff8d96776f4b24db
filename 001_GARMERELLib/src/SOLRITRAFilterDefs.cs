/*
 * Holds one filter definition: a field name, the kind of input control, and settings for masks,
 * formats, minimum length, lookups and fixed item lists, each a plain property over a private
 * field with a default. The owning list is fixed at construction and exposed read-only, while Tag
 * carries any extra object for the caller.
 */
using System;
using System.Web.Script.Serialization;
using System.Windows.Forms;

namespace GARMEREL.Lib
{
  public class SOLRITRAFilterDefs
  {
    /// <summary>
    /// Set only by the constructor and never changed afterward, so a definition stays tied to the
    /// list it was created with.
    /// </summary>
    private SOLRITRAFilterDefsList _owner = null;
    private string _fieldName = "";
    /// <summary>
    /// Defaults to a text box until a caller picks another type.
    /// </summary>
    private SOLRITRAFilterDefsType _inputType = SOLRITRAFilterDefsType.TextBox;
    private string _inputMask = "";
    private string _format = "";
    private int _minLength = 0;
    private string _lookupAction = "";
    private string _lookupDisplayField = "";
    private string _lookupKey = "";
    private string _lookupKeyField = "";
    /// <summary>
    /// Items and values are stored as two separate strings; nothing here checks that they line up.
    /// </summary>
    private string _listItems = "";
    private string _listValues = "";
    /// <summary>
    /// True by default; this class only stores the flag.
    /// </summary>
    private Boolean _allowChangeAction = true;

    public SOLRITRAFilterDefs(SOLRITRAFilterDefsList Owner)
    {
      _owner = Owner;
    }

    public SOLRITRAFilterDefsList Owner
    {
      get { return _owner; }
    }

    public string FieldName
    {
      get { return _fieldName; }
      set { _fieldName = value; }
    }

    public SOLRITRAFilterDefsType InputType
    {
      get { return _inputType; }
      set { _inputType = value; }
    }
    public string InputMask
    {
      get { return _inputMask; }
      set { _inputMask = value; }
    }

    public string Format
    {
      get { return _format; }
      set { _format = value; }
    }
    public int MinLength
    {
      get { return _minLength; }
      set { _minLength = value; }
    }

    public string LookupAction
    {
      get { return _lookupAction; }
      set { _lookupAction = value; }
    }

    public string LookupDisplayField
    {
      get { return _lookupDisplayField; }
      set { _lookupDisplayField = value; }
    }

    public string LookupKey
    {
      get { return _lookupKey; }
      set { _lookupKey = value; }
    }

    public string LookupKeyField
    {
      get { return _lookupKeyField; }
      set { _lookupKeyField = value; }
    }

    public string ListItems
    {
      get { return _listItems; }
      set { _listItems = value; }
    }

    public string ListValues
    {
      get { return _listValues; }
      set { _listValues = value; }
    }

    public Boolean AllowChangeAction
    {
      get { return _allowChangeAction; }
      set { _allowChangeAction = value; }
    }

    public object Tag { get; set; }
  }
}
