using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Exceção usada para o comportamento do evento CustomInit e usada pelo Abort da Transaction.
    /// </summary>
    [Serializable]
    public class SOLRITRAAbortException : SOLRITRAApplicationException
    {
        public SOLRITRAAbortException() : base("SOLRITRAAbortException") { }

        public SOLRITRAAbortException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
