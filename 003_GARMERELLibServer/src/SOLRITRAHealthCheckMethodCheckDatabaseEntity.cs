/*
 * Data contract for the result of the database health check, serialized as status and then
 * message.
 */
using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Server
{
    [Serializable]
    [DataContract(Name = "healthcheck_checkdatabase", Namespace = "http://www.valrelin.com.br/RM/")]
    public class SOLRITRAHealthCheckMethodCheckDatabaseEntity
    {
        [DataMember(Name = "status", Order = 1)]
        public string Status { get; set; }

        [DataMember(Name = "message", Order = 2)]
        public SOLRITRARestApiMessageEntity Message { get; set; }

        /// <summary>
        /// Starts with an empty status and a new message, so a freshly built instance has no null
        /// members.
        /// </summary>
        public SOLRITRAHealthCheckMethodCheckDatabaseEntity()
        {
            Status = string.Empty;
            Message = new SOLRITRARestApiMessageEntity();
        }

    }
}
