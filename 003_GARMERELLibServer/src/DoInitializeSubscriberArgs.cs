using System;

using GARMEREL.Lib;

namespace GARMEREL.Lib.Server
{
  /// <summary>
  /// Argumentos do evento DoInitializeSubscriber.
  /// </summary>
  public class DoInitializeSubscriberArgs : EventArgs
  {
    /// <summary>
    /// Contexto do evento.
    /// </summary>
    public SOLRITRAContext Context { get; set; }
  }
}
