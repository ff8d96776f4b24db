using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Configuração da descontinuação do cliente Delphi, lida do JSON publicado pela VALRELIN
    /// e devolvida por <see cref="IRMSDelphiDescontinuationServer.GetConfig"/>.
    /// O primeiro commit não lê nenhum membro desta configuração.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
    public class DelphiDescontinuationConfig
    {
    }
}
