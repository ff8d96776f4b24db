/*
 * Declares a WCF service for per-user project contexts: reading them as a DataTable, saving one
 * context with its favorite flag, and reordering many at once.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.Data;

namespace GARMEREL.Lib.Projetos
{
    [ServiceContract(Namespace = "http://www.valrelin.com.br/RM/")]
    public interface IPrjContextoServer : IRMSServer
    {
        [OperationContract]
        void AtualizaOrdemContextos(List<object[]> lstContextos);

        [OperationContract]
        DataTable GetContextos(string codUsuario);

        /// <summary>
        /// favoritoOrdem is nullable, so a context can be saved without a favorite order.
        /// </summary>
        [OperationContract]
        void GravaContexto(int codColigada, int idPrj, string codUsuario, int favorito, int? favoritoOrdem);
    }
}
