/*
 * Exercises private menu-building methods of SOLRITRAMenuServer through reflection, on an instance
 * created without running any constructor. One test builds a small in-memory menu and passes its
 * pages to AddPages. The menu has a page, a group, an item with a subitem, and a leaf with one
 * policy. The test then checks the SystemFunctionality tree that AddPages fills and walks it with
 * FindSubItems. The other test passes three GMENUHTML-shaped rows to GetChildrenHtmlItem, once
 * with and once without the policy flag. Both tests depend on the private method names and
 * parameter order staying as shown.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using GARMEREL.Lib;
using GARMEREL.Lib.Server;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Servidor de menu sem banco: árvore de funcionalidades montada a partir de um menu em memória
    /// e filtro das políticas no menu HTML sobre linhas de GMENUHTML em memória.
    /// </summary>
    public class MenuServerTests
    {
        #region Auxiliares

        /// <summary>
        /// Private instance methods are looked up with these flags. If a method is renamed or made
        /// static, GetMethod returns null and the following Invoke throws a NullReferenceException.
        /// </summary>
        private const BindingFlags Privado = BindingFlags.Instance | BindingFlags.NonPublic;

        // O servidor é criado sem o construtor: os métodos testados não usam banco nem contexto
        private static SOLRITRAMenuServer NovoServidor()
            => (SOLRITRAMenuServer)FormatterServices.GetUninitializedObject(typeof(SOLRITRAMenuServer));

        /// <summary>
        /// In this tree, item has the child sub, while folha has no child items but one policy with
        /// Tag 41. Each of the two nodes is therefore non-selectable for a different reason.
        /// </summary>
        private static SOLRITRAMenu NovoMenu()
        {
            var menu = new SOLRITRAMenu { Name = "menu", ClassName = "Teste.MenuController", ModuleCode = "G" };
            var page = new SOLRITRAMenuRibbonPage { Name = "pagina", Text = "Página", Tag = "10" };
            var group = new SOLRITRAMenuRibbonPageGroup { Name = "grupo", Text = "Grupo", Tag = "20" };
            var item = new SOLRITRAMenuItem { Name = "item", Text = "Item", Tag = "30", ActionName = "ActItem" };
            var sub = new SOLRITRAMenuItem { Name = "sub", Text = "Sub", Tag = "31", ActionName = "ActSub" };
            item.Items.Add(sub);
            var folha = new SOLRITRAMenuItem { Name = "folha", Text = "Folha", Tag = "40", ActionName = "ActFolha" };
            folha.Policies.Add(new SOLRITRAMenuPolicy { Name = "Incluir", Caption = "Incluir", Tag = 41 });
            group.Items.Add(item);
            group.Items.Add(folha);
            page.Groups.Add(group);
            menu.Pages.Add(page);
            return menu;
        }

        #endregion

        [Fact]
        public void ArvoreDeFuncionalidades_AninhaPaginaGrupoItemSubitemEPolitica()
        {
            var server = NovoServidor();
            var menu = NovoMenu();
            var raiz = new List<SystemFunctionality>();

            // The arguments follow the private signature in order: the pages, the list to fill, a
            // system code, the module code and the controller class name. The assertions below
            // expect one node per page to be appended to raiz.
            typeof(SOLRITRAMenuServer).GetMethod("AddPages", Privado).Invoke(server,
                new object[] { menu.Pages.OfType<SOLRITRAMenuRibbonPage>(), raiz, "G", menu.ModuleCode, menu.ClassName });

            var pagina = Assert.Single(raiz);
            Assert.Equal("page", pagina.Type);
            var grupo = Assert.Single(pagina.Itens);
            Assert.Equal("group", grupo.Type);
            Assert.Equal(new[] { "Item", "Folha" }, grupo.Itens.Select(i => i.Name).ToArray());

            var item = grupo.Itens[0];
            Assert.Equal("action", item.Type);
            Assert.False(item.IsSelectable);                       // tem subitem
            Assert.Equal("Sub", Assert.Single(item.Itens).Name);

            var folha = grupo.Itens[1];
            Assert.False(folha.IsSelectable);                      // tem política
            var politicas = Assert.Single(folha.Itens);            // raiz das políticas do item
            Assert.Equal("police", politicas.Type);
            Assert.Equal("Incluir", Assert.Single(politicas.Itens).Name);
            // The policy's integer Tag comes back as PermissionId on its functionality node.
            Assert.Equal(41, politicas.Itens[0].PermissionId);

            // FindSubItems percorre a árvore inteira pelos SubItens
            Assert.Contains(server.FindSubItems(raiz), f => f.Name == "Sub");
            Assert.Contains(server.FindSubItems(raiz), f => f.Name == "Incluir");
            // Comparing the count with the count of distinct Ids checks that every node returned
            // by the flattened walk has its own Id. Any duplicate would make the distinct count
            // smaller.
            Assert.Equal(server.FindSubItems(raiz).Count(), server.FindSubItems(raiz).Select(f => f.Id).Distinct().Count());
        }

        [Fact]
        public void MenuHtml_SemPoliticas_OmiteAsLinhasDePolitica()
        {
            var dt = new DataTable("GMENUHTML");
            // Every column is typed string, so ISPOLICY holds the text "0" or "1" rather than a
            // number.
            foreach (var col in new[] { "ID", "PARENTID", "CODSISTEMA", "CAPTION", "PATH", "SECURITYID", "EXECUTIONID", "ISPOLICY" })
                dt.Columns.Add(col, typeof(string));
            // Row 1 is the parent. Rows 2 and 3 both have PARENTID 1 and differ only in ISPOLICY,
            // so the include-policies flag is the only thing that can separate them.
            dt.Rows.Add("1", "0", "G", "Raiz", "", "100", "", "0");
            dt.Rows.Add("2", "1", "G", "Opção", "/op", "101", "", "0");
            dt.Rows.Add("3", "1", "G", "Política", "", "102", "", "1");
            var rows = dt.Select().AsEnumerable();
            var metodo = typeof(SOLRITRAMenuServer).GetMethod("GetChildrenHtmlItem", Privado);

            // The arguments are the rows, the parent ID whose children are collected, and whether
            // policy rows are included. Each call gets a fresh uninitialized server, so no state
            // carries over between calls.
            var semPoliticas = (List<SOLRITRAMenuItemHtml>)metodo.Invoke(NovoServidor(), new object[] { rows, "1", false });
            var comPoliticas = (List<SOLRITRAMenuItemHtml>)metodo.Invoke(NovoServidor(), new object[] { rows, "1", true });

            Assert.Equal(new[] { "Opção" }, semPoliticas.Select(i => i.Caption).ToArray());
            Assert.Equal(new[] { "Opção", "Política" }, comPoliticas.Select(i => i.Caption).ToArray());
        }
    }
}
