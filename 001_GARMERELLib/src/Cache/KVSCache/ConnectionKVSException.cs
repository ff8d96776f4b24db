using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Cache.KVSCache
{
    /// <summary>
    /// Falha de conexão com o serviço de cache centralizado (KVS).
    /// </summary>
    [Serializable]
    public class ConnectionKVSException : Exception
    {
        #region Construtores
        /// <summary>
        /// Cria a exceção com a mensagem e a exceção que causou a falha.
        /// </summary>
        public ConnectionKVSException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Construtor de desserialização.
        /// </summary>
        protected ConnectionKVSException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion
    }
}
