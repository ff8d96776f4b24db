using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Init.MenuPolicy - Política (permissão) associada a um item do menu.
    /// </summary>
    /// <remarks>As políticas formam uma árvore pelo Parent; a Tag é o identificador de segurança da política.</remarks>
    [Serializable()]
    [DataContract(IsReference = true)]
    public class SOLRITRAMenuPolicy
    {
        #region Propriedades

        /// <summary>
        /// Nome da política.
        /// </summary>
        [DataMember()]
        [DefaultValue((string)null)]
        public string Name { get; set; }

        /// <summary>
        /// Título exibido da política.
        /// </summary>
        [DataMember()]
        [DefaultValue((string)null)]
        [Localizable(true)]
        public string Caption { get; set; }

        /// <summary>
        /// Identificador de segurança da política (nulo numa pasta sem segurança).
        /// </summary>
        [DataMember()]
        [DefaultValue((object)null)]
        public object Tag { get; set; }

        /// <summary>
        /// Política pai; nula quando a política pende diretamente do item.
        /// </summary>
        [DataMember()]
        [DefaultValue((object)null)]
        public SOLRITRAMenuPolicy Parent { get; set; }

        /// <summary>
        /// Tipo da política: política ou pasta.
        /// </summary>
        [DataMember()]
        [DefaultValue(SOLRITRAMenuPolicyType.Policy)]
        public SOLRITRAMenuPolicyType PolicyType { get; set; }

        #endregion
    }
}
