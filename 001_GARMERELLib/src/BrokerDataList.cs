using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Entradas do broker guardadas numa lista em memória.
    /// </summary>
    [Serializable]
    public class BrokerDataList : BrokerData
    {
        /// <summary>
        /// Lista de itens do broker.
        /// </summary>
        [XmlIgnore]
        public override List<BrokerItem> Entries { get; set; }

        /// <summary>
        /// Cópia da lista: os itens são os mesmos, a lista é outra.
        /// </summary>
        public override BrokerData Copy()
        {
            return new BrokerDataList { Entries = new List<BrokerItem>(Entries) };
        }
    }
}
