using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Exceção usada para o comportamento do evento ExtGetSecurityRight e usada pelo GetUserSecurity do SOLRITRAExt.
    /// </summary>
    [Serializable]
    public class SOLRITRAExtSecurityException : SOLRITRAApplicationException
    {
        public SOLRITRAExtSecurityException(string message) : base(message) { }

        public SOLRITRAExtSecurityException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
