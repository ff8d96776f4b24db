using System;

namespace GARMEREL.Lib.Server
{
  /// <summary>
  /// Argumentos do evento DoLoadContext depois da carga: a lista de parâmetros e o contexto carregado.
  /// </summary>
  public class DoLoadContextArgs<TParamsList, TContext> : DoLoadContextArgs<TParamsList>
  {
    /// <summary>
    /// Contexto do evento.
    /// </summary>
    public TContext Context { get; set; }
  }
}
