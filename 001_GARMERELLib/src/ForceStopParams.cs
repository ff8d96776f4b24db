using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Parâmetros para forçar a parada de um serviço, independente da situação (hot reload, notify servers) de um alias.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/")]
    public class ForceStopParams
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
