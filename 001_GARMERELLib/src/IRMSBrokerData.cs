/*
 * Disposable holder of broker data and its entries that loads from and saves to a named file.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Web.Services;

namespace GARMEREL.Lib
{
    public interface IRMSBrokerData:IDisposable
    {
        BrokerData Data { get; set; }
        ICollection<BrokerItem> Entries { get; }
        void Read(string fileName);
        void Save(string fileName);
    }
}
