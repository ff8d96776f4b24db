/*
 * WCF contract exposing a single boolean initialized flag that callers can read and set.
 */
using System.ServiceModel;

namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSHostDesktopServer
    {
        [OperationContract]
        bool GetInitialized();

        [OperationContract]
        void SetInitialized(bool value);
    }
}
