using System;

using GARMEREL.Lib;

namespace GARMEREL.Lib.Server
{
  /// <summary>
  /// Argumentos do evento DoPrepareSubscriber.
  /// </summary>
  public class DoPrepareSubscriberArgs : EventArgs
  {
    /// <summary>
    /// Contexto do evento.
    /// </summary>
    public SOLRITRAContext Context { get; set; }
  }
}
