using System;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Link de mashup de um formulário, identificado pelo formulário e pelo número do link.
    /// </summary>
    [Serializable()]
    [System.Runtime.Serialization.DataContractAttribute()]
    public class SOLRITRAMashupLink
    {
        /// <summary>
        /// Identificador do formulário dono do link.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FormID;

        /// <summary>
        /// Número do link no formulário.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int LinkID;
    }
}
