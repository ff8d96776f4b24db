using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Init.MenuBase - Base comum dos elementos do menu (menu, página, grupo e item).
    /// </summary>
    /// <remarks>Guarda a identificação, o texto, a tag de segurança, a visibilidade e as políticas do elemento.</remarks>
    [Serializable()]
    [DataContract(IsReference = true)]
    public class SOLRITRAMenuBase
    {
        #region Construtor

        /// <summary>
        /// Construtor da classe; o elemento nasce visível.
        /// </summary>
        public SOLRITRAMenuBase()
        {
            Visible = true;
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// Nome (identificador) do elemento do menu.
        /// </summary>
        [DataMember()]
        [DefaultValue((string)null)]
        public string Name { get; set; }

        /// <summary>
        /// Texto exibido para o elemento do menu.
        /// </summary>
        [DataMember()]
        [DefaultValue((string)null)]
        [Localizable(true)]
        public string Text { get; set; }

        /// <summary>
        /// Descrição do elemento do menu.
        /// </summary>
        [DataMember()]
        [DefaultValue((string)null)]
        [Localizable(true)]
        public string Description { get; set; }

        /// <summary>
        /// Tag do elemento: o identificador de segurança (permissão) que o protege.
        /// </summary>
        [DataMember()]
        [DefaultValue((string)null)]
        public string Tag { get; set; }

        /// <summary>
        /// Indica se o elemento é mostrado.
        /// </summary>
        [DataMember()]
        [DefaultValue((bool)true)]
        public bool Visible { get; set; }

        /// <summary>
        /// Endereço da imagem do elemento (menu web).
        /// </summary>
        [DataMember()]
        [DefaultValue((string)null)]
        public string ImageUrl { get; set; }

        /// <summary>
        /// Endereço de navegação do elemento (menu web).
        /// </summary>
        [DataMember()]
        [DefaultValue((string)null)]
        public string NavigateURL { get; set; }

        /// <summary>
        /// Indica se o elemento é carregado na inicialização.
        /// </summary>
        [DataMember()]
        [DefaultValue((bool)false)]
        public bool LoadOnInit { get; set; }

        /// <summary>
        /// Indica se o elemento pode editar os elementos irmãos.
        /// </summary>
        [DataMember()]
        [DefaultValue((bool)false)]
        public bool EditSiblingItem { get; set; }

        /// <summary>
        /// Políticas (permissões filhas) associadas ao elemento.
        /// </summary>
        [DataMember()]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<SOLRITRAMenuPolicy> Policies
        {
            get
            {
                if (_policies == null)
                    _policies = new List<SOLRITRAMenuPolicy>();
                return _policies;
            }
            private set { _policies = value; }
        }
        private List<SOLRITRAMenuPolicy> _policies = null;

        #endregion
    }
}
