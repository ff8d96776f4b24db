using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Init.Menu - Menu de um módulo (controlador de menu): páginas do ribbon, grupos e itens.
    /// </summary>
    /// <remarks>Guarda, além das páginas, a identificação do módulo e do controlador que montou o menu.</remarks>
    [Serializable()]
    [DataContract(IsReference = true)]
    public class SOLRITRAMenu : SOLRITRAMenuBase
    {
        #region Propriedades

        /// <summary>
        /// Código do sistema (módulo) do menu.
        /// </summary>
        [DataMember()]
        [DefaultValue((string)null)]
        public string ModuleCode { get; set; }

        /// <summary>
        /// Título do módulo do menu.
        /// </summary>
        [DataMember()]
        [DefaultValue((string)null)]
        public string ModuleCaption { get; set; }

        /// <summary>
        /// Nome da classe do ribbon do módulo (GMENU.CLASSNAMERIBBON).
        /// </summary>
        [DataMember()]
        [DefaultValue((string)null)]
        public string ClassNameRibbon { get; set; }

        /// <summary>
        /// Nome do assembly do controlador do menu.
        /// </summary>
        [DataMember()]
        [DefaultValue((string)null)]
        public string AssemblyName { get; set; }

        /// <summary>
        /// Nome completo da classe do controlador do menu.
        /// </summary>
        [DataMember()]
        [DefaultValue((string)null)]
        public string ClassName { get; set; }

        /// <summary>
        /// Tag de segurança do menu (GMENU.TAGMENU).
        /// </summary>
        [DataMember()]
        public int TagMenu { get; set; }

        /// <summary>
        /// Páginas do ribbon do menu.
        /// </summary>
        [DataMember()]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public SOLRITRAMenuRibbonPageCollection Pages
        {
            get
            {
                if (_pages == null)
                    _pages = new SOLRITRAMenuRibbonPageCollection(this, "Pages");
                return _pages;
            }
            private set { _pages = value; }
        }
        private SOLRITRAMenuRibbonPageCollection _pages = null;

        #endregion
    }
}
