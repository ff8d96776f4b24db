using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Parâmetro de <see cref="IRMSActionDataSetServer.GetDataSets"/>: os DataServers cujos DataSets são pedidos.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
    public class DataSetParam
    {
        /// <summary>
        /// Nomes dos DataServers, na ordem em que os DataSets são devolvidos.
        /// </summary>
        [DataMember]
        public List<string> DataServerNames { get; set; }
    }
}
