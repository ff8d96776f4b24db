/*
 * Integration tests that create servers by id through a broker built from the assemblies, against
 * the MySql test database, under a login-as-service context. The constructor resets broker data
 * when a locale module type is unknown, builds the broker and sets the server flag in the app
 * domain. It also seeds login data and a test user, saves the current integration configuration
 * and sets the service login context. Dispose restores that configuration, the context and the
 * thread principal. Each test seeds its own rows, and GParams and Auditoria clear the caches that
 * could otherwise hide those changes. A separate class checks that the update handler downloads a
 * file from a locally started host service byte for byte.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Fluig.Identity;
using GARMEREL.Lib;
using GARMEREL.Lib.Communication.FluigIdentity;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.GParams;
using GARMEREL.Lib.Interfaces;
using GARMEREL.Lib.Interfaces.ExternalApplication;
using GARMEREL.Lib.LicenseServer;
using GARMEREL.Lib.LoginAsService.IService;
using GARMEREL.Lib.Server;
using GARMEREL.Lib.Update;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Servidores que o código cria pelo id (integração SAML, parâmetros Google, provedores OAuth2, Fluig Identity, linha de
    /// produto do LS003, acesso a dados sensíveis), pelo broker montado dos assemblies como o Host o monta, no MariaDB,
    /// com o contexto do login como serviço.
    /// </summary>
    public class IntegracoesTests : IDisposable
    {
        private const string Alias = "CorporeRM";
        private readonly IDbServices _dbs = SOLRITRAFluentFactory.Current.DbServices("MySql.Data.MySqlClient", MariaDbTests.ConnectionString);
        private readonly System.Security.Principal.IPrincipal _principalOriginal = Thread.CurrentPrincipal;
        private readonly object _configuracaoFluig;

        public IntegracoesTests()
        {
            // When the broker does not know SOLRITRALocaleModule, its non-public static BrokerData
            // is set to null by reflection before MontaBroker runs.
            if (SOLRITRABroker.GetObjectType("SOLRITRALocaleModule") == null)
                typeof(SOLRITRABroker).GetProperty("BrokerData", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            CriticalLogTests.MontaBroker();
            // Sets the $BROKER$SERVER app domain slot to "1" before any server is created.
            AppDomain.CurrentDomain.SetData("$BROKER$SERVER", "1");
            LoginServerFixture.Semear();
            // With SkipControlColumns set, the inserts below name no control columns.
            _dbs.SkipControlColumns = true;
            _dbs.QueryExec("DELETE FROM GUSUARIO WHERE CODUSUARIO = 'ztinteg'");
            // Test user with two distinct ids, USERID 'zt.rm' and USERIDFLUIGIDENTITY
            // 'zt.identity', which the SAML test tells apart.
            _dbs.QueryExec("INSERT INTO GUSUARIO (CODUSUARIO, NOME, STATUS, USERID, USERIDFLUIGIDENTITY) VALUES ('ztinteg', 'Integração', 1, 'zt.rm', 'zt.identity')");
            // Saved so Dispose can write the original value back, whatever it was, null included.
            _configuracaoFluig = _dbs.QueryValue(null, "SELECT FLUIGCONFIGURATION FROM GPARAMS");
            using (var login = SOLRITRABroker.CreateObject<IRMSLoginAsServiceModule>("SOLRITRALoginAsServiceModule"))
                SOLRITRAContextManager.SetContextData(login.ExecuteService(Alias, "RMServices"));
        }

        public void Dispose()
        {
            // Clears the integration type and restores the saved configuration through GParams, so
            // the parameter cache is cleared as well.
            GParams("FLUIGTIPOINTEGRACAO = NULL, FLUIGCONFIGURATION = :1", _configuracaoFluig);
            _dbs.Dispose();
            // Context and thread principal are reset after the connection is closed, so later
            // tests do not inherit this login.
            SOLRITRAContextManager.SetContextData(null);
            Thread.CurrentPrincipal = _principalOriginal;
        }

        /// <summary> Altera GPARAMS (as colunas do Fluig não entram no CRC) e limpa o cache dos parâmetros. </summary>
        private void GParams(string set, params object[] valores)
        {
            // The set text is pasted into the SQL; the values fill :1, :2 and so on by position.
            _dbs.QueryExec("UPDATE GPARAMS SET " + set, valores);
            using (var gparams = new GParamsModule())
            {
                gparams.SetDbServices(_dbs);
                // Clearing the cache makes servers created afterwards read the updated row.
                gparams.ClearGParamsCache();
            }
        }

        [Fact]
        public void Saml_TipoDeIntegracaoDoGparams_EscolheOUsuarioDoFluig_SessaoDoLoginFluigValeUmaVez()
        {
            // Integration type 1 with a base address on a local port; the assertions below only
            // read these settings back.
            GParams("FLUIGTIPOINTEGRACAO = 1, FLUIGCONFIGURATION = '{\"baseAddress\":\"http://127.0.0.1:9/\"}'");
            using (var mdi = SOLRITRABroker.CreateServer<IRMMdiServer>("RMMdiServer"))
            using (var fluig = SOLRITRABroker.CreateServer<IRMSFluigIntegrationServer>("SOLRITRAFluigIntegrationServer"))
            {
                // Opcional: não obrigatória; o usuário no Fluig é o do Fluig Identity
                Assert.Equal(new Dictionary<string, object> { { "UseSAMLIntegrationRequired", false }, { "GetBaseAddress", "http://127.0.0.1:9/" } },
                    mdi.GetServerPropertiesToMDIMain("UseSAMLIntegrationRequired", "GetBaseAddress")["IntegrationInfo"]);
                // With integration type 1 the identity id 'zt.identity' is returned.
                Assert.Equal("zt.identity", fluig.GetMatriculaByCodUsuario("ztinteg"));

                GParams("FLUIGTIPOINTEGRACAO = NULL");
                // Once the type is cleared, the same user maps to USERID 'zt.rm'.
                Assert.Equal("zt.rm", fluig.GetMatriculaByCodUsuario("ztinteg"));
            }

            // Sessão do login vindo do Fluig: vale uma vez, para o usuário que a criou
            SOLRITRALoginErrorCode codigo;
            string mensagem;
            using (IRMSLoginServer login = SOLRITRABroker.CreateServerLogin())
            {
                // The web login makes ztlogin_ok the context user, so the session created next
                // belongs to that user.
                SOLRITRAContextManager.SetContextData(login.ExecuteWeb(Alias, "ztlogin_ok", LoginServerFixture.Senha, "127.0.0.1", out codigo, out mensagem));
                using (var saml = SOLRITRABroker.CreateServer<IRMSSAMLIntegration>("RMSSAMLIntegration"))
                    saml.CreateSessionLogin("zt-req-" + Guid.NewGuid());
                string sessao = Convert.ToString(_dbs.QueryValue(null, "SELECT ID FROM GSESSAOFLUIG WHERE USERNAME = 'ztlogin_ok' AND ID LIKE 'zt-req-%'"));
                // The first login with the session succeeds for the user who created it.
                Assert.Equal("ztlogin_ok", login.ExecuteFluig(Alias, "ztlogin_ok", sessao, "127.0.0.1", out codigo, out mensagem)?.Identity.Name);
                // A second login with the same session returns null, so the session works once.
                Assert.Null(login.ExecuteFluig(Alias, "ztlogin_ok", sessao, "127.0.0.1", out codigo, out mensagem));
            }
        }

        [Fact]
        public void ParametrosGoogle_ProxyDaColigada()
        {
            _dbs.QueryExec("DELETE FROM GPARAMSGOOGLE WHERE CODCOLIGADA = 99");
            // The row exists only for company 99.
            _dbs.QueryExec("INSERT INTO GPARAMSGOOGLE (CODCOLIGADA, SERVERPROXY, PORTPROXY, USERPROXY, DOMAIN) VALUES (99, 'proxy.empresa', 3128, 'zt', 'EMPRESA')");
            using (var google = SOLRITRABroker.CreateServer<IRMSGoogleParametersServer>("SOLRITRAGoogleParametersServer"))
            {
                System.Data.DataRow proxy = google.GetParameters(99).Rows[0];
                // PortProxy is converted to int so the comparison does not depend on the column's
                // provider type.
                Assert.Equal(new object[] { "proxy.empresa", 3128, "zt", "EMPRESA" },
                    new[] { proxy["ServerProxy"], Convert.ToInt32(proxy["PortProxy"]), proxy["UserProxy"], proxy["Domain"] });
                // Company 1 has no row, which yields an empty table rather than an error.
                Assert.Empty(google.GetParameters(1).Rows);
            }
        }

        [Fact]
        public void LoginOAuth2_ProvedorDeGoauthserver_EhEncontrado()
        {
            _dbs.QueryExec("DELETE FROM GOAUTHSERVER WHERE ID IN (901, 902)");
            _dbs.QueryExec("INSERT INTO GOAUTHSERVER (CODSERVICO, ID, PROVIDERTYPE, CLIENTID, USERINFOENDPOINT, MATCHFIELDRM, MATCHFIELDPROVIDER) " +
                           "VALUES ('ZTPROVEDOR', 901, 0, 'zt-app', 'http://127.0.0.1:9/userinfo', 1, 1)");
            SOLRITRALoginErrorCode codigo;
            string mensagem;
            using (var login = SOLRITRABroker.CreateServer<IRMSLoginServerOAuthProviders>("SOLRITRALoginServer"))
            {
                // Id 902 was deleted and never inserted, so the login reports
                // ProvedorOAuthInvalido.
                Assert.Null(login.ExecuteOAuthProvider(Alias, "token", 902, out codigo, out mensagem));
                Assert.Equal(SOLRITRALoginErrorCode.ProvedorOAuthInvalido, codigo);

                // O provedor 901 existe: o login segue até pedir o usuário ao endereço de UserInfo dele (fechado)
                Assert.Null(login.ExecuteOAuthProvider(Alias, "token", 901, out codigo, out mensagem));
                // Provider 901 is found, but its userinfo endpoint is a local address that gives
                // no user, so the failure is reported as ErroDesconhecido instead of an invalid
                // provider.
                Assert.Equal(SOLRITRALoginErrorCode.ErroDesconhecido, codigo);
            }
        }

        [Fact]
        public void LoginFluigIdentity_SenhaCertaEntra_SenhaErradaNao()
        {
            // In-process identity server holding test users; its address and companyId 7, matching
            // the user, go into the configuration.
            using (var identity = new FluigIdentityServidor())
            {
                identity.Usuarios.Add(new UsuarioIdentity { CompanyId = "7", Login = "ztlogin_ok", Senha = "Identity#1" });
                GParams("FLUIGCONFIGURATION = :1", "{\"baseAddress\":\"" + identity.Endereco + "\",\"companyId\":\"7\"}");
                SOLRITRALoginErrorCode codigo;
                string mensagem;
                using (IRMSLoginServer login = SOLRITRABroker.CreateServerLogin())
                {
                    Assert.Equal("ztlogin_ok", login.ExecuteFluigIdentity(Alias, "ztlogin_ok", "Identity#1", "127.0.0.1", out codigo, out mensagem)?.Identity.Name);
                    // The shared fixture password is not the identity password, so this login
                    // returns null with PermissaoUsuarioNaoEncontrada.
                    Assert.Null(login.ExecuteFluigIdentity(Alias, "ztlogin_ok", LoginServerFixture.Senha, "127.0.0.1", out codigo, out mensagem));
                    Assert.Equal(SOLRITRALoginErrorCode.PermissaoUsuarioNaoEncontrada, codigo);
                }
            }
        }

        [Fact]
        public void LinhaDeProduto_CodigosComerciaisDosSistemas()
        {
            _dbs.QueryExec("DELETE FROM GSISTEMA WHERE CODSISTEMA = 'Z'");
            _dbs.QueryExec("INSERT INTO GSISTEMA (CODSISTEMA, CODSISTCOMERCIAL, NOMESISTEMA) VALUES ('Z', 'ZT-EXTRA', 'Teste')");
            try
            {
                using (var servidor = SOLRITRABroker.CreateServer<IRMSProductLineExtraContent>("SOLRITRAProductLineExtraContentServer"))
                    Assert.Contains("ZT-EXTRA", servidor.GetProductLineExtraContent().Split(';'));
            }
            finally
            {
                // Removed in finally so the extra system does not stay in the table for other
                // tests.
                _dbs.QueryExec("DELETE FROM GSISTEMA WHERE CODSISTEMA = 'Z'");
            }
        }

        [Fact]
        public void ConsultaSql_QueLeCampoSensivel_GravaOAcessoNoLogDaProtecaoDeDados()
        {
            _dbs.QueryExec("DELETE FROM GCONSSQL WHERE CODSENTENCA = 'ZTSENS.01'");
            _dbs.QueryExec("INSERT INTO GCONSSQL (CODCOLIGADA, APLICACAO, CODSENTENCA, TITULO, SENTENCA) " +
                           "VALUES (0, 'G', 'ZTSENS.01', 'Sensível', 'SELECT CODUSUARIO, EMAIL FROM GUSUARIO WHERE CODUSUARIO = ''ztinteg''')");
            _dbs.QueryExec("DELETE FROM GDIC WHERE TABELA = 'GUSUARIO' AND COLUNA IN ('EMAIL', 'SENHA')");
            // SENHA is also marked but not selected, so the log entry must name only
            // GUSUARIO.EMAIL.
            _dbs.QueryExec("INSERT INTO GDIC (TABELA, COLUNA, SENSIVEL) VALUES ('GUSUARIO', 'EMAIL', 1), ('GUSUARIO', 'SENHA', 1)");
            // Earlier log rows for this routine are removed so the single-value query below reads
            // this run's entry.
            _dbs.QueryExec("DELETE FROM GDATAPROTECTIONREADLOG WHERE ROUTINE LIKE 'GCONSSQL 0/G/ZTSENS.01%'");
            // Auditing is switched on before the query runs and off again in finally.
            Auditoria(true);
            try
            {
                using (var consulta = SOLRITRABroker.CreateServer<IRMSConsSQLExecServer>("SOLRITRAConsSQLExecServer"))
                    Assert.Single(consulta.ExecSQL(0, "G", "ZTSENS.01", "mestre").Rows);
                // The routine text has the form "GCONSSQL company/application/code: table.column",
                // here listing only the sensitive column read.
                Assert.Equal("GCONSSQL 0/G/ZTSENS.01: GUSUARIO.EMAIL", Convert.ToString(_dbs.QueryValue(null,
                    "SELECT ROUTINE FROM GDATAPROTECTIONREADLOG WHERE ROUTINE LIKE 'GCONSSQL 0/G/ZTSENS.01%' AND USERNAME = 'RMServices'")));
            }
            finally
            {
                Auditoria(false);
                _dbs.QueryExec("DELETE FROM GDIC WHERE TABELA = 'GUSUARIO' AND COLUNA IN ('EMAIL', 'SENHA')");
            }
        }

        /// <summary> Liga ou desliga a auditoria (ZAUDITCONFIG), que fica em cache por banco (DbServices.LogAuditoriaAtivo). </summary>
        private void Auditoria(bool ligada)
        {
            // The table is emptied first, so at most the single row below remains.
            _dbs.QueryExec("DELETE FROM ZAUDITCONFIG");
            if (ligada)
                _dbs.QueryExec("INSERT INTO ZAUDITCONFIG (AUDITSCHEMANAME, STATUS) VALUES ('TOTVSAUDIT', 1)");
            // The cache is a non-public static field of DbServices read by reflection; the entry
            // for this database id is removed so the new setting is not hidden by a cached value.
            var cache = (GARMEREL.Lib.Cache.IRMSCacheService)typeof(DbServices).GetField("_enabledAuditLogCache", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            cache.Remove("AUDITOLOGDB|" + _dbs.DatabaseId);
        }
    }

    /// <summary>
    /// Atualização do cliente pelo Host: o SOLRITRAHostUpdateHandler chama por WCF o SOLRITRAUpdateServer que o Host publica.
    /// </summary>
    [Collection("Host")]
    public class AtualizacaoHostTests
    {
        [Fact]
        public void Atualizacao_ClienteBaixaUmArquivoDoHostEmPartes()
        {
            // A unique temp file name per run, deleted in finally.
            string destino = Path.Combine(Path.GetTempPath(), "ztupdate_" + Guid.NewGuid() + ".dll");
            // Starts a host service on loopback for this scope; the handler connects to port 18051
            // on it.
            using (new SOLRITRAAzureHostService("127.0.0.1"))
            using (var atualizacao = new SOLRITRAHostUpdateHandler("127.0.0.1:18051"))
            {
                Assert.True(atualizacao.IsActive());
                // Picks the server-layer library from the file list of the Server layer.
                SOLRITRAUpdateFile arquivo = atualizacao.LoadFileList(SOLRITRAUpdateLayer.Server).Find("GARMEREL.Lib.Server.dll");
                try
                {
                    // The progress callback returns false on every call.
                    Assert.True(atualizacao.Download(arquivo, destino, progresso => false));
                    // The downloaded bytes must equal the file at the listed relative path under
                    // the test base directory.
                    Assert.Equal(File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, arquivo.FilePath)), File.ReadAllBytes(destino));
                }
                finally
                {
                    File.Delete(destino);
                }
            }
        }
    }
}
