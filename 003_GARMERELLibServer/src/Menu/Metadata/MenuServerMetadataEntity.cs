using GARMEREL.Lib.Interfaces.ORM;

namespace GARMEREL.Lib.Server.Menu.Metadata
{
    /// <summary>
    /// Entidade que irá mapear os dados do metadado do menu salvo na tabela GMENU.
    /// </summary>
    /// <remarks>
    /// Ao recupera o menu, iremos considerar apenas os menus com MENUTYPE
    /// <br> menu com TIPO = 0 >> Indica Todos. </br>
    /// <br> menu com TIPO = 1 >> Indica que é Ribbon Form. </br>
    /// <para>
    /// Não serão considerados menus do tipo WEB,  TIPO = 2 >> Indica que é Web.
    /// </para>
    /// </remarks>
    public class MenuServerMetadataEntity : IRMSORMDataModel
    {
        public int Tagmenu { get; set; }
        public string CodSistema { get; set; }
        public string ModuleCaption { get; set; }
        public string ClassnameRibbon { get; set; }
        public MenuServerMetadataMenuType Menutype { get; set; }
    }
}
