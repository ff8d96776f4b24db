/*
 * Data-contract type with one int field, Valor, defaulting to zero; IsReference preserves shared
 * instance identity.
 */
using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/", IsReference = true)]
    public class OwnerDataObjectTeste
    {
        [DataMember]
        public int Valor = 0;
    }
}
