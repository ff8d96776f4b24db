/*
 * Contract, marked for both ASMX and WCF use, that builds RSS XML for a channel of a company and
 * user, and reports whether a channel allows anonymous access.
 */
using System;
using System.ServiceModel;
namespace GARMEREL.Lib
{
	/// <summary>
	/// Interface IRMSRSSFeederServer
	/// </summary>
	[System.Web.Services.WebServiceAttribute(Namespace="http://www.valrelin.com/")]
	[System.Web.Services.WebServiceBinding(Namespace="http://www.valrelin.com/", ConformsTo=System.Web.Services.WsiProfiles.BasicProfile1_1, EmitConformanceClaims=true)]
	[ServiceContract(Namespace="http://www.valrelin.com/")]
	public interface IRMSRSSFeederServer : IRMSServer, IDisposable
	{
		/// <summary>
		/// WCF needs unique operation names, so each overload gets its own; this one also returns
		/// the channel image bytes through an out parameter.
		/// </summary>
		[System.Web.Services.WebMethod]
		[OperationContract(Name="GetRSSXML1")]
		string GetRSSXML(int CodColigada, int IdCanal, string CodUsuario, string URLBase, out byte[] channelImageData);
	
		[System.Web.Services.WebMethod]
		[OperationContract(Name="GetRSSXML2")]
		string GetRSSXML(int CodColigada, int IdCanal, string CodUsuario, string URLBase);
	
		[System.Web.Services.WebMethod]
		[OperationContract]
		bool IsAnonymousAuthentication(int CodColigada, int IdCanal);
	}
}
