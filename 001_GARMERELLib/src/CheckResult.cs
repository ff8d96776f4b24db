using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Resultado da verificação de um serviço.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/")]
    public class CheckResult
    {
        #region Propriedades
        /// <summary>
        /// Situação do serviço. Cada serviço informa o seu enumerado de situação
        /// (ServiceStatus dos executores ou MyServices.ServiceStatus dos singletons).
        /// </summary>
        [DataMember]
        public Enum Status { get; set; }
        #endregion
    }
}
