using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Parâmetros para iniciar um serviço (hot reload, notify servers) de um alias.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/")]
    public class StartParams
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
