using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Dados comuns de um parâmetro de sistema do host; o valor tipado fica em <see cref="SOLRITRASystemParameter{T}"/>.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/", IsReference = true)]
    public class SOLRITRASystemParameterBase
    {
        #region Propriedades
        /// <summary>
        /// Código do parâmetro (coluna CODIGO).
        /// </summary>
        [DataMember]
        public string Code { get; set; }

        /// <summary>
        /// Descrição do parâmetro.
        /// </summary>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Origem (grupo) do parâmetro.
        /// </summary>
        [DataMember]
        public SystemSourceParameters Source { get; set; }

        /// <summary>
        /// O parâmetro não aparece nas telas de configuração.
        /// </summary>
        [DataMember]
        public bool Hidden { get; set; }

        /// <summary>
        /// O parâmetro aparece nas telas de configuração apenas para leitura.
        /// </summary>
        [DataMember]
        public bool ReadOnly { get; set; }
        #endregion
    }
}
