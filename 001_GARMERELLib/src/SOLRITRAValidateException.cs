/*
 * Validation exception whose four constructors only forward their arguments to
 * SOLRITRAApplicationException, the last one restoring an instance from serialization data.
 */
using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Exceção de validação: a mensagem é mostrada ao usuário como está.
    /// </summary>
    [Serializable]
    public class SOLRITRAValidateException : SOLRITRAApplicationException
    {
        public SOLRITRAValidateException(string message) : base(message) { }

        public SOLRITRAValidateException(string message, string errorCode) : base(message, errorCode) { }

        /// <summary>
        /// The cast selects the base overload whose third parameter is a string, passing a null
        /// error code.
        /// </summary>
        public SOLRITRAValidateException(string message, Exception innerException) : base(message, innerException, (string)null) { }

        public SOLRITRAValidateException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
