using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Falha ao obter uma licença do License Server (sem conexão ou licença recusada).
    /// O código de erro é o devolvido pelo License Server (valores negativos são erros).
    /// </summary>
    [Serializable]
    public class SOLRITRALicenseServerConnectionException : SOLRITRAApplicationException
    {
        #region Construtores
        public SOLRITRALicenseServerConnectionException(int errorCode, string message)
            : base(message, errorCode.ToString())
        {
        }

        protected SOLRITRALicenseServerConnectionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion
    }
}
