/*
 * Subscribes a handler to the NPS answer-published event. Each published answer is copied into an
 * NpsAnswerHistory stamped with local DateTime.Now and stored through a repository created and
 * disposed per event. The same API instance is returned for chaining. Every call adds one more
 * handler.
 */
using System;
using Totvs.Snowden.ClientApi;

namespace GARMEREL.Lib.Server.Nps
{
    public static class SnowdenApiExtensions
    {
        public static ISnowdenClientApi ConfigureNps(this ISnowdenClientApi api)
        {
            api.Nps.OnAnswerPublished += (_, answer) =>
            {
                using var repository = SOLRITRABroker.CreateServer<INpsAnswerHistoryRepository>("NpsAnswerHistoryRepository");
                
                var item = new NpsAnswerHistory
                {
                    ProductName = answer.ProductName,
                    ProductLine = answer.ProductLine,
                    TotvsClientId = answer.CustomerTotvsId,
                    LastAnswerDate = DateTime.Now,
                    UserId = answer.UserId
                };

                repository.Add(item);
            };

            return api;
        }
    }
}
