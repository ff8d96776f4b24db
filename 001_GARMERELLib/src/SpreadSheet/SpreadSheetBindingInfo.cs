namespace GARMEREL.Lib.SpreadSheet
{
  /// <summary>
  /// Um nó da árvore de ligações de uma planilha: um DataSet, uma tabela (lista) ou uma coluna,
  /// com o nó pai e a ligação (<see cref="SpreadSheetBinding"/>) que o criou.
  /// </summary>
  public class SpreadSheetBindingInfo
  {
    public SpreadSheetBindingInfo(SpreadSheetBindingInfo parent, object bindingObject, string name, string caption)
    {
      Parent = parent;
      BindingObject = bindingObject;
      Name = name;
      Caption = caption;
    }

    public SpreadSheetBindingInfo Parent { get; private set; }

    public object BindingObject { get; private set; }

    public string Name { get; private set; }

    public string Caption { get; private set; }

    /// <summary>Indica se o nó é uma lista de linhas (tabela).</summary>
    public bool IsList { get; set; }

    public SpreadSheetBinding Manager { get; set; }
  }
}
