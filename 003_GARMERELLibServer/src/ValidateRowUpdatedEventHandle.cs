namespace GARMEREL.Lib.Server
{
  /// <summary>
  /// Manipulador de eventos de ValidateRowUpdated.
  /// </summary>
  /// <param name="sender">Quem executou o evento.</param>
  /// <param name="args">Argumentos do evento.</param>
  public delegate void ValidateRowUpdatedEventHandle(object sender, ValidateRowUpdatedArgs args);
}
