using System;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Configuração geral dos links de mashup, lida e gravada por inteiro pelo servidor de mashups.
    /// </summary>
    /// <remarks>Nenhum chamador lê ou grava membros da configuração; o contrato só a transporta.</remarks>
    [Serializable()]
    [System.Runtime.Serialization.DataContractAttribute()]
    public class SOLRITRAMashupLinkConfig
    {
    }
}
