/*
 * Base WCF contract that most server contracts here extend: reports whether the server implements
 * a given type and whether the service is active.
 */
using System;
using System.ServiceModel;

namespace GARMEREL.Lib
{
	[ServiceContract(Namespace="http://www.valrelin.com/")]
	public interface IRMSServer : IDisposable
	{
		[System.Web.Services.WebMethod]
		[OperationContract]
		bool Implements(Type type);
		[System.Web.Services.WebMethod]
		[OperationContract]
		bool CheckServiceActivity();
	}
}
