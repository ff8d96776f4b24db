namespace GARMEREL.Lib.Server
{
  /// <summary>
  /// Manipulador de eventos de ValidateRow.
  /// </summary>
  /// <param name="sender">Quem executou o evento.</param>
  /// <param name="args">Argumentos do evento.</param>
  public delegate void ValidateRowEventHandle(object sender, ValidateRowArgs args);
}
