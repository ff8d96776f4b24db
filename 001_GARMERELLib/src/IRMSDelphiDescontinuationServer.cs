/*
 * A contract with one operation, exposed both as a WCF operation and as a web method, which
 * returns a DelphiDescontinuationConfig object.
 */
using System.ServiceModel;
using System.Web.Services;

namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSDelphiDescontinuationServer : IRMSServer
    {
        [OperationContract]
        [WebMethod]
        DelphiDescontinuationConfig GetConfig();
    }
}
