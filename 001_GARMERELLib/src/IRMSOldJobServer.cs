/*
 * Declares a one-operation WCF contract that inserts a scheduled job entry and returns an int
 * result.
 */
using System;
using System.CodeDom.Compiler;
using System.Web;
using System.Web.Services;
using System.Xml.Serialization;
using System.Web.Services.Protocols;
using System.ServiceModel;
namespace GARMEREL.Lib
{    
    using System.Xml.Serialization;
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://www.valrelin.com/")]
    public interface IRMSOldJobServer : IRMSServer, System.IDisposable {
        
        /// <summary>
        /// Takes the context, job id, a params string, an action code, a replace id and the time to
        /// schedule it for.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute()]
        int Insert(GARMEREL.Lib.SOLRITRAContext context, int JobId, string Params, int Action, int ReplaceId, System.DateTime ScheduleTime);
    }
}
