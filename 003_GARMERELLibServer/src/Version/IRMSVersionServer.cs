using System.ServiceModel;

namespace GARMEREL.Lib.Server.Version
{
	/// <summary>
	/// Servidor da versão do GARMEREL gravada no banco de dados (GPARAMS.VERSAOBASE).
	/// </summary>
	[ServiceContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
	public interface IRMSVersionServer : IRMSDataServer
	{
		/// <summary>
		/// Versão da base de dados, gravada pelos scripts em GPARAMS.VERSAOBASE.
		/// </summary>
		[OperationContract]
		string GetRMVersionFromDB();
	}
}
