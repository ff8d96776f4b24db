using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Custom exception for SOLRITRABrokerException
    /// </summary>
    [Serializable]
    public class SOLRITRABrokerException : SOLRITRAApplicationException
    {
        #region Constructors
        /// <summary>
        /// Creates a new instance of <see cref="SOLRITRABrokerException"/>.
        /// </summary>
        public SOLRITRABrokerException(string message, string errorCode)
            : base(message, errorCode)
        {
            Trace.WriteLine(message);
        }

        /// <summary>
        /// Creates a new instance of <see cref="SOLRITRABrokerException"/>.
        /// </summary>
        public SOLRITRABrokerException(string message)
            : base(message)
        {
            Trace.WriteLine(message);
        }

        /// <summary>
        /// Creates a new instance of <see cref="SOLRITRABrokerException"/>.
        /// </summary>
        public SOLRITRABrokerException(string message, Exception e)
            : base(message, e, (string)null)
        {
            Trace.WriteLine(message + ": " + e.Message);
        }

        /// <summary>
        /// Creates a new instance of <see cref="SOLRITRABrokerException"/>.
        /// </summary>
        public SOLRITRABrokerException(string message, params object[] args)
            : base(string.Format(message, args))
        {
            Trace.WriteLine(string.Format(message, args));
        }

        /// <summary>
        /// Creates a new instance of <see cref="SOLRITRABrokerException"/>.
        /// </summary>
        protected SOLRITRABrokerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion
    }
}
