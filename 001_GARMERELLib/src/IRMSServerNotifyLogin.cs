/*
 * WCF contract through which a server is told of a user login and receives that user's principal.
 */
using System;
using System.ServiceModel;

namespace GARMEREL.Lib
{
	[ServiceContract(Namespace="http://www.valrelin.com/")]
	public interface IRMSServerNotifyLogin : IRMSServer, IDisposable
	{
		[System.Web.Services.WebMethod]
		[OperationContract]
		void NotifyLogin(CorporePrincipal principal);
	}
}
