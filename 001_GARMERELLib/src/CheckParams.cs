using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Parâmetros para verificar a situação de um serviço (hot reload, notify servers) de um alias.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/")]
    public class CheckParams
    {
        #region Propriedades
        /// <summary>
        /// Alias do banco de dados do serviço.
        /// </summary>
        [DataMember]
        public string AliasName { get; set; }
        #endregion
    }
}
