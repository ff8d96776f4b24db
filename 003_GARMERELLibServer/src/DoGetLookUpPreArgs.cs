using System;

using GARMEREL.Lib;
using GARMEREL.Lib.Api;

namespace GARMEREL.Lib.Server
{
  /// <summary>
  /// Evento disparado antes da consulta de lookup de um registro especifico.
  /// </summary>
  public class DoGetLookUpPreArgs : EventArgs
  {
    private string _id;
    private SOLRITRAApiQuery _query;

    public DoGetLookUpPreArgs(string id, SOLRITRAApiQuery query)
    {
      _id = id;
      _query = query;
    }

    public string Id
    {
      get
      {
        return _id;
      }
    }

    public SOLRITRAApiQuery query
    {
      get
      {
        return _query;
      }
    }
  }
}
