using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Interfaces
{
    /// <summary>
    /// Resultado de <see cref="IRMSParallelize{T}.Split"/>: os parâmetros de um processo divididos em partes
    /// que podem ser executadas em paralelo.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/")]
    public class SOLRITRAClusteredParamsProc : SOLRITRAParamsProc
    {
        #region Construtores
        /// <summary>
        /// Construtor.
        /// </summary>
        public SOLRITRAClusteredParamsProc()
        {
            Clusters = new List<SOLRITRAParamsProc>();
        }
        #endregion

        #region Propriedades
        /// <summary>
        /// Parâmetros de cada parte.
        /// </summary>
        [DataMember]
        public List<SOLRITRAParamsProc> Clusters { get; set; }
        #endregion
    }
}
