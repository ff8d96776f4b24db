using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Parâmetros de um processo fatiável (<see cref="SOLRITRASliceableProcess{TParam}"/>): o processo completo é
    /// dividido em fatias, cada uma executada como um job com uma cópia destes parâmetros.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/")]
    public class SOLRITRASliceableParamsProc : SOLRITRAParamsProc
    {
        #region Propriedades
        /// <summary>
        /// Indica que estes são os parâmetros de uma fatia, e não do processo completo.
        /// </summary>
        [DataMember]
        public bool IsSliced { get; set; }

        /// <summary>
        /// Quantidade de fatias geradas a partir do processo completo.
        /// </summary>
        [DataMember]
        public int SlicesCount { get; set; }

        /// <summary>
        /// Registra no log do processo as chamadas feitas pelo worker das fatias.
        /// </summary>
        [DataMember]
        public bool EnableTracing { get; set; }

        /// <summary>
        /// Estratégia de fatiamento: como as fatias são enfileiradas e acompanhadas.
        /// </summary>
        [DataMember]
        public SOLRITRASlicingStrategy SlicingStrategy { get; set; }
        #endregion
    }
}
