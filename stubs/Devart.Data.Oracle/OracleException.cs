// Stand-in de Devart.Data.Oracle.OracleException (Devart dotConnect for Oracle): erro do Oracle com o
// código ORA (Code). As classes deste stand-in traduzem a System.Data.OracleClient.OracleException para ela.
using System;
using System.Data.Common;
using System.Runtime.Serialization;

namespace Devart.Data.Oracle
{
    [Serializable]
    public class OracleException : DbException
    {
        public OracleException(string message, int code, Exception innerException)
            : base(message, innerException)
        {
            Code = code;
        }

        protected OracleException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Code = info.GetInt32("Code");
        }

        /// <summary>
        /// Código do erro (o número do ORA-nnnnn).
        /// </summary>
        public int Code { get; private set; }

        public override int ErrorCode
        {
            get { return Code; }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Code", Code);
        }

        /// <summary>
        /// Executa a ação traduzindo o erro do OracleClient do .NET.
        /// </summary>
        internal static T Translate<T>(Func<T> action)
        {
            try
            {
                return action();
            }
            catch (System.Data.OracleClient.OracleException ex)
            {
                Devart.Common.MonitorEventFilter kind = Devart.Common.MonitorEventFilter.Error;
                OracleMonitor.Notify(kind, ex.Message);
                throw new OracleException(ex.Message, ex.Code, ex);
            }
        }
    }
}
