/*
 * Exception subtype that adds a web message format for the response. The format is Json unless the
 * three-argument constructor sets another, and the private setter fixes it after construction. The
 * parameterless constructor uses the type name as its message.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel.Web;

namespace GARMEREL.Lib
{
    [Serializable]
    public class SOLRITRARestFluigException : SOLRITRAApplicationException
    {
        private WebMessageFormat _responseFormat = WebMessageFormat.Json;
        public WebMessageFormat ResponseFormat
        {
            get { return _responseFormat; }
            private set { _responseFormat = value; }
        }

        #region Constructors
        public SOLRITRARestFluigException() : base("SOLRITRARestFluigException") { }

        /// <summary>
        /// The format is not restored from info, so a deserialized instance reports Json.
        /// </summary>
        public SOLRITRARestFluigException(SerializationInfo info, StreamingContext context) : base(info, context) { }


        public SOLRITRARestFluigException(String message) : base(message)
        {
        }


        public SOLRITRARestFluigException(string message, string errorCode) : base(message, errorCode)
        {
        }


        public SOLRITRARestFluigException(string message, string errorCode, WebMessageFormat pResponseFormat) : base(message, errorCode)
        {
            _responseFormat = pResponseFormat;
        }
        #endregion
    }
}
