/*
 * Gives handlers that run before a single-record GET the requested id and the query; both are set
 * only through the constructor and exposed read-only.
 */
using System;

using GARMEREL.Lib;
using GARMEREL.Lib.Api;

namespace GARMEREL.Lib.Server
{
  /// <summary>
  /// Evento disparado antes da consulta de um registro.
  /// </summary>
  public class DoGetPreArgs : EventArgs
  {
    private string _id;
    private SOLRITRAApiQuery _query;

    public DoGetPreArgs(string id, SOLRITRAApiQuery query)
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
