using System;

namespace GARMEREL.Lib.Server
{
  /// <summary>
  /// Argumentos do evento DoCommitSubscriber.
  /// </summary>
  public class DoCommitSubscriberArgs<TContext> : EventArgs
  {
    /// <summary>
    /// Contexto do evento.
    /// </summary>
    public TContext Context { get; set; }
  }
}
