using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Exceção usada para o comportamento de re-opening do DataView.
    /// </summary>
    [Serializable]
    public class SOLRITRAMaxRecordsException : SOLRITRAApplicationException
    {
        public SOLRITRAMaxRecordsException(string message) : base(message) { }

        public SOLRITRAMaxRecordsException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
