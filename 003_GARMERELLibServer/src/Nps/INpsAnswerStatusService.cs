using System;
using System.ServiceModel;
using System.Threading.Tasks;
using Totvs.Snowden.Nps;

namespace GARMEREL.Lib.Server.Nps
{
    /// <summary>
    /// Decide quando a próxima pesquisa NPS pode ser exibida ao usuário.
    /// </summary>
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface INpsAnswerStatusService : IRMSServer
    {
        Task<bool> CanSendAnswerAsync<T>(T id, DateTime userCreateDate) where T : INpsId, INpsUserId;

        Task<DateTime?> GetLastAnswerDateAsync<T>(T id) where T : INpsId, INpsUserId;

        Task<NpsAnswerStatus> GetStatusAsycn<T>(T id, DateTime userCreateDate) where T : INpsId, INpsUserId;
    }
}
