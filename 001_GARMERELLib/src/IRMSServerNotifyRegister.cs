/*
 * WCF contract through which a server is told when it is registered or unregistered.
 */
using System;
using System.ServiceModel;

namespace GARMEREL.Lib
{
	[ServiceContract(Namespace="http://www.valrelin.com/")]
	public interface IRMSServerNotifyRegister : IRMSServer, IDisposable
	{
		[System.Web.Services.WebMethod]
		[OperationContract]
		void NotifyRegister();
		[System.Web.Services.WebMethod]
		[OperationContract]
		void NotifyUnregister();
	}
}
