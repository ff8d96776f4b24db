using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.SpreadSheet
{
  /// <summary>
  /// Valor de uma célula da planilha: o valor (ou fórmula, ou nome da coluna ligada, conforme <see cref="Mode"/>)
  /// e o valor exibido.
  /// </summary>
  [Serializable()]
  [DataContract(Namespace = "http://www.valrelin.com/")]
  public class SpreadSheetCellValue
  {
    private SpreadSheetCellValueMode _mode = SpreadSheetCellValueMode.None;
    [DefaultValue(SpreadSheetCellValueMode.None)]
    [DataMember]
    public SpreadSheetCellValueMode Mode
    {
      get { return _mode; }
      set
      {
        if (_mode != value)
        {
          _mode = value;
          OnValueChanged();
        }
      }
    }

    private object _value = null;
    [DataMember]
    public object Value
    {
      get { return _value; }
      set
      {
        if (!Equals(_value, value))
        {
          _value = value;
          OnValueChanged();
        }
      }
    }

    private object _displayValue = null;
    /// <summary>Valor exibido; sem um valor próprio, o próprio <see cref="Value"/>.</summary>
    [DataMember]
    public object DisplayValue
    {
      get { return _displayValue ?? _value; }
      set { _displayValue = value; }
    }

    [field: NonSerialized]
    public event EventHandler ValueChanged;

    private void OnValueChanged()
    {
      if (ValueChanged != null)
        ValueChanged(this, EventArgs.Empty);
    }

    public void AssignTo(SpreadSheetCellValue value)
    {
      value.Mode = Mode;
      value.Value = Value;
      value.DisplayValue = DisplayValue;
    }
  }
}
