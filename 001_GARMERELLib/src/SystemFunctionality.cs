using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Funcionalidade do sistema: nó da árvore de funcionalidades (módulo, página, grupo, item e política)
    /// montada a partir dos menus.
    /// </summary>
    [Serializable()]
    [DataContract]
    public class SystemFunctionality
    {
        #region Construtores

        /// <summary>
        /// Construtor de um nó vazio.
        /// </summary>
        public SystemFunctionality()
        {
        }

        /// <summary>
        /// Construtor de um nó da árvore.
        /// </summary>
        /// <param name="codSistema">Código do sistema (módulo).</param>
        /// <param name="id">Identificador do nó.</param>
        /// <param name="name">Nome exibido.</param>
        /// <param name="type">Tipo do nó (menu, page, group, action, police).</param>
        /// <param name="tagMenu">Tag de segurança do nó.</param>
        public SystemFunctionality(string codSistema, string id, string name, string type, string tagMenu)
        {
            CodSistema = codSistema;
            Id = id;
            Name = name;
            Type = type;
            TagMenu = tagMenu;
        }

        /// <summary>
        /// Construtor de um nó da árvore associado a uma ação.
        /// </summary>
        /// <param name="codSistema">Código do sistema (módulo).</param>
        /// <param name="id">Identificador do nó.</param>
        /// <param name="name">Nome exibido.</param>
        /// <param name="type">Tipo do nó (menu, page, group, action, police).</param>
        /// <param name="tagMenu">Tag de segurança do nó.</param>
        /// <param name="actionName">Nome da ação executada pelo nó.</param>
        public SystemFunctionality(string codSistema, string id, string name, string type, string tagMenu, string actionName)
            : this(codSistema, id, name, type, tagMenu)
        {
            ActionName = actionName;
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// Código do sistema (módulo).
        /// </summary>
        [DataMember]
        public string CodSistema { get; set; }

        /// <summary>
        /// Identificador do nó.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Nome exibido.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Tipo do nó (menu, page, group, action, police).
        /// </summary>
        [DataMember]
        public string Type { get; set; }

        /// <summary>
        /// Tag de segurança do nó.
        /// </summary>
        [DataMember]
        public string TagMenu { get; set; }

        /// <summary>
        /// Nome da ação executada pelo nó.
        /// </summary>
        [DataMember]
        public string ActionName { get; set; }

        /// <summary>
        /// Identificador da permissão (política) do nó.
        /// </summary>
        [DataMember]
        public int PermissionId { get; set; }

        /// <summary>
        /// Indica se o nó pode ser selecionado.
        /// </summary>
        [DataMember]
        public bool IsSelectable { get; set; }

        /// <summary>
        /// Indica se o nó aparece expandido.
        /// </summary>
        [DataMember]
        public bool Expanded { get; set; }

        /// <summary>
        /// Informação adicional do nó (ex.: o controlador do menu).
        /// </summary>
        [DataMember]
        public object Custom { get; set; }

        /// <summary>
        /// Nós filhos.
        /// </summary>
        [DataMember]
        public List<SystemFunctionality> Itens
        {
            get
            {
                if (_itens == null)
                    _itens = new List<SystemFunctionality>();
                return _itens;
            }
            set { _itens = value; }
        }
        private List<SystemFunctionality> _itens = null;

        /// <summary>
        /// Nós filhos, para percorrer a árvore.
        /// </summary>
        public IEnumerable<SystemFunctionality> SubItens
        {
            get { return Itens; }
        }

        #endregion
    }
}
