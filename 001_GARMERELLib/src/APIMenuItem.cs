using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Item do menu exposto pela API (módulo, página, grupo ou rotina).
    /// </summary>
    [Serializable()]
    [DataContract]
    public class APIMenuItem
    {
        /// <summary>
        /// Identificador do item.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Nome exibido do item.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Tipo do item: "group" ou "routine".
        /// </summary>
        [DataMember]
        public string Type { get; set; }

        /// <summary>
        /// Informação adicional: o tipo do menu (Win, Web, Profile) ou a ação do item.
        /// </summary>
        [DataMember]
        public object Custom { get; set; }

        /// <summary>
        /// Tag de segurança do item.
        /// </summary>
        [DataMember]
        public string TagMenu { get; set; }

        /// <summary>
        /// Coligada do usuário para a qual o item foi montado.
        /// </summary>
        [DataMember]
        public int? CompanyId { get; set; }

        /// <summary>
        /// Código do sistema (módulo) do item.
        /// </summary>
        [DataMember]
        public string CodSistema { get; set; }
    }
}
