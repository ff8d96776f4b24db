using System;

namespace GARMEREL.Lib.Server
{
  /// <summary>
  /// Argumentos do evento DoLoadContext antes da carga: a lista de parâmetros a carregar.
  /// </summary>
  public class DoLoadContextArgs<TParamsList> : EventArgs
  {
    /// <summary>
    /// Lista de parâmetros do contexto.
    /// </summary>
    public TParamsList ParamsList { get; set; }
  }
}
