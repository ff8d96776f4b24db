using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Data
{
    /// <summary>
    /// Violação de chave primária ou única (SQL Server 2627/2601, Oracle ORA-00001).
    /// </summary>
    [Serializable]
    public class SOLRITRADbKeyException : SOLRITRADbException
    {
        public SOLRITRADbKeyException(int errorNumber, string errorMessage, Exception innerException)
            : base(errorMessage, errorNumber, errorMessage, innerException)
        {
        }

        protected SOLRITRADbKeyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
