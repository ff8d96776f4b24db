/*
 * Contract, marked for both ASMX and WCF use, for a server that can be started and stopped
 * remotely and that also takes part in automatic registration.
 */
using System;
using System.ServiceModel;
using System.Web.Services;

namespace GARMEREL.Lib
{
	[WebService(Namespace="http://www.valrelin.com/")]
	[WebServiceBinding(Namespace="http://www.valrelin.com/", ConformsTo=WsiProfiles.BasicProfile1_1, EmitConformanceClaims=true)]
	[ServiceContract(Namespace="http://www.valrelin.com/")]
	public interface IRMSServiceServer : IRMSServerAutoRegister, IRMSServer, IDisposable
	{
		[WebMethod]
		[OperationContract]
		void StartServer();
		[WebMethod]
		[OperationContract]
		void StopServer();
	}
}
