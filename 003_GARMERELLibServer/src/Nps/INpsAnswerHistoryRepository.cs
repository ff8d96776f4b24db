using System.ServiceModel;
using System.Threading.Tasks;

namespace GARMEREL.Lib.Server.Nps
{
    /// <summary>
    /// Histórico local das respostas de NPS (GNPSANSWERHISTORY).
    /// </summary>
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface INpsAnswerHistoryRepository : IRMSServer, global::Totvs.Snowden.Nps.INpsAnswerHistoryRepository
    {
        /// <summary>
        /// Grava uma resposta.
        /// </summary>
        Task Add(NpsAnswerHistory entity);
    }
}
