/*
 * Gives handlers that run before a PATCH the record id and the incoming DTO; both are set only in
 * the constructor, and the DTO is exposed as ViewModel.
 */
using System;

using GARMEREL.Lib;
using GARMEREL.Lib.Api;

namespace GARMEREL.Lib.Server
{
  /// <summary>
  /// Evento disparado antes do PATCH.
  /// </summary>
  public class DoPatchPreArgs : EventArgs
  {
    private string _id;
    private SOLRITRABaseDTO _record;

    public DoPatchPreArgs(string id, SOLRITRABaseDTO record)
    {
      _id = id;
      _record = record;
    }

    public string Id
    {
      get
      {
        return _id;
      }
    }

    public SOLRITRABaseDTO ViewModel
    {
      get
      {
        return _record;
      }
    }
  }
}
