using System;

namespace GARMEREL.Lib.Server
{
  /// <summary>
  /// Argumentos do evento DoCanExecuteContext.
  /// </summary>
  public class DoCanExecuteContextArgs<TContext> : EventArgs
  {
    /// <summary>
    /// Contexto do evento.
    /// </summary>
    public TContext Context { get; set; }
  }
}
