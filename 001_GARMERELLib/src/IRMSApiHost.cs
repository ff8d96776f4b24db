/*
 * Disposable host with a settable port that can be started and stopped.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.ServiceModel;
using GARMEREL.Lib.ConfigOptions;

namespace GARMEREL.Lib
{
    public interface IRMSApiHost:IDisposable
    {
        int Port { get; set; }
        void Start();
        void Stop();
    }
}
