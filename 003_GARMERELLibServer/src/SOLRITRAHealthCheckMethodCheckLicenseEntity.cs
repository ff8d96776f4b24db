/*
 * Data contract for the license-check result, serialized in order as status, returnCode and
 * message.
 */
using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Server
{
    [Serializable]
    [DataContract(Name = "healthcheck_checklicense", Namespace = "http://www.valrelin.com.br/RM/")]
    public class SOLRITRAHealthCheckMethodCheckLicenseEntity
    {
        [DataMember(Name = "status", Order = 1)]
        public string Status { get; set; }

        [DataMember(Name = "returnCode", Order = 2)]
        public int ReturnCode { get; set; }

        [DataMember(Name = "message", Order = 3)]
        public SOLRITRARestApiMessageEntity Message { get; set; }

        /// <summary>
        /// Defaults are an empty status, code 0 and a new message; DataContractSerializer does not
        /// run this constructor when deserializing.
        /// </summary>
        public SOLRITRAHealthCheckMethodCheckLicenseEntity()
        {
            Status = string.Empty;
            ReturnCode = 0;
            Message = new SOLRITRARestApiMessageEntity();
        }

    }
}
