/*
 * Plain data record for one row of the NPS answer history. The repository's Add binds ProductName,
 * TotvsClientId, UserId and LastAnswerDate by property name. ProductLine starts with a fixed
 * default and is not part of that insert.
 */
using System;

namespace GARMEREL.Lib.Server.Nps
{
    public class NpsAnswerHistory : global::Totvs.Snowden.Nps.INpsAnswerHistory
    {
        /// <summary>
        /// Gets/sets product name (system)
        /// </summary>
        public string ProductName { get; set; }

        /// <inheritdoc cref="global::Totvs.Snowden.Nps.NpsId.ProductLine"/>
        public string ProductLine { get; set; } = "GARMEREL";

        /// <inheritdoc cref="global::Totvs.Snowden.Nps.NpsId.TotvsClientId"/>
        public string TotvsClientId { get; set; }

        /// <inheritdoc cref="global::Totvs.Snowden.Nps.NpsUserId.UserId"/>
        public string UserId { get; set; }

        /// <inheritdoc cref="global::Totvs.Snowden.Nps.NpsAnswerHistory.LastAnswerDate"/>
        public DateTime LastAnswerDate { get; set; }
    }
}
