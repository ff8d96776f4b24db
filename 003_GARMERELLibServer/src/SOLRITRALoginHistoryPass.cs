/*
 * Wraps a list of ListLastPass entries as one object. The constructor throws ArgumentNullException
 * for a null list but accepts an empty one.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Security.Policy;

namespace GARMEREL.Lib.Server
{
    public class SOLRITRALoginHistoryPass
    {
        public List<ListLastPass> listLastPass { get; set; }

        public SOLRITRALoginHistoryPass(List<ListLastPass> listLastPass)
        {
            this.listLastPass = listLastPass ?? throw new ArgumentNullException(nameof(listLastPass));
        }
    }
}
