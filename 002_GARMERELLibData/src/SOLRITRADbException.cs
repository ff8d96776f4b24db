using System;
using System.Data.Common;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Data
{
    /// <summary>
    /// Erro do banco de dados traduzido pelo DbServices: guarda o número e a mensagem do erro nativo.
    /// </summary>
    [Serializable]
    public class SOLRITRADbException : DbException
    {
        #region Construtores

        public SOLRITRADbException(string message, int errorNumber, string errorMessage, Exception innerException)
            : base(message, innerException)
        {
            ErrorNumber = errorNumber;
            ErrorMessage = errorMessage;
        }

        protected SOLRITRADbException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            ErrorNumber = info.GetInt32("ErrorNumber");
            ErrorMessage = info.GetString("ErrorMessage");
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// Número do erro no banco (SQL Server: Number; Oracle: o código ORA-).
        /// </summary>
        public int ErrorNumber { get; private set; }

        /// <summary>
        /// Mensagem do erro nativo.
        /// </summary>
        public string ErrorMessage { get; private set; }

        #endregion

        public override int ErrorCode
        {
            get { return ErrorNumber; }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("ErrorNumber", ErrorNumber);
            info.AddValue("ErrorMessage", ErrorMessage);
        }
    }
}
