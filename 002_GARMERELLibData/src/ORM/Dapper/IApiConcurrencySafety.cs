using System;
using System.Linq;

namespace GARMEREL.Lib.Data.ORM.Dapper
{
    /// <summary>
    /// To prevent concurrency when updating data coming from Back-end as JSON, the data model exposes 
    /// its last modification date as a concurrency safety property.
    /// This approach is recomended when the API generates the JSON through a serealization process.
    /// </summary>
    public interface IApiConcurrencySafety
    {
        DateTime RECMODIFIEDON { get; set; }
    }
}
