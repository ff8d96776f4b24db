using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Server.ColetaDadosRM
{
    /// <summary>
    /// Parâmetros do job de coleta de dados de uso (processo "SOLRITRAColetaDadosRMProc"), agendado por
    /// SOLRITRAColetaDadosRMLogServer. O processo não tem parâmetros próprios além dos de <see cref="SOLRITRAParamsProc"/>.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/")]
    public class SOLRITRAColetaDadosRMParamsProc : SOLRITRAParamsProc
    {
        #region Construtores
        /// <summary>
        /// Construtor.
        /// </summary>
        public SOLRITRAColetaDadosRMParamsProc()
        {
            ProcessName = "SOLRITRAColetaDadosRMProc";
            ServerName = "SOLRITRAColetaDadosRMProc";
        }
        #endregion
    }
}
