/*
 * Holds one list entry as five public data-member fields for data contract serialization under a
 * fixed namespace.
 */
using System;

namespace GARMEREL.Lib
{
    /// <summary>
    /// IsReference writes a shared instance once and refers back to it afterwards.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "http://www.valrelin.com/", IsReference = true)]
    public class SOLRITRAMashupLinkListItem
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ServiceType;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ServiceName;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ServiceVersion;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int LinkID;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ServiceTitle;
    }
}
