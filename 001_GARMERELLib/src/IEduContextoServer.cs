/*
 * Service contract, derived from IRMSServer, that reads contexts for a system and user as a
 * DataTable and reorders a list of them. It also saves one context built from nullable codFilial,
 * codTipoCurso and codUnidade values together with favorito and favoritoOrdem.
 */
using System.Data;
using System.ServiceModel;
using System.Web.Services;
using System.Collections.Generic;

namespace GARMEREL.Lib
{
	[ServiceContract(Namespace = "http://www.valrelin.example/RM/")]
	public interface IEduContextoServer : IRMSServer
	{
		[OperationContract]
		DataTable GetContextos(string codSistema, string codUsuario);
		[OperationContract]
		void GravaContexto(int codColigada, int? id, string codSistema, string codUsuario, int? codFilial, int? codTipoCurso, int? codUnidade, int favorito, int? favoritoOrdem);
		/// <summary>
		/// Takes the same arguments as GravaContexto but returns an int.
		/// </summary>
		[OperationContract]
		int GravaFavorito(int codColigada, int? id, string codSistema, string codUsuario, int? codFilial, int? codTipoCurso, int? codUnidade, int favorito, int? favoritoOrdem);
		[OperationContract]
		void AtualizaOrdemContextos(List<object[]> lstContextos);
	}
}
