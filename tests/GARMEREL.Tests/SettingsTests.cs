/*
 * Checks how Settings resolves an option. A value from a registered adapter wins over the
 * ConfigOptionsAttribute default. An option with no value comes back as the attribute's default,
 * already typed as int, bool or string. The last test ties the version isolation key to the
 * complete version string.
 */
using System.Collections.Specialized;
using GARMEREL.Lib.Cache.IsolationProviders;
using GARMEREL.Lib.ConfigOptions;
using GARMEREL.Lib.Server;
using GARMEREL.Lib.Version;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Configurações (Settings): valor dos adapters, padrão do ConfigOptionsAttribute; versão carregada pelo nome.
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void ValorDasAppSettings_VenceOPadraoDoAtributo()
        {
            var settings = new Settings();
            // This read happens before any adapter is registered. Registering one afterwards must
            // discard the value already read, so the later read sees 9090.
            settings.GetValue<int>(RMSCONFIGOPTIONSENUM.PORT);

            var adapter = new SOLRITRAAppConfigAdapter();
            // The lowercase key "port" must still match the PORT option for the assertion below to
            // hold.
            adapter.RegisterSetting(new NameValueCollection { { "port", "9090" } });
            settings.RegisterAdapter(adapter);

            Assert.Equal(9090, settings.GetValue<int>(RMSCONFIGOPTIONSENUM.PORT));
        }

        [Fact]
        public void OpcaoNaoInformada_DevolveOPadraoNoTipoDoAtributo()
        {
            var settings = new Settings();

            object port = settings.GetValue(RMSCONFIGOPTIONSENUM.PORT);
            object allowChange = settings.GetValue(RMSCONFIGOPTIONSENUM.ALLOWCHANGEALIASESONCLIENT);
            object host = settings.GetValue(RMSCONFIGOPTIONSENUM.HOST);

            Assert.Equal(8050, Assert.IsType<int>(port));
            Assert.True(Assert.IsType<bool>(allowChange));
            Assert.Equal("localhost", Assert.IsType<string>(host));
        }

        [Fact]
        public void IsolamentoPorVersao_CarregaSOLRITRAVersionPeloNome()
        {
            Assert.Equal(SOLRITRAVersion.GetCompleteVersion(), new VersionIsolationProvider().GetIsolationKey());
        }
    }
}
