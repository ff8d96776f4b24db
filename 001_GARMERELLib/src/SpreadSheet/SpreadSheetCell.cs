/*
 * Models spreadsheet cells: a row/column position plus a SpreadSheetCellData holding formatting
 * and a value, all serializable via DataContract. Cells sort row-major through CompareTo, and
 * FormatEqual compares only their formatting. Every SpreadSheetCellData setter raises Changed only
 * when the stored value actually differs. Value changes first reclassify the content as numeric,
 * date or none, and DisplayString then formats by that type. AssignTo and Clone copy everything
 * through the public setters, so the target raises its own Changed events.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel;
using GARMEREL.Lib.Utils;

namespace GARMEREL.Lib.SpreadSheet
{
  [Serializable()]
  [DataContract(Namespace="http://www.valrelin.com/")]
  public class SpreadSheetCell : IComparable
  {
    private int _rowIndex = 0;
    [DataMember()]
    public int RowIndex
    {
      get { return _rowIndex; }
      set { _rowIndex = value; }
    }

    private int _columnIndex = 0;
    [DataMember()]
    public int ColumnIndex
    {
      get { return _columnIndex; }
      set { _columnIndex = value; }
    }

    private SpreadSheetCellData _data = null;
    [DataMember()]
    public SpreadSheetCellData Data
    {
      get { return _data; }
      set { _data = value; }
    }

    /// <summary>
    /// Compares formatting only; Value and Orientation are left out. Two cells without data count
    /// as equal, and one with data against one without does not. The argument itself must not be
    /// null.
    /// </summary>
    public bool FormatEqual(SpreadSheetCell cell)
    {
      if (_data == null && cell._data == null)
        return true;
      else if (_data == null || cell._data == null)
        return false;
      else
        return 
          Data.BackColor == cell.Data.BackColor &&
          Data.Border == cell.Data.Border &&
          Data.FontBold == cell.Data.FontBold &&
          Data.FontItalic == cell.Data.FontItalic &&
          Data.FontName == cell.Data.FontName &&
          Data.FontSize == cell.Data.FontSize &&
          Data.FontUnderline == cell.Data.FontUnderline &&
          Data.ForeColor == cell.Data.ForeColor &&
          Data.Format == cell.Data.Format &&
          Data.HorizontalAlign == cell.Data.HorizontalAlign &&
          Data.Ident == cell.Data.Ident &&
          Data.VerticalAlign == cell.Data.VerticalAlign &&
          Data.WordWrap == cell.Data.WordWrap;
    }

    /// <summary>
    /// Orders cells row-major: row first, then column. For example, (2,5) before (3,0) gives -1,
    /// and (2,5) against (2,1) gives 1. The argument must be a SpreadSheetCell, or the cast fails.
    /// </summary>
    public int CompareTo(object obj)
    {
      SpreadSheetCell cell = (SpreadSheetCell)obj;
      if (RowIndex > cell.RowIndex)
        return 1;
      else if (RowIndex < cell.RowIndex)
        return -1;
      else
      {
        if (ColumnIndex == cell.ColumnIndex)
          return 0;
        else if (ColumnIndex > cell.ColumnIndex)
          return 1;
        else return -1;
      }
    }
  }

  [Serializable()]
  [DataContract(Namespace="http://www.valrelin.com/", IsReference = true)]
  public class SpreadSheetCellData
  {
    [DataMember]
    public const string DefaultFontName = "Calibri";
    [DataMember]
    public const float DefaultFontSize = 11;

    /// <summary>
    /// Each property below follows the same rule: the setter stores the new value and raises
    /// Changed only if it differs from the current one, so assigning the same value is silent.
    /// </summary>
    string _fontName = DefaultFontName;
    [DefaultValue(DefaultFontName)]
    [DataMember]
    public string FontName
    {
      get { return _fontName; }
      set 
      {
        if (string.Compare(_fontName, value) != 0)
        {
          _fontName = value;
          OnChanged();
        }
      }
    }

    float _fontSize = DefaultFontSize;
    [DefaultValue(DefaultFontSize)]
    [DataMember]
    public float FontSize
    {
      get { return _fontSize; }
      set 
      {
        if (_fontSize != value)
        {
          _fontSize = value;
          OnChanged();
        }
      }
    }

    bool _fontBold = false;
    [DefaultValue(false)]
    [DataMember]
    public bool FontBold
    {
      get { return _fontBold; }
      set 
      {
        if (_fontBold != value)
        {
          _fontBold = value;
          OnChanged();
        }
      }
    }

    bool _fontItalic = false;
    [DefaultValue(false)]
    [DataMember()]
    public bool FontItalic
    {
      get { return _fontItalic; }
      set 
      {
        if (_fontItalic != value)
        {
          _fontItalic = value;
          OnChanged();
        }
      }
    }

    bool _fontUnderline = false;
    [DefaultValue(false)]
    [DataMember()]
    public bool FontUnderline
    {
      get { return _fontUnderline; }
      set 
      {
        if (_fontUnderline != value)
        {
          _fontUnderline = value;
          OnChanged();
        }
      }
    }

    SpreadSheetCellHorzAlign _horizontalAlign = SpreadSheetCellHorzAlign.None;
    [DefaultValue(SpreadSheetCellHorzAlign.None)]
    [DataMember()]
    public SpreadSheetCellHorzAlign HorizontalAlign
    {
      get { return _horizontalAlign; }
      set 
      {
        if (_horizontalAlign != value)
        {
          _horizontalAlign = value;
          // Centering clears the indent. This can raise Changed twice: once from Ident, when it
          // was nonzero, and once for the alignment itself.
          if (_horizontalAlign == SpreadSheetCellHorzAlign.Center)
            Ident = 0;
          OnChanged();
        }
      }
    }

    SpreadSheetCellVertAlign _verticalAlign = SpreadSheetCellVertAlign.None;
    [DefaultValue(SpreadSheetCellVertAlign.None)]
    [DataMember()]
    public SpreadSheetCellVertAlign VerticalAlign
    {
      get { return _verticalAlign; }
      set 
      {
        if (_verticalAlign != value)
        {
          _verticalAlign = value;
          OnChanged();
        }
      }
    }

    int _ident = 0;
    [DefaultValue(0)]
    [DataMember()]
    public int Ident
    {
      get { return _ident; }
      set 
      {
        // While the cell is centered, any indent is forced to 0. Negative values are ignored and
        // keep the previous indent, e.g. setting -2 leaves an indent of 3 unchanged.
        if (HorizontalAlign == SpreadSheetCellHorzAlign.Center)
          value = 0;
        if (_ident != value && value >= 0)
        {
          _ident = value;
          OnChanged();
        }
      }
    }

    bool _wordWrap = false;
    [DefaultValue(false)]
    [DataMember()]
    public bool WordWrap
    {
      get { return _wordWrap; }
      set 
      {
        if (_wordWrap != value)
        {
          _wordWrap = value;
          OnChanged();
        }
      }
    }

    /// <summary>
    /// A null colour means no colour has been set; the same holds for ForeColor and Orientation.
    /// </summary>
    int? _backColor = null;
    [DefaultValue(null)]
    [DataMember()]
    public int? BackColor
    {
      get { return _backColor; }
      set 
      {
        if (_backColor != value)
        {
          _backColor = value;
          OnChanged();
        }
      }
    }

    int? _foreColor = null;
    [DefaultValue(null)]
    [DataMember()]
    public int? ForeColor
    {
      get { return _foreColor; }
      set 
      {
        if (_foreColor != value)
        {
          _foreColor = value;
          OnChanged();
        }
      }
    }

    int? _orientation = null;
    [DefaultValue(null)]
    [DataMember()]
    public int? Orientation
    {
      get { return _orientation; }
      set 
      {
        if (_orientation != value)
        {
          _orientation = value;
          OnChanged();
        }
      }
    }

    string _format = "";
    [DataMember()]
    public string Format
    {
      get { return _format; }
      set 
      {
        if (string.Compare(_format, value) != 0)
        {
          _format = value;
          OnChanged();
        }
      }
    }

    SpreadSheetCellBorder _border = SpreadSheetCellBorder.None;
    [DataMember()]
    public SpreadSheetCellBorder Border
    {
      get { return _border; }
      set 
      {
        if (_border != value)
        {
          _border = value;
          OnChanged();
        }
      }
    }

    SpreadSheetCellValue _value = null;
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [DataMember()]
    public SpreadSheetCellValue Value
    {
      // Created on first read and subscribed to OnValueChanged, so the getter never returns null
      // and value edits always reach the type classification.
      get
      {
        if (_value == null)
        {
          _value = new SpreadSheetCellValue();
          _value.ValueChanged += new EventHandler(OnValueChanged);
        }
        return _value;
      }
      set
      {
        // This object's own instance is kept: the incoming value is handed to AssignTo with the
        // current instance rather than stored. Null detaches the handler and drops the instance,
        // so the next read creates a fresh one.
        if (value != null)
          value.AssignTo(Value);
        else
        {
          if (_value != null)
            _value.ValueChanged -= new EventHandler(OnValueChanged);
          _value = null;
        }
      }
    }

    /// <summary>
    /// Classifies the value's text with current-culture parsing. Empty text becomes None, text that
    /// parses as a decimal becomes Numeric, text that parses as a date becomes Date, and anything
    /// else, e.g. "abc", becomes None. The number test runs first, so text that is both reads as
    /// Numeric.
    /// </summary>
    private void OnValueChanged(object sender, EventArgs e)
    {
      object val = Value.Value;
      if (String.IsNullOrEmpty(Convert.ToString(val)))
        _valueType = SpreadSheetCellValueType.None;
      else
      {
        decimal dec;
        if (decimal.TryParse(Convert.ToString(val), out dec))
          _valueType = SpreadSheetCellValueType.Numeric;
        else
        {
          DateTime dt;
          if (DateTime.TryParse(Convert.ToString(val), out dt))
            _valueType = SpreadSheetCellValueType.Date;
          else
            _valueType = SpreadSheetCellValueType.None;
        }
      }

      OnChanged();
    }

    /// <summary>
    /// Serialized through the field because ValueType has no setter; it is only changed by
    /// OnValueChanged.
    /// </summary>
    [DataMember()]
    SpreadSheetCellValueType _valueType = SpreadSheetCellValueType.None;
    [DefaultValue(SpreadSheetCellValueType.None)]
    public SpreadSheetCellValueType ValueType
    {
      get { return _valueType; }
    }

    [DataMember()]
    public string EditString
    {
      get { return Convert.ToString(Value.Value); }
      set { Value.Value = value; }
    }

    [DataMember()]
    public string DisplayString
    {
      get
      {
        // The format is applied only when both the converted format and the display text are
        // non-empty. The stored Value, not DisplayValue, is what gets formatted: as a date or as a
        // double. Numeric formats containing "?/" go through FormatFraction. For any other type,
        // the display text is returned unchanged.
        string convertedFormat = SpreadSheetUtils.ConvertToNativeFormat(Format);
        string result = Convert.ToString(Value.DisplayValue);
        if (!String.IsNullOrEmpty(convertedFormat) && !String.IsNullOrEmpty(result))
        {
          double val;
          switch (ValueType)
          {
            case SpreadSheetCellValueType.Date:
              result = Convert.ToDateTime(Value.Value).ToString(convertedFormat);
              break;

            case SpreadSheetCellValueType.Numeric:
              val = Convert.ToDouble(Value.Value);

              if (!convertedFormat.Contains("?/"))
                result = val.ToString(convertedFormat);
              else
                result = SpreadSheetUtils.FormatFraction(val, convertedFormat);
              break;
          }
        }
        return result;
      }
      // Stores the raw text without applying Format.
      set { Value.DisplayValue = value; }
    }

    [DataMember()]
    public bool ReadOnly
    {
      get
      {
        // Cells whose value comes from a binding are read-only.
        return (Value.Mode == SpreadSheetCellValueMode.Binding);
      }
      set
      { }
    }

    public event EventHandler Changed;

    private void OnChanged()
    {
      if (Changed != null)
        Changed(this, EventArgs.Empty);
    }

    /// <summary>
    /// Goes through the target's setters, so the target raises Changed once per property that
    /// differs. HorizontalAlign is assigned before Ident, so a centered source leaves the target
    /// with an indent of 0.
    /// </summary>
    public void AssignTo(SpreadSheetCellData data)
    {
      data.BackColor = BackColor;
      data.Border = Border;
      data.FontBold = FontBold;
      data.FontItalic = FontItalic;
      data.FontName = FontName;
      data.FontSize = FontSize;
      data.FontUnderline = FontUnderline;
      data.ForeColor = ForeColor;
      data.Orientation = Orientation;
      data.Format = Format;
      data.HorizontalAlign = HorizontalAlign;
      data.Ident = Ident;
      data.VerticalAlign = VerticalAlign;
      data.WordWrap = WordWrap;
      data.Value = Value;
    }

    /// <summary>
    /// The copy starts from default values and gets no Changed subscribers, since AssignTo never
    /// touches the event.
    /// </summary>
    public SpreadSheetCellData Clone()
    {
      SpreadSheetCellData result = new SpreadSheetCellData();
      AssignTo(result);
      return result;
    }
  }
}
