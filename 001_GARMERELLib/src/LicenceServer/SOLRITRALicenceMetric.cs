using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.LicenceServer
{
    /// <summary>
    /// Métrica de uso de uma rotina enviada ao License Server junto do registro de uso (SetInfoRotina/SendMetrics).
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/")]
    public class SOLRITRALicenceMetric
    {
        #region Propriedades
        /// <summary> Nome da métrica. </summary>
        [DataMember] public string Name { get; set; }

        /// <summary> Valor medido. </summary>
        [DataMember] public decimal Value { get; set; }
        #endregion
    }
}
