/*
 * Carries the id and record of a PUT to event handlers as read-only values; both are kept exactly
 * as passed to the constructor, null included.
 */
using System;

using GARMEREL.Lib;
using GARMEREL.Lib.Api;

namespace GARMEREL.Lib.Server
{
  /// <summary>
  /// Evento disparado antes do PUT.
  /// </summary>
  public class DoPutPreArgs : EventArgs
  {
    private string _id;
    private SOLRITRABaseDTO _record;

    public DoPutPreArgs(string id, SOLRITRABaseDTO record)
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
