namespace GARMEREL.Lib.Server
{
  /// <summary>
  /// Manipulador de eventos de SavingRow.
  /// </summary>
  /// <param name="sender">Quem executou o evento.</param>
  /// <param name="args">Argumentos do evento.</param>
  public delegate void SavingRowEventHandle(object sender, SavingRowArgs args);
}
