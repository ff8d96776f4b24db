using System;

using GARMEREL.Lib;

namespace GARMEREL.Lib.Server
{
  /// <summary>
  /// Argumentos do evento DoLoadSubscriber.
  /// </summary>
  public class DoLoadSubscriberArgs : EventArgs
  {
    /// <summary>
    /// Contexto do evento.
    /// </summary>
    public SOLRITRAContext Context { get; set; }
  }
}
