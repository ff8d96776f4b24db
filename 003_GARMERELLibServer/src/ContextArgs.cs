using System;

using GARMEREL.Lib;

namespace GARMEREL.Lib.Server
{
  /// <summary>
  /// Base dos argumentos de eventos do servidor que carregam o contexto da chamada.
  /// </summary>
  public class ContextArgs : EventArgs
  {
    /// <summary>
    /// Contexto do evento.
    /// </summary>
    public SOLRITRAContext Context { get; set; }
  }
}
