/*
 * Holds the identity and contact data of one NPS user as plain settable properties with no
 * validation. An unset UserCreateDate stays at DateTime.MinValue.
 */
using System;

namespace GARMEREL.Lib.Server.Nps
{
    public class NpsUserInfo
    {
        /// <inheritdoc cref="global::Totvs.Snowden.Nps.NpsUserId.UserId"/>
        public string UserId { get; set; }
        /// <inheritdoc cref="global::Totvs.Snowden.Dto.Nps.Requests.PublishAnswerRequest.UserName"/>
        public string UserName { get; set; }
        /// <inheritdoc cref="global::Totvs.Snowden.Dto.Nps.Requests.PublishAnswerRequest.UserEmail"/>
        public string UserEmail { get; set; }
        /// <inheritdoc cref="global::Totvs.Snowden.Nps.NpsUserId.UserCreateDate"/>
        public DateTime UserCreateDate { get; set; }
    }
}
