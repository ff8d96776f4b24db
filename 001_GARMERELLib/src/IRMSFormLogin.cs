/*
 * A login form contract. Login takes a connection id, user name and password and returns a bool,
 * LoginServer holds an IRMSLoginServer, and Execute returns a bool. LoginServer is a property, so
 * it is not a WCF operation.
 */
using System.ServiceModel;

namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSFormLogin : IRMSForm
    {

        [OperationContract]
        bool Login(string connectionId, string userName, string password);

        IRMSLoginServer LoginServer { get; set; }

        [OperationContract]
        bool Execute();
    }
}
