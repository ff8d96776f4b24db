using System;
using GARMEREL.Lib.Server.Menu.Metadata;

namespace GARMEREL.Lib.Server.Menu
{
    /// <summary>
    /// Dados de um menu cadastrado (GMENU e GMODULO) devolvidos pelo servidor de metadados do menu.
    /// </summary>
    [Serializable()]
    public class SOLRITRAMenuServerMetadataDto
    {
        /// <summary>
        /// Tag de segurança do menu (GMENU.TAGMENU).
        /// </summary>
        public int Tagmenu { get; set; }

        /// <summary>
        /// Código do sistema (módulo).
        /// </summary>
        public string CodSistema { get; set; }

        /// <summary>
        /// Título do módulo.
        /// </summary>
        public string ModuleCaption { get; set; }

        /// <summary>
        /// Nome da classe do ribbon do módulo.
        /// </summary>
        public string ClassnameRibbon { get; set; }

        /// <summary>
        /// Tipo do menu.
        /// </summary>
        public MenuServerMetadataMenuType Menutype { get; set; }
    }
}
