using System;

namespace GARMEREL.Lib.Server
{
  /// <summary>
  /// Base dos argumentos dos eventos de DELETE da API: o identificador do registro.
  /// </summary>
  public class SOLRITRAApiDeleteEventArgs : EventArgs
  {
    private string _id;

    public SOLRITRAApiDeleteEventArgs(string id)
    {
      _id = id;
    }

    public string Id
    {
      get
      {
        return _id;
      }
    }
  }
}
