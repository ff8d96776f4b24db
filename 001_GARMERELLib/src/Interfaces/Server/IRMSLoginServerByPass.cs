/*
 * Defines an internal contract that logs a user in by alias and user name alone, with no password
 * parameter. Failure is reported through an out error code and message. Being internal, it is not
 * visible outside its assembly.
 */
using System.ComponentModel;
using System.ServiceModel;
using System.Web.Services;

namespace GARMEREL.Lib.Interfaces.Server
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    internal interface IRMSLoginServerByPass : IRMSServerAutoRegister
    {
        [OperationContract]
        [WebMethod]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        CorporePrincipal ExecuteByPass(string alias, string userName, out SOLRITRALoginErrorCode errorCode, out string errorMessage);
    }
}
