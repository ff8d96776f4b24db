using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Log
{
    /// <summary>
    /// Solução conhecida para um incidente do log crítico (IRMSSnowdenServer.GetSolutionForIncident).
    /// </summary>
    [Serializable]
    [DataContract(Namespace = SOLRITRAConstants.SOLRITRANamespace)]
    public class SOLRITRASnowdenSolution
    {
        /// <summary>
        /// Descrição da solução.
        /// </summary>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Endereço da documentação da solução.
        /// </summary>
        [DataMember]
        public string Url { get; set; }
    }
}
