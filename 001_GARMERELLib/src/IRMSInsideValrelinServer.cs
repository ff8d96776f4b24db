/*
 * WCF contract that extends IRMSServer with one operation, IsInsideValrelin, returning a bool.
 */
using System.Security;
using System.ServiceModel;

namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = "http://www.valrelin.com.br/RM/")]
    public interface IRMSInsideValrelinServer : IRMSServer
    {
        [OperationContract]
        bool IsInsideValrelin();
    }
}
