using System;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Tipo do menu cadastrado em GMENU (coluna MENUTYPE) e origem das chamadas de integração.
    /// </summary>
    [Serializable()]
    public enum SOLRITRAMenuServerTypeEnum
    {
        /// <summary>
        /// Menu da aplicação desktop.
        /// </summary>
        [SOLRITRAEnumItem("0")]
        WIN = 0,

        /// <summary>
        /// Menu da aplicação web.
        /// </summary>
        [SOLRITRAEnumItem("1")]
        WEB = 1,

        /// <summary>
        /// Menu do perfil (profiler).
        /// </summary>
        [SOLRITRAEnumItem("2")]
        PROFILER = 2,

        /// <summary>
        /// Todos os menus, sem filtro de tipo.
        /// </summary>
        [SOLRITRAEnumItem("3")]
        ALL = 3,

        /// <summary>
        /// Origem: navegação pelo combo de módulos.
        /// </summary>
        [SOLRITRAEnumItem("4")]
        ComboNavigate = 4
    }
}
