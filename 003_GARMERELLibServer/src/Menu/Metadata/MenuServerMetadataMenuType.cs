namespace GARMEREL.Lib.Server.Menu.Metadata
{
    /// <summary>
    /// Tipo do menu (coluna GMENU.MENUTYPE) nos metadados do servidor de menu.
    /// </summary>
    public enum MenuServerMetadataMenuType
    {
        /// <summary>
        /// Menu da aplicação desktop.
        /// </summary>
        Win = 0,

        /// <summary>
        /// Menu da aplicação web.
        /// </summary>
        Web = 1
    }
}
