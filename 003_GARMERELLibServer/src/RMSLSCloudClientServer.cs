using VALRELIN.Licence.LSCloud;

namespace GARMEREL.Lib.Server
{
	/// <summary>
	/// Cria o cliente do License Server (VALRELIN.Licence.LSCloud) no endereço e porta informados (GPARAMS.LICENCESERVERADDRESS/PORT)
	/// para o servidor de licenças.
	/// </summary>
	[SOLRITRAServerInfo("", "")]
	public class RMSLSCloudClientServer : SOLRITRAServer, IRMSLSCloudClientServer
	{
		public ILSCloudClient GetLSClient(string serverIp, int serverPort, string clientIP, int clientPort, int MDIThreadId, int threadId,
			string usuario, byte[] credential)
		{
			return new LSCloudClientSocket(serverIp, serverPort, clientIP, clientPort, MDIThreadId, threadId, usuario, credential);
		}
	}
}
