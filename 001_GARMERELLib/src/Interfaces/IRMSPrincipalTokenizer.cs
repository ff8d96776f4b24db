/*
 * Defines a service contract that returns a principal packaged as a TokenJwt.
 */
using System.ServiceModel;

namespace GARMEREL.Lib.Interfaces
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSPrincipalTokenizer : IRMSServer
    {
        [OperationContract]
        TokenJwt GetPrincipalAsToken();
    }
}
