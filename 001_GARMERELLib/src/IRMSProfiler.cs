/*
 * WCF contract to read, store and remove per-user profile data in a context; reads and removals
 * select by data code, while writes pass the profile object.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSProfiler : IRMSServer, IDisposable
    {
        [OperationContract]
        List<object> GetProfile(SOLRITRAContext context, string userId, string dataCode);
        [OperationContract]
        void SetProfile(SOLRITRAContext context, string userId, object profileData);
        [OperationContract]
        void RemoveProfile(SOLRITRAContext context, string userId, string dataCode);
    }
}
