/*
 * Holds the logging enums: where a log entry comes from, the direction and HTTP verb of a Fluig
 * request, and the message type. The message type also maps to a serialized name and a localized
 * resource string.
 */
using System;
using System.Runtime.Serialization;
using GARMEREL.Lib.Properties;

namespace GARMEREL.Lib.Log
{
    public enum SOLRITRALogSource
    {
        DEFAULT = 0,
        WEBSERVICE = 1,
        COMPRESSION = 2,
	    ENCRYPTION = 4
    }

    #region FluigTypeRequest

    /// <summary>
    /// Tells a logged Fluig exchange apart as either the outgoing request or the returned response.
    /// </summary>
    public enum FluigTypeRequest
    {
        Request = 0,
        Response = 1
    }

    #endregion

    #region FluigVerbRequest

    public enum FluigVerbRequest
    {
        PUT = 0,
        GET = 1,
        POST = 2,
        DELETE = 3
    }

    #endregion

    #region TypeLogEnum
    /// <summary>
    /// Enum utilizado na criação do SOLRITRALogMessageEnum, responsável pelo tipo da mensagem
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com.br/RM/")]
    public enum TypeLogEnum
    {
        /// <summary>
        /// EnumMember sets the text written for this value in DataContract serialization.
        /// SOLRITRAEnumItem repeats the numeric value as text and names the resource key for the
        /// display label.
        /// </summary>
        [EnumMember(Value = "Info")]
        [SOLRITRAEnumItem("0", typeof (Resources), "sLogInfo")]
        tyInfo = 0,

        /// <summary>
        /// The serialized text "Warnig" and the key sLogWarnig are the exact strings readers and
        /// the resource lookup match on, so they must stay spelled as they are.
        /// </summary>
        [EnumMember(Value = "Warnig")]
        [SOLRITRAEnumItem("1", typeof (Resources), "sLogWarnig")]
        tyWarning = 1,

        [EnumMember(Value = "Error")]
        [SOLRITRAEnumItem("2", typeof(Resources), "sLogError")]
        tyError = 2
    }
    #endregion
}
