using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Menu exposto pela API: lista plana dos itens do menu.
    /// </summary>
    [Serializable()]
    [DataContract]
    public class APIMenu
    {
        /// <summary>
        /// Construtor da classe; a lista de itens nasce vazia.
        /// </summary>
        public APIMenu()
        {
            MenuItems = new List<APIMenuItem>();
        }

        /// <summary>
        /// Itens do menu.
        /// </summary>
        [DataMember]
        public List<APIMenuItem> MenuItems { get; set; }

        /// <summary>
        /// Quantidade de itens do menu.
        /// </summary>
        [DataMember]
        public int MenuCount { get; set; }
    }
}
