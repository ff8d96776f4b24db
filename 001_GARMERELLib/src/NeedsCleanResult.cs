using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Resultado da verificação da necessidade de limpeza das execuções de jobs.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/")]
    public class NeedsCleanResult
    {
        #region Propriedades
        /// <summary>
        /// Indica se a tabela de execuções precisa ser limpa.
        /// </summary>
        [DataMember]
        public bool NeedsClean { get; set; }

        /// <summary>
        /// Quantidade de execuções finalizadas que podem ser movidas para o histórico.
        /// </summary>
        [DataMember]
        public int FinishedExecutions { get; set; }
        #endregion
    }
}
