using System.ServiceModel;
using System.Web.Services;

namespace GARMEREL.Lib.Server.TOTVSNews
{
	/// <summary>
	/// Servidor de notícias TOTVS: devolve a configuração das notícias publicada pela VALRELIN.
	/// </summary>
	[ServiceContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
	public interface IRMSTOTVSNewsServer : IRMSServer
	{
		[OperationContract]
		[WebMethod]
		TOTVSConfigNews Create();
	}
}
