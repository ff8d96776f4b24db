/*
 * Signals a foreign-key violation, adding no members of its own, so callers can catch it apart
 * from other SOLRITRADbException errors.
 */
using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Data
{
    /// <summary>
    /// Violação de chave estrangeira (SQL Server 547, Oracle ORA-02291/ORA-02292).
    /// </summary>
    [Serializable]
    public class SOLRITRADbFkException : SOLRITRADbException
    {
        /// <summary>
        /// The native error message becomes both the exception Message and ErrorMessage.
        /// </summary>
        public SOLRITRADbFkException(int errorNumber, string errorMessage, Exception innerException)
            : base(errorMessage, errorNumber, errorMessage, innerException)
        {
        }

        /// <summary>
        /// The base constructor restores ErrorNumber and ErrorMessage on deserialization.
        /// </summary>
        protected SOLRITRADbFkException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
