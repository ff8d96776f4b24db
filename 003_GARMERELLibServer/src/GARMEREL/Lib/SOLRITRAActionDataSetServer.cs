/*
 * Gathers one DataSet from each data server named in the request and returns them in the order the
 * names are listed. For each name it creates a server through the broker, asks it for its DataSet
 * and disposes it before moving to the next name.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace GARMEREL.Lib
{
    [SOLRITRADisableWebService]
    [SOLRITRAServerInfo(typeof(GARMEREL.Lib.Server.Properties.Resources), "SLibDataSetsWithDataServersNames", "G")]
    [SOLRITRAServerSecurityInfo(typeof(GARMEREL.Lib.Properties.Resources), "SLibDataSetsWithDataServersNames", "G", 0)]
    [SOLRITRASecurityFilter]
    public class SOLRITRAActionDataSetServer : GARMEREL.Lib.Server.SOLRITRADataServer, IRMSActionDataSetServer, IRMSDataServer, IRMSServer, IDisposable
    {
        public List<DataSet> GetDataSets(DataSetParam param)
        {
            List<DataSet> dataSets = new List<DataSet>();
            DataSet dataSet;
            // A null param or a null name list yields an empty list, not an exception.
            if (param?.DataServerNames != null)
            {
                foreach (string dataServerName in param.DataServerNames)
                {
                    IRMSDataServer server = SOLRITRABroker.CreateServer<IRMSDataServer>(dataServerName);
                    // The finally disposes the server even when GetDataSet throws, but that
                    // exception leaves the method, so any sets already gathered are not returned.
                    try
                    {
                        server.GetDataSet(out dataSet);
                        dataSets.Add(dataSet);
                    }
                    finally
                    {
                        (server as IDisposable)?.Dispose();
                    }
                }
            }
            return dataSets;
        }
    }
}
