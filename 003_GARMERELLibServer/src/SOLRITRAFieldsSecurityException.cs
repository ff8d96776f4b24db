using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Exceção da segurança de campos: o usuário tentou alterar, filtrar ou ordenar por um campo que não pode.
    /// </summary>
    [Serializable]
    public class SOLRITRAFieldsSecurityException : SOLRITRAApplicationException
    {
        public SOLRITRAFieldsSecurityException(string message) : base(message) { }

        public SOLRITRAFieldsSecurityException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
