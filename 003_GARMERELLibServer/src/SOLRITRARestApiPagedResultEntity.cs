/*
 * Holds one page of a REST API result list with a flag that tells whether more pages follow.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Server
{
  [Serializable]
  [DataContract(Name = "pagedresult", Namespace = "http://www.valrelin.com.br/RM/")]
  public class SOLRITRARestApiPagedResultEntity<T> where T : class
  {

    [DataMember(Name = "hasNext", Order = 1)]
    public bool HasNext { get; set; }

    [DataMember(Name = "items", Order = 2)]
    public IList<T> Items { get; set; }
    /// <summary>
    /// These two properties have no DataMember, so data contract serialization writes only hasNext
    /// and items.
    /// </summary>
    public SOLRITRARestApiErrorEntity Message { get; set; }
    public HttpStatusCode StatusCode { get; set; }

  }
}
