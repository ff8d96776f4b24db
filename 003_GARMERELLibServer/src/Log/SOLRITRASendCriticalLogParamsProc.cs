using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Log
{
    /// <summary>
    /// Parâmetros do job de envio do log crítico (processo "SOLRITRASendCriticalLogProc"), agendado por
    /// SOLRITRACriticalLogServer. O processo não tem parâmetros próprios além dos de <see cref="SOLRITRAParamsProc"/>.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/")]
    public class SOLRITRASendCriticalLogParamsProc : SOLRITRAParamsProc
    {
        #region Construtores
        /// <summary>
        /// Construtor.
        /// </summary>
        public SOLRITRASendCriticalLogParamsProc()
        {
            ProcessName = "SOLRITRASendCriticalLogProc";
            ServerName = "SOLRITRASendCriticalLogProc";
        }
        #endregion
    }
}
