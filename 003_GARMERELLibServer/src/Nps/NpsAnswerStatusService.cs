using System;
using System.Threading.Tasks;
using GARMEREL.Lib.Server.Snowden;
using Totvs.Snowden.Nps;

namespace GARMEREL.Lib.Server.Nps
{
    /// <summary>
    /// Responsable for handling next NPS survey display
    /// </summary>
    [SOLRITRAServerInfo("", "")]
    public class NpsAnswerStatusService : SOLRITRAServer, global::GARMEREL.Lib.Server.Nps.INpsAnswerStatusService
    {
        private async Task<T> BaseAsync<T>(Func<global::Totvs.Snowden.Nps.NpsAnswerStatusService, Task<T>> func)
        {
            using var repository = SOLRITRABroker.CreateServer<INpsAnswerHistoryRepository>("NpsAnswerHistoryRepository");

            using var configRepository = SOLRITRABroker.CreateServer<INpsConfigurationRepository>("NpsConfigurationRepository");

            var serviceConfig = new NpsConfigurationService(configRepository);
            var service = new global::Totvs.Snowden.Nps.NpsAnswerStatusService(repository, serviceConfig);

            return await func.Invoke(service);
        }

        private static async Task<bool> CanSendAnswerDoubleCheckAsync<T>(T id, DateTime userCreateDate) where T : INpsId, INpsUserId
        {
            var npsId = new global::Totvs.Snowden.Dto.Nps.Resources.NpsId()
            {
                ProductLine = id.ProductLine,
                ProductName = id.ProductName
            };

            var status = await SnowdenApi.Instance.Nps.GetUserStatusAsync(
                                                                npsId,
                                                                id.TotvsClientId,
                                                                id.UserId,
                                                                userCreateDate);

            return status.CanSendAnswer;
        }

        /// <summary>
        /// Inform if the next survey can be sent in base of local/<see cref="INpsAnswerHistoryRepository"/>.
        /// <para/>
        /// Regarding AppCloud API, the last check is to ask the same information but to the cloud
        /// </summary>
        /// <typeparam name="T">User/product and total client identification type, none of them null</typeparam>
        /// <param name="id"></param>
        /// <param name="userCreateDate">Registered date in AppServer</param>
        /// <returns><see langword="true"/> if the next survey can be sent, otherwise it'll return <see langword="false"/></returns>
        public async Task<bool> CanSendAnswerAsync<T>(T id, DateTime userCreateDate) where T : INpsId, INpsUserId
        {
            var resultSync = await BaseAsync(x => x.CanSendAnswerAsync(id, userCreateDate));

            // If result (sync) is negative, no need to go cloud 'double check'
            // as so to take benefits of cache with response already stored locally
            if (resultSync) resultSync = await CanSendAnswerDoubleCheckAsync(id, userCreateDate);
            return resultSync;
        }
        /// <inheritdoc cref="global::Totvs.Snowden.Nps.NpsAnswerStatusService.GetLastAnswerDateAsync"/>
        public Task<DateTime?> GetLastAnswerDateAsync<T>(T id) where T : INpsId, INpsUserId => BaseAsync(x => x.GetLastAnswerDateAsync(id));
        /// <inheritdoc cref="global::Totvs.Snowden.Nps.NpsAnswerStatusService.GetStatusAsycn"/>
        public Task<NpsAnswerStatus> GetStatusAsycn<T>(T id, DateTime userCreateDate) where T : INpsId, INpsUserId => BaseAsync(x => x.GetStatusAsycn(id, userCreateDate));
    }
}
