/*
 * Contract for password recovery, marked for both ASMX and WCF use. One call sends a recovery
 * mail, given an e-mail address, the client IP, the machine name and a URL. The other call sets a
 * new password and takes its confirmation.
 */
using System;
using System.ServiceModel;
using System.Web.Services;

namespace GARMEREL.Lib
{
	[WebService(Namespace="http://www.valrelin.com/")]
	[WebServiceBinding(Namespace="http://www.valrelin.com/", ConformsTo=System.Web.Services.WsiProfiles.BasicProfile1_1, EmitConformanceClaims=true)]
	[ServiceContract(Namespace="http://www.valrelin.com/")]
	public interface IRMSRecoverPassBaseServer : IRMSServer, IDisposable
	{		
		[WebMethod]
		[OperationContract]
		void SendRecoverPassMail(SOLRITRAContext context, SOLRITRARecoverPassArgs RecoverPassArgs, string email, string IP, string NameMac, string url);
		[WebMethod]
		[OperationContract]
		void RecoverPassword(SOLRITRAContext context, SOLRITRARecoverPassArgs RecoverPassArgs, string newPassword, string confirmation);
	}
}
