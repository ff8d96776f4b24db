using System;

namespace GARMEREL.Lib.Server
{
  /// <summary>
  /// Argumentos do evento DoSaveSubscriber.
  /// </summary>
  public class DoSaveSubscriberArgs<TContext> : EventArgs
  {
    /// <summary>
    /// Contexto do evento.
    /// </summary>
    public TContext Context { get; set; }
  }
}
