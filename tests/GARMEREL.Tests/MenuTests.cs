/*
 * Checks the menu model and the code that edits it, without a database. It covers ordering in menu
 * collections and the defaults of new elements. It covers how RegisterCustomMenus applies
 * GMENUCUSTOM rows (hiding an item, inserting by position, appending past the end) and how
 * GetItemVisibility falls back to a default. It also checks the three policies
 * CreateSecurityActions adds, the menu type codes, the entity-to-DTO mapping, SubItens on
 * SystemFunctionality and a DataContractSerializer round trip. NovoMenu supplies a one-page,
 * one-group menu with itemA and itemB. NovaCustomizacao and AddLinha supply customization rows for
 * the same controller.
 */
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using GARMEREL.Lib;
using GARMEREL.Lib.Server.Menu;
using GARMEREL.Lib.Server.Menu.Metadata;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Menu: coleções do menu, customização dos menus web (GMENUCUSTOM em memória),
    /// políticas do item, códigos do tipo de menu, mapeamento dos metadados e transporte do menu.
    /// </summary>
    public class MenuTests
    {
        #region Auxiliares

        /// <summary>
        /// AddLinha writes this value into IDCONTROLLER, and NovoMenu uses it as ClassName, so the
        /// rows and the menu name the same controller.
        /// </summary>
        private const string Controller = "GARMEREL.Teste.MenuController";

        /// <summary>
        /// Item Tags 31 and 32 are strings. The customization rows refer to the parents by the
        /// names grupo and menu, and the tests look items up by itemA and itemB.
        /// </summary>
        private static SOLRITRAMenu NovoMenu()
        {
            var menu = new SOLRITRAMenu { Name = "menu", ClassName = Controller, ModuleCode = "G" };
            var page = new SOLRITRAMenuRibbonPage { Name = "pagina", Text = "Página", Tag = "10" };
            var group = new SOLRITRAMenuRibbonPageGroup { Name = "grupo", Text = "Grupo", Tag = "20" };
            group.Items.Add(new SOLRITRAMenuItem { Name = "itemA", Text = "Item A", Tag = "31", ActionName = "ActA" });
            group.Items.Add(new SOLRITRAMenuItem { Name = "itemB", Text = "Item B", Tag = "32", ActionName = "ActB" });
            page.Groups.Add(group);
            menu.Pages.Add(page);
            return menu;
        }

        /// <summary>
        /// Eight text columns come first, then five integer columns for the flags, POSITION and
        /// MENUTYPE. AddLinha assigns all thirteen, so no column is left DBNull.
        /// </summary>
        private static DataTable NovaCustomizacao()
        {
            var dt = new DataTable("GMENUCUSTOM");
            foreach (var col in new[] { "IDCONTROLLER", "ID", "PARENTID", "CAPTION", "DESCRIPTION", "IMAGEURL", "TAG", "ACTIONID" })
                dt.Columns.Add(col, typeof(string));
            foreach (var col in new[] { "VISIBLE", "LOADONINIT", "EDITSIBLINGITEM", "POSITION", "MENUTYPE" })
                dt.Columns.Add(col, typeof(int));
            return dt;
        }

        /// <summary>
        /// DESCRIPTION repeats the caption, IMAGEURL is empty, and LOADONINIT and EDITSIBLINGITEM
        /// are 0. Only the arguments differ from one test to another.
        /// </summary>
        private static void AddLinha(DataTable dt, string id, string parentId, string caption, string tag, string action,
            int visible, int position, int menuType)
        {
            var row = dt.NewRow();
            row["IDCONTROLLER"] = Controller;
            row["ID"] = id;
            row["PARENTID"] = parentId;
            row["CAPTION"] = caption;
            row["DESCRIPTION"] = caption;
            row["IMAGEURL"] = "";
            row["TAG"] = tag;
            row["ACTIONID"] = action;
            row["VISIBLE"] = visible;
            row["LOADONINIT"] = 0;
            row["EDITSIBLINGITEM"] = 0;
            row["POSITION"] = position;
            row["MENUTYPE"] = menuType;
            dt.Rows.Add(row);
        }

        #endregion

        [Fact]
        public void ColecaoDoMenu_InsereRemoveEEnumeraNaOrdem()
        {
            var group = new SOLRITRAMenuRibbonPageGroup { Name = "g" };
            var a = new SOLRITRAMenuItem { Name = "a" };
            var b = new SOLRITRAMenuItem { Name = "b" };
            var c = new SOLRITRAMenuItem { Name = "c" };
            group.Items.Add(a);
            group.Items.Add(c);
            // Inserting at index 1, between a and c, gives a, b, c. After a is removed, b shifts
            // to index 0, which the Assert.Same checks.
            group.Items.Insert(1, b);

            Assert.Equal(new[] { "a", "b", "c" }, group.Items.OfType<SOLRITRAMenuItem>().Select(i => i.Name).ToArray());

            group.Items.Remove(a);
            Assert.Equal(2, group.Items.Count);
            Assert.Same(b, group.Items[0]);

            // MetadadosMenuController copia as páginas com ArrayList.AddRange: a coleção precisa ser ICollection
            var menu = NovoMenu();
            var pages = new ArrayList();
            pages.AddRange(menu.Pages);
            Assert.Single(pages);
            Assert.Same(menu.Pages[0], pages[0]);
        }

        [Fact]
        public void ElementoDoMenu_NasceVisivelEComColecoesProprias()
        {
            var item = new SOLRITRAMenuItem();
            Assert.True(item.Visible);
            Assert.True(item.Enabled);
            // Reading Items twice returns the same instance, so additions made through one
            // reference are seen through the other.
            Assert.Same(item.Items, item.Items);
            Assert.Empty(item.Policies);
            Assert.True(new SOLRITRAMenu().Visible);
        }

        [Fact]
        public void Customizacao_EscondeOItemMarcadoEMantemOsOutros()
        {
            var menu = NovoMenu();
            var custom = NovaCustomizacao();
            // itemB already exists in the menu. The row with VISIBLE 0 and MENUTYPE 0 is expected
            // to change only its visibility, and the count stays at 2.
            AddLinha(custom, "itemB", "grupo", "Item B", "32", "ActB", visible: 0, position: 2, menuType: 0);

            SOLRITRAMenuBaseController.RegisterCustomMenus(menu, custom.AsEnumerable());

            var items = menu.Pages[0].Groups[0].Items.OfType<SOLRITRAMenuItem>().ToList();
            Assert.Equal(2, items.Count);
            Assert.True(items.Single(i => i.Name == "itemA").Visible);
            Assert.False(items.Single(i => i.Name == "itemB").Visible);
        }

        [Fact]
        public void Customizacao_NovoItemEntraNaPosicaoComOsDadosDaLinha()
        {
            var menu = NovoMenu();
            var custom = NovaCustomizacao();
            // The row has MENUTYPE 1 and a name that is not in the menu, and the test expects a
            // new item built from it. POSITION 1 lands the item at index 0, so positions count
            // from 1, and itemA moves to index 1.
            AddLinha(custom, "itemNovo", "grupo", "Item novo", "99", "ActNova", visible: 1, position: 1, menuType: 1);

            SOLRITRAMenuBaseController.RegisterCustomMenus(menu, custom.AsEnumerable());

            var items = menu.Pages[0].Groups[0].Items;
            Assert.Equal(3, items.Count);
            var novo = items[0];
            Assert.Equal("itemNovo", novo.Name);
            Assert.Equal("Item novo", novo.Text);
            Assert.Equal("99", novo.Tag);
            Assert.Equal("ActNova", novo.ActionName);
            Assert.True(novo.Visible);
            Assert.Equal("itemA", items[1].Name);
        }

        [Fact]
        public void Customizacao_PosicaoAlemDoFim_EntraNoFimDaColecao()
        {
            var menu = NovoMenu();
            var custom = NovaCustomizacao();
            // PARENTID menu puts a new page under the root, and PARENTID grupo puts a new item in
            // the group. Position 5 is beyond both sizes (1 page, 2 items), and the test expects
            // each to be appended at the end.
            AddLinha(custom, "paginaNova", "menu", "Página nova", "11", "", visible: 1, position: 5, menuType: 1);
            AddLinha(custom, "itemNovo", "grupo", "Item novo", "99", "ActNova", visible: 1, position: 5, menuType: 1);

            SOLRITRAMenuBaseController.RegisterCustomMenus(menu, custom.AsEnumerable());

            Assert.Equal(new[] { "pagina", "paginaNova" }, menu.Pages.OfType<SOLRITRAMenuRibbonPage>().Select(p => p.Name).ToArray());
            Assert.Equal(new[] { "itemA", "itemB", "itemNovo" }, menu.Pages[0].Groups[0].Items.OfType<SOLRITRAMenuItem>().Select(i => i.Name).ToArray());
        }

        [Fact]
        public void Customizacao_SemLinhaParaOItem_MantemOValorPadrao()
        {
            var custom = NovaCustomizacao();
            AddLinha(custom, "outro", "grupo", "Outro", "1", "", visible: 0, position: 1, menuType: 0);

            // itemA has no row, so the default true passed in comes back. outro has a row with
            // VISIBLE 0, which overrides the default.
            Assert.True(SOLRITRAMenuBaseController.GetItemVisibility(Controller, "itemA", custom.AsEnumerable(), true));
            Assert.False(SOLRITRAMenuBaseController.GetItemVisibility(Controller, "outro", custom.AsEnumerable(), true));
        }

        [Fact]
        public void AcoesDeSeguranca_CriamAsPoliticasIncluirExcluirEditarNoItem()
        {
            var item = new SOLRITRAMenuItem { Name = "Form", Tag = "500" };
            using (var controller = new MetadadosMenuController())
                controller.CreateSecurityActions("500", "Form", item);

            var policies = item.Policies.OfType<SOLRITRAMenuPolicy>().ToList();
            // Each caption is the action word followed by the name passed in, in the order
            // Incluir, Excluir, Editar.
            Assert.Equal(new[] { "IncluirForm", "ExcluirForm", "EditarForm" }, policies.Select(p => p.Caption).ToArray());
            // The Tags are 1, 2 and 3 as boxed ints, which is why they are compared as an object
            // array.
            Assert.Equal(new object[] { 1, 2, 3 }, policies.Select(p => p.Tag).ToArray());
            // The created policies have no Parent set.
            Assert.All(policies, p => Assert.Null(p.Parent));
        }

        [Fact]
        public void TipoDoMenu_CodigosBatemComGMENU_MENUTYPE()
        {
            // As consultas de GMENU usam o código (MergeProfile) e o valor inteiro (GetUserPermiss) do tipo
            Assert.Equal("0", SOLRITRAEnum<SOLRITRAMenuServerTypeEnum>.Code(SOLRITRAMenuServerTypeEnum.WIN));
            Assert.Equal("1", SOLRITRAEnum<SOLRITRAMenuServerTypeEnum>.Code(SOLRITRAMenuServerTypeEnum.WEB));
            Assert.Equal("2", SOLRITRAEnum<SOLRITRAMenuServerTypeEnum>.Code(SOLRITRAMenuServerTypeEnum.PROFILER));
            // The integer values of the two enums must agree for WIN and WEB. PROFILER has no
            // counterpart in MenuServerMetadataMenuType that is checked here.
            Assert.Equal((int)MenuServerMetadataMenuType.Win, (int)SOLRITRAMenuServerTypeEnum.WIN);
            Assert.Equal((int)MenuServerMetadataMenuType.Web, (int)SOLRITRAMenuServerTypeEnum.WEB);
        }

        [Fact]
        public void Metadados_EntidadeViraDtoComOTipoDoMenu()
        {
            var entity = new MenuServerMetadataEntity
            {
                Tagmenu = 7, CodSistema = "G", ModuleCaption = "Globais", ClassnameRibbon = "Ribbon", Menutype = MenuServerMetadataMenuType.Web
            };

            // The mapper maps a sequence, so the single entity is wrapped in an array and the one
            // result is taken with Single.
            var dto = SOLRITRAMenuServerMetadataAutoMapperConfig.GetMapper()
                .Map<System.Collections.Generic.IEnumerable<SOLRITRAMenuServerMetadataDto>>(new[] { entity }).Single();

            Assert.Equal(7, dto.Tagmenu);
            Assert.Equal("G", dto.CodSistema);
            Assert.Equal("Globais", dto.ModuleCaption);
            Assert.Equal("Ribbon", dto.ClassnameRibbon);
            Assert.Equal(MenuServerMetadataMenuType.Web, dto.Menutype);
        }

        [Fact]
        public void Funcionalidade_SubItensPercorremOsMesmosFilhosDeItens()
        {
            // As the assertions show, the second constructor argument becomes Id, and the overload
            // with six arguments also sets ActionName.
            var raiz = new SystemFunctionality("G", "1", "Módulo", "menu", "10");
            var pagina = new SystemFunctionality("G", "2", "Página", "page", "20");
            raiz.Itens.Add(pagina);
            pagina.Itens.Add(new SystemFunctionality("G", "3", "Item", "action", "30", "Act"));

            // SubItens yields the same child objects as Itens, not copies, as Assert.Same shows.
            Assert.Same(pagina, raiz.SubItens.Single());
            Assert.Equal("3", raiz.SubItens.Single().SubItens.Single().Id);
            Assert.Equal("Act", raiz.SubItens.Single().SubItens.Single().ActionName);
        }

        [Fact]
        public void Menu_AtravessaOContratoDoServicoComPaginasGruposEItens()
        {
            var menu = NovoMenu();
            menu.TagMenu = 42;
            // A policy is added on itemA so that nested policy collections also go through
            // serialization.
            menu.Pages[0].Groups[0].Items[0].Policies.Add(new SOLRITRAMenuPolicy { Name = "p", Caption = "P", Tag = 1 });

            // The menu is written to memory and read back from position 0. The result is a
            // separate object graph, so the assertions compare values that went through the XML.
            var serializer = new DataContractSerializer(typeof(SOLRITRAMenu));
            SOLRITRAMenu copia;
            using (var ms = new MemoryStream())
            {
                serializer.WriteObject(ms, menu);
                ms.Position = 0;
                copia = (SOLRITRAMenu)serializer.ReadObject(ms);
            }

            Assert.Equal(42, copia.TagMenu);
            Assert.Equal(Controller, copia.ClassName);
            // Index 1 is itemB, which checks that item order survives the round trip.
            var item = copia.Pages[0].Groups[0].Items[1];
            Assert.Equal("itemB", item.Name);
            Assert.Equal("32", item.Tag);
            Assert.Equal("P", copia.Pages[0].Groups[0].Items[0].Policies.Single().Caption);
        }
    }
}
