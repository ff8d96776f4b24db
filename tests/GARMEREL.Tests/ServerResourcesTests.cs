/*
 * Reads strings from the embedded resources of the server and data assemblies and compares them
 * with the expected Portuguese text. A missing key or a changed message makes these tests fail.
 */
using Xunit;
using DataResources = GARMEREL.Lib.Data.Properties.Resources;
using ServerResources = GARMEREL.Lib.Server.Properties.Resources;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Textos dos recursos de GARMEREL.Lib.Server e GARMEREL.Lib.Data, lidos dos .resx embutidos.
    /// </summary>
    public class ServerResourcesTests
    {
        [Fact]
        public void Server_ChaveResolveParaOTexto()
        {
            Assert.Equal("Usuário não cadastrado.", ServerResources.SLibErrorLoginMessage_UsuarioNaoCadastrado);
        }

        [Fact]
        public void Data_ChaveResolveParaOTexto()
        {
            Assert.Equal("Nenhuma coluna selecionada.", DataResources.SLibValidNoneColumnsSelected);
        }

        [Fact]
        public void Server_ErroAoCarregarMenu_FormataComoOChamador()
        {
            // SOLRITRAMenuServer: string.Format(SLibErroAoCarregarMenu, MODULECAPTION, TAGMENU, codeController)
            Assert.Equal("Erro ao carregar o menu do módulo Globais (tag mnuGlb, controlador GlbController).",
                string.Format(ServerResources.SLibErroAoCarregarMenu, "Globais", "mnuGlb", "GlbController"));
        }
    }
}
