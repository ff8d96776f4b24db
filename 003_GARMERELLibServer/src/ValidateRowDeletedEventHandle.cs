namespace GARMEREL.Lib.Server
{
  /// <summary>
  /// Manipulador de eventos de ValidateRowDeleted.
  /// </summary>
  /// <param name="sender">Quem executou o evento.</param>
  /// <param name="args">Argumentos do evento.</param>
  public delegate void ValidateRowDeletedEventHandle(object sender, ValidateRowDeletedArgs args);
}
