using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Entities
{
    /// <summary>
    /// Script de execução (tabela GSCRIPT) devolvido por IRMScriptsUtilsServer.
    /// </summary>
    [DataContract(Namespace = "http://www.valrelin.com/")]
    [Serializable]
    public class SOLRITRAGscriptEntity
    {
        /// <summary>Código do script.</summary>
        [DataMember]
        public string CodScript { get; set; }

        /// <summary>Conteúdo (código-fonte) do script.</summary>
        [DataMember]
        public string Script { get; set; }
    }
}
