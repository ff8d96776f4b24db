/*
 * Exception whose message comes from a resource string; the public constructor also writes that
 * message to Trace when the exception is created.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace GARMEREL.Lib 
{
    [Serializable]
    public class SOLRITRAUnauthorizedJobServerException : SOLRITRAApplicationException
    {
        #region Constructors
        public SOLRITRAUnauthorizedJobServerException() : base(Properties.Resources.SLibSOLRITRAUnauthorizedJobServerExceptionMessage)
        {
            Trace.WriteLine(Properties.Resources.SLibSOLRITRAUnauthorizedJobServerExceptionMessage);
        }

        /// <summary>
        /// Writes no trace; the base restores only OwnerData.
        /// </summary>
        protected SOLRITRAUnauthorizedJobServerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion
    }
}
