using System;

namespace GARMEREL.Lib.Server
{
  /// <summary>
  /// Argumentos do evento DoSaveContext.
  /// </summary>
  public class DoSaveContextArgs<TContext> : EventArgs
  {
    /// <summary>
    /// Contexto do evento.
    /// </summary>
    public TContext Context { get; set; }
  }
}
