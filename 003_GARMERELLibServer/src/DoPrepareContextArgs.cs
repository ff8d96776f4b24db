using System;

namespace GARMEREL.Lib.Server
{
  /// <summary>
  /// Argumentos do evento DoPrepareContext.
  /// </summary>
  public class DoPrepareContextArgs<TContext> : EventArgs
  {
    /// <summary>
    /// Contexto do evento.
    /// </summary>
    public TContext Context { get; set; }
  }
}
