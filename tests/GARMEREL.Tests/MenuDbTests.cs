/*
 * Seeds the security tables for a test system code, Z9, and checks the menu server against them.
 * MenuDbTestsController builds the ribbon whose tags the seeded rows refer to, and the GMENU row
 * names this controller by assembly and class. The test constructor clears and reloads the Z9 rows
 * before each test. Each test then queries SOLRITRAMenuServer by module tag 990100 with a context
 * for one of three users: menuok with a profile, menusup as supervisor, or menusem with no rows at
 * all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARMEREL.Lib;
using MySql.Data.MySqlClient;
using GARMEREL.Lib.Server;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Controlador de menu do módulo de teste Z9 (GMENU 990100): página, grupo, um item com subitem e outro item.
    /// </summary>
    public class MenuDbTestsController : SOLRITRAMenuBaseController
    {
        protected override void OnInitialize()
        {
            // These Tag values must equal the TAGMENU values in GAUTZMENU, because those rows
            // decide which entries a profiled user sees.
            var page = new SOLRITRAMenuRibbonPage { Name = "paginaTeste", Text = "Página de teste", Tag = "990101" };
            var group = new SOLRITRAMenuRibbonPageGroup { Name = "grupoTeste", Text = "Grupo de teste", Tag = "990102" };
            var permitido = new SOLRITRAMenuItem { Name = "itemPermitido", Text = "Item permitido", Tag = "990103", ActionName = "ActPermitido" };
            // The subitem sits under the permitted item, which makes that item non-selectable in
            // the functionality tree.
            permitido.Items.Add(new SOLRITRAMenuItem { Name = "subItem", Text = "Subitem", Tag = "990105", ActionName = "ActSub" });
            group.Items.Add(permitido);
            // Tag 990104 has no GAUTZMENU row, so profiled users never get this item. Adding it
            // after the permitted item fixes the order the tests expect.
            group.Items.Add(new SOLRITRAMenuItem { Name = "itemNegado", Text = "Item negado", Tag = "990104", ActionName = "ActNegado" });
            page.Groups.Add(group);
            Menu.Pages.Add(page);
        }
    }

    /// <summary>
    /// Servidor de menu no MariaDB: o menu do usuário segue GPERMIS (módulo) e GAUTZMENU do seu perfil (itens), o do
    /// supervisor do sistema tem todos os itens;
    /// a árvore de funcionalidades do módulo aninha página, grupo, item e subitem.
    /// </summary>
    public class MenuDbTests : IDisposable
    {
        private const string TagModulo = "990100";

        /// <summary>
        /// xUnit creates a new instance for each test, so this setup runs before every test method.
        /// </summary>
        public MenuDbTests()
        {
            CriticalLogTests.MontaBroker();
            CriticalLogTests.EntraNoContexto("menuok");
            // As tabelas de segurança não têm colunas de controle: a carga vai direto pelo driver
            using (var conexao = new MySqlConnection(MariaDbTests.ConnectionString))
            {
                conexao.Open();
                var sql = new List<string>();
                // Deleting every Z9 row first makes each load start from the same state, even if
                // an earlier run left rows behind.
                foreach (string tabela in new[] { "GMODULO", "GMENU", "GPERMIS", "GPERFIL", "GUSRPERFIL", "GAUTZMENU" })
                    sql.Add("DELETE FROM " + tabela + " WHERE CODSISTEMA = 'Z9'");
                sql.Add("INSERT INTO GMODULO (CODSISTEMA, CLASSNAME, MODULECAPTION, LOADORDER, ACTIVE) VALUES ('Z9', 'GARMEREL.Tests.ModuloZ9', 'Módulo Z9', 1, 1)");
                sql.Add("INSERT INTO GMENU (TAGMENU, CODSISTEMA, ASSEMBLYNAME, CLASSNAME, CLASSNAMERIBBON, MENUTYPE) " +
                        "VALUES (990100, 'Z9', 'GARMEREL.Tests', 'GARMEREL.Tests.MenuDbTestsController', 'GARMEREL.Tests.ModuloZ9', 0)");
                // menuok has SUPERVISOR 0 and relies on its profile. menusup has SUPERVISOR 1 and
                // no profile. menusem has no GPERMIS row at all.
                sql.Add("INSERT INTO GPERMIS (CODCOLIGADA, CODSISTEMA, CODUSUARIO, SUPERVISOR) VALUES (1, 'Z9', 'menuok', 0), (1, 'Z9', 'menusup', 1)");
                sql.Add("INSERT INTO GPERFIL (CODSISTEMA, CODPERFIL, NOME, STATUS) VALUES ('Z9', 'PERFILZ9', 'Perfil Z9', 1)");
                sql.Add("INSERT INTO GUSRPERFIL (CODCOLIGADA, CODSISTEMA, CODUSUARIO, CODPERFIL) VALUES (1, 'Z9', 'menuok', 'PERFILZ9')");
                // O perfil autoriza a página, o grupo, o item permitido e o seu subitem; não o item negado (990104)
                sql.Add("INSERT INTO GAUTZMENU (CODSISTEMA, CODPERFIL, TAGMENU, PERMISSOES) VALUES " +
                        "('Z9', 'PERFILZ9', 990101, 'S'), ('Z9', 'PERFILZ9', 990102, 'S'), ('Z9', 'PERFILZ9', 990103, 'S'), ('Z9', 'PERFILZ9', 990105, 'S')");
                foreach (string comando in sql)
                    using (var cmd = new MySqlCommand(comando, conexao))
                        cmd.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            // Sets the context data to null after each test.
            SOLRITRAContextManager.SetContextData(null);
        }

        private static SOLRITRAContext Contexto(string usuario)
        {
            // CodColigada 1 and CodSistema Z9 match the seeded rows; only the user changes between
            // tests.
            return new SOLRITRAContext { CodColigada = 1, CodUsuario = usuario, CodSistema = "Z9" };
        }

        [Fact]
        public void MenuDoUsuario_TemOsItensQueOPerfilAutorizaENaoOsOutros()
        {
            using (var server = new SOLRITRAMenuServer())
            {
                // O cliente navega pelo menu: o módulo, as páginas do módulo, os grupos da página e os itens do grupo
                APIMenuItem modulo = Assert.Single(server.GetMenuWithPermis(Contexto("menuok"), new[] { TagModulo }).MenuItems);
                Assert.Equal("Módulo Z9", modulo.Name);
                APIMenuItem pagina = Assert.Single(server.GetMenuWithPermis(Contexto("menuok"), new[] { TagModulo }, modulo.Id).MenuItems);
                Assert.Equal("Página de teste", pagina.Name);

                APIMenuItem grupo = Assert.Single(server.GetMenuWithPermis(Contexto("menuok"), new[] { TagModulo }, pagina.Id).MenuItems);
                Assert.Equal("Grupo de teste", grupo.Name);

                List<APIMenuItem> itens = server.GetMenuWithPermis(Contexto("menuok"), new[] { TagModulo }, grupo.Id).MenuItems;
                // Only the permitted item comes back, because 990104 has no GAUTZMENU row for
                // PERFILZ9.
                Assert.Equal(new[] { "Item permitido" }, itens.Select(i => i.Name).ToArray());
            }
        }

        [Fact]
        public void MenuDoSupervisor_SemPerfil_TemTodosOsItensDoSistema()
        {
            using (var server = new SOLRITRAMenuServer())
            {
                APIMenuItem modulo = Assert.Single(server.GetMenuWithPermis(Contexto("menusup"), new[] { TagModulo }).MenuItems);
                APIMenuItem pagina = Assert.Single(server.GetMenuWithPermis(Contexto("menusup"), new[] { TagModulo }, modulo.Id).MenuItems);
                APIMenuItem grupo = Assert.Single(server.GetMenuWithPermis(Contexto("menusup"), new[] { TagModulo }, pagina.Id).MenuItems);

                List<APIMenuItem> itens = server.GetMenuWithPermis(Contexto("menusup"), new[] { TagModulo }, grupo.Id).MenuItems;
                // With no profile, the supervisor flag alone gives both items, in controller
                // order.
                Assert.Equal(new[] { "Item permitido", "Item negado" }, itens.Select(i => i.Name).ToArray());
            }
        }

        [Fact]
        public void MenuDoUsuario_SemPermissaoNoSistema_NaoTemOModulo()
        {
            using (var server = new SOLRITRAMenuServer())
                Assert.Empty(server.GetMenuWithPermis(Contexto("menusem"), new[] { TagModulo }).MenuItems);
        }

        [Fact]
        public void ArvoreDeFuncionalidades_DoModuloAninhaPaginaGrupoItemESubitem()
        {
            using (var server = new SOLRITRAMenuServer())
            {
                // The tree comes back fully nested from one call, whereas the menu is fetched one
                // level at a time.
                SystemFunctionality modulo = Assert.Single(server.GetFunctionalitiesByModule(TagModulo));
                Assert.Equal("Módulo Z9", modulo.Name);

                SystemFunctionality pagina = Assert.Single(modulo.Itens);
                SystemFunctionality grupo = Assert.Single(pagina.Itens);
                Assert.Equal(new[] { "page", "group" }, new[] { pagina.Type, grupo.Type });
                Assert.Equal(new[] { "Item permitido", "Item negado" }, grupo.Itens.Select(i => i.Name).ToArray());
                Assert.Equal("Subitem", Assert.Single(grupo.Itens[0].Itens).Name);
                Assert.False(grupo.Itens[0].IsSelectable); // tem subitem
            }
        }
    }
}
