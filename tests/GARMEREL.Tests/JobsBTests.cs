/*
 * Runs product server code against a live MariaDB database: parameter caching through
 * GCACHEPARAMS, user grid preferences, the data-protection dictionary and read log, NPS answer
 * history, tenant creation in GPARAMS, auto-increment counters and CEP lookup. xUnit builds a new
 * instance for each test, so the constructor runs before every test. It rebuilds the broker
 * catalog when the locale module entry is missing, flags the AppDomain and sets an authenticated
 * context from a service login, so servers run as they would under the host. Most tests delete and
 * reinsert their own rows, keyed by 990001 or ZTJOBSB names, so reruns start from the same state.
 * Private static state such as broker data and the audit cache is reached by reflection, and
 * Dispose closes the connection and restores the thread principal.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading;
using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.DataProtection.Server;
using GARMEREL.Lib.GParams;
using GARMEREL.Lib.LoginAsService.IService;
using GARMEREL.Lib.Server;
using GARMEREL.Lib.Server.Nps;
using GARMEREL.Lib.Server.Snowden;
using Totvs.Snowden.ClientApi;
using Totvs.Snowden.Dto.Nps;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// No MariaDB, pelo código do produto: auto-incremento (GAUTOINC), CEP, parâmetros de aplicação
    /// (GCACHEPARAMS), preferências do usuário, proteção de dados (GDIC), NPS e multi-tenant (GPARAMS.TENANTID).
    /// </summary>
    public class JobsBTests : IDisposable
    {
        /// <summary>
        /// Alias given to the service login and to the multi-tenant executor.
        /// </summary>
        private const string Alias = "CorporeRM";
        /// <summary>
        /// Direct connection used to seed and check rows outside the code under test; closed in
        /// Dispose.
        /// </summary>
        private readonly IDbServices _dbs = SOLRITRAFluentFactory.Current.DbServices("MySql.Data.MySqlClient", MariaDbTests.ConnectionString);
        /// <summary>
        /// Captured before the service login replaces the thread principal, so Dispose can put it
        /// back.
        /// </summary>
        private readonly System.Security.Principal.IPrincipal _principalOriginal = Thread.CurrentPrincipal;

        public JobsBTests()
        {
            // Catálogo do broker montado dos assemblies (como o Host), dentro do Host: servidores e módulos criados localmente
            // (com o adaptador do app.config, como o Host; refeito se outro teste deixou só as suas entradas)
            if (SOLRITRABroker.GetObjectType("SOLRITRALocaleModule") == null)
            {
                // Runs only when the catalog lacks the locale module entry, which happens on the
                // first construction or after another class left a catalog holding only its own
                // entries.
                var configAdapter = new SOLRITRAAppConfigAdapter();
                configAdapter.RegisterSetting(System.Configuration.ConfigurationManager.AppSettings);
                GARMEREL.Lib.ConfigOptions.Settings.Default.RegisterAdapter(configAdapter);
                // Setting the private static BrokerData to null drops whatever catalog is present,
                // so MontaBroker fills it from nothing.
                typeof(SOLRITRABroker).GetProperty("BrokerData", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
                CriticalLogTests.MontaBroker();
            }
            // Set on every construction, whether or not the catalog was rebuilt.
            AppDomain.CurrentDomain.SetData("$BROKER$SERVER", "1");
            // Dados de apoio gravados sem as colunas de controle; o código testado grava com elas
            _dbs.SkipControlColumns = true;
            // Contexto autenticado do alias (login como serviço, com o CRC do login), como o servidor o recebe
            using (var login = SOLRITRABroker.CreateObject<IRMSLoginAsServiceModule>("SOLRITRALoginAsServiceModule"))
                SOLRITRAContextManager.SetContextData(login.ExecuteService(Alias, "RMServices"));
        }

        /// <summary> Entrada do broker para uma classe deste assembly (as do produto vêm do catálogo montado). </summary>
        internal static void Registrar(Type type)
        {
            // Same private static catalog the constructor built; an entry is inserted at position
            // 0 only when no type of that name is registered yet, so repeated calls from several
            // tests add one entry.
            var broker = (IRMSBrokerData)typeof(SOLRITRABroker).GetProperty("BrokerData", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            if (SOLRITRABroker.GetObjectType(type.Name) == null)
                broker.Data.Entries.Insert(0, new BrokerItem { Id = type.Name, FullClassName = type.FullName, Assembly = System.IO.Path.GetFileName(type.Assembly.Location), Type = "S" });
        }

        /// <summary>
        /// Closes the connection first, then restores the principal captured at construction.
        /// </summary>
        public void Dispose()
        {
            _dbs.Dispose();
            Thread.CurrentPrincipal = _principalOriginal;
        }

        #region Parâmetros de aplicação

        /// <summary> Classe de parâmetros de um sistema: um valor por linha de GPARAMETROSSISTEMA (CODIGO → VALOR). </summary>
        public class ParametrosTeste : SOLRITRAApplicationParamsBase
        {
            /// <summary>
            /// Maps Url to the GPARAMETROSSISTEMA row whose CODIGO is ZTJOBSB.URL, taking its
            /// VALOR.
            /// </summary>
            [AppParamsAttr("CODIGO", "ZTJOBSB.URL", "VALOR")]
            public string Url { get; set; }
        }

        /// <summary> Servidor de parâmetros do sistema, com o cache automático (GCACHEPARAMS). </summary>
        [SOLRITRAServerInfo("", "")]
        public class ParamsServerTeste : SOLRITRAParamsServer
        {
            /// <summary>
            /// Set in the constructor so every instance, including the one the broker creates by
            /// name, uses the GCACHEPARAMS cache.
            /// </summary>
            public ParamsServerTeste() { UseAutomaticCache = true; }

            protected override Type GetApplicationParamsType() => typeof(ParametrosTeste);

            /// <summary>
            /// Exposes the protected SetCacheModified so a test can mark an id as modified.
            /// </summary>
            public void MarcaModificado(string id) => SetCacheModified(id);

            /// <summary>
            /// The first parameter is the id passed to ReadParams: for "ZTJOBSB" the pattern is
            /// 'ZTJOBSB.%', which matches ZTJOBSB.URL.
            /// </summary>
            protected override void DoReadData(DataSet dataSet, params object[] parameters)
                => DBS.QueryFill(dataSet, "GPARAMETROSSISTEMA", "SELECT * FROM GPARAMETROSSISTEMA WHERE CODIGO LIKE :1", parameters[0] + ".%");
        }

        [Fact]
        public void Params_LidoDoCacheAteSerGravado_DepoisReleOValorGravado()
        {
            // ReadParams creates the server by class name, so the class needs a catalog entry.
            Registrar(typeof(ParamsServerTeste));
            _dbs.QueryExec("DELETE FROM GPARAMETROSSISTEMA WHERE ID = 990001");
            _dbs.QueryExec("INSERT INTO GPARAMETROSSISTEMA (ID, CODIGO, VALOR, TIPO) VALUES (990001, 'ZTJOBSB.URL', 'antes', 'S')");
            // Removing any GCACHEPARAMS mark left by an earlier run keeps that mark from changing
            // the first read.
            _dbs.QueryExec("DELETE FROM GCACHEPARAMS WHERE CLASSNAME = :1", typeof(ParametrosTeste).FullName);

            // First read comes from the database and fills the cache; the object is kept and saved
            // back further down.
            var lido = (ParametrosTeste)SOLRITRAApplicationParamsBase.ReadParams(nameof(ParamsServerTeste), "ZTJOBSB");
            Assert.Equal("antes", lido.Url);

            // Alterado no banco por fora: a leitura segue no cache, que GCACHEPARAMS não marcou como modificado
            _dbs.QueryExec("UPDATE GPARAMETROSSISTEMA SET VALOR = 'por fora' WHERE ID = 990001");
            Assert.Equal("antes", ((ParametrosTeste)SOLRITRAApplicationParamsBase.ReadParams(nameof(ParamsServerTeste), "ZTJOBSB")).Url);

            // Gravado pelo servidor: a linha é atualizada, GCACHEPARAMS marca a classe e a leitura seguinte traz o valor novo
            lido.Url = "depois";
            // Saved through the server, unlike the direct UPDATE above.
            lido.UpdateParams();
            Assert.Equal("depois", Convert.ToString(_dbs.QueryValue(null, "SELECT VALOR FROM GPARAMETROSSISTEMA WHERE ID = 990001")));
            // Exactly one GCACHEPARAMS row for the class after the save.
            Assert.Equal(1, Convert.ToInt32(_dbs.QueryValue(0, "SELECT COUNT(*) FROM GCACHEPARAMS WHERE CLASSNAME = :1", typeof(ParametrosTeste).FullName)));
            Assert.Equal("depois", ((ParametrosTeste)SOLRITRAApplicationParamsBase.ReadParams(nameof(ParamsServerTeste), "ZTJOBSB")).Url);

            // Removes only the parameter row; the GCACHEPARAMS mark is cleared by the next test's
            // setup.
            _dbs.QueryExec("DELETE FROM GPARAMETROSSISTEMA WHERE ID = 990001");
        }

        [Fact]
        public void Params_MarcadoComoModificadoPeloServidor_ReleOValorDoBanco()
        {
            Registrar(typeof(ParamsServerTeste));
            _dbs.QueryExec("DELETE FROM GPARAMETROSSISTEMA WHERE ID = 990001");
            _dbs.QueryExec("INSERT INTO GPARAMETROSSISTEMA (ID, CODIGO, VALOR, TIPO) VALUES (990001, 'ZTJOBSB.URL', 'antes', 'S')");
            _dbs.QueryExec("DELETE FROM GCACHEPARAMS WHERE CLASSNAME = :1", typeof(ParametrosTeste).FullName);
            // Clears this process's cache for the class and id, so the read below goes to the
            // database even if another test cached a value.
            SOLRITRAParamsCacheServer.ClearCacheByClassName(typeof(ParametrosTeste).FullName, new object[] { "ZTJOBSB" });
            Assert.Equal("antes", ((ParametrosTeste)SOLRITRAApplicationParamsBase.ReadParams(nameof(ParamsServerTeste), "ZTJOBSB")).Url);

            // Alterado por fora e marcado como modificado pelo servidor: sai do cache deste processo e fica marcado para os outros
            _dbs.QueryExec("UPDATE GPARAMETROSSISTEMA SET VALOR = 'por fora' WHERE ID = 990001");
            // A separate server instance marks the id, yet the next read sees the new value, so
            // the cache it clears is not tied to the instance.
            using (var server = new ParamsServerTeste())
                server.MarcaModificado("ZTJOBSB");

            Assert.Equal("por fora", ((ParametrosTeste)SOLRITRAApplicationParamsBase.ReadParams(nameof(ParamsServerTeste), "ZTJOBSB")).Url);
            // UNIQUEID is the class full name, a hyphen and the id; for this nested class that is
            // "GARMEREL.Tests.JobsBTests+ParametrosTeste-ZTJOBSB".
            Assert.Equal(1, Convert.ToInt32(_dbs.QueryValue(0, "SELECT COUNT(*) FROM GCACHEPARAMS WHERE CLASSNAME = :1 AND UNIQUEID = :2",
                typeof(ParametrosTeste).FullName, typeof(ParametrosTeste).FullName + "-ZTJOBSB")));

            _dbs.QueryExec("DELETE FROM GPARAMETROSSISTEMA WHERE ID = 990001");
        }

        #endregion

        #region Preferências do usuário

        [Fact]
        public void GridLayout_GravadoParaOUsuarioDoContexto_VoltaPeloNome()
        {
            _dbs.QueryExec("DELETE FROM GUSRGRIDPREF WHERE GRIDID = 'ZTJOBSB.GRID'");

            using (var server = SOLRITRABroker.CreateServer<IRMSGridPrefsServer>("SOLRITRAUserPrefsServer"))
            {
                // Saving twice under the same name replaces the layout: only one name comes back
                // and it holds the second value. The value is passed with a leading '?', and
                // GetGridLayout returns it without that character.
                server.SetGridLayout("ZTJOBSB.GRID", "Padrão", "?<layout colunas=\"3\"/>");
                server.SetGridLayout("ZTJOBSB.GRID", "Padrão", "?<layout colunas=\"2\"/>");

                Assert.Equal(new[] { "Padrão" }, server.GetGridLayoutNames("ZTJOBSB.GRID"));
                Assert.Equal("<layout colunas=\"2\"/>", server.GetGridLayout("ZTJOBSB.GRID", "Padrão"));
            }
            // The row is stored under the name of the context user set by the service login.
            Assert.Equal(SOLRITRAContextManager.Principal.Identity.Name, Convert.ToString(_dbs.QueryValue(null, "SELECT CODUSUARIO FROM GUSRGRIDPREF WHERE GRIDID = 'ZTJOBSB.GRID'")));
        }

        #endregion

        #region Proteção de dados

        [Fact]
        public void ProtecaoDeDados_SoCamposAnonimizaveisDoGDIC()
        {
            _dbs.QueryExec("DELETE FROM GDIC WHERE TABELA = 'ZTJOBSB'");
            // CPF is flagged anonymizable (1) and NOME is not (0), so one flagged and one
            // unflagged column exist.
            _dbs.QueryExec("INSERT INTO GDIC (TABELA, COLUNA, DESCRICAO, ANONIMIZAVEL) VALUES ('ZTJOBSB', 'CPF', 'CPF', 1)");
            _dbs.QueryExec("INSERT INTO GDIC (TABELA, COLUNA, DESCRICAO, ANONIMIZAVEL) VALUES ('ZTJOBSB', 'NOME', 'Nome', 0)");

            using (var server = SOLRITRABroker.CreateServer<IRMSDataProtectionServer>("SOLRITRADataProtectionServer"))
            {
                // The column is passed in lower case and still matches CPF.
                Assert.True(server.IsPassivelAnonimizacao("ZTJOBSB", "cpf"));
                Assert.False(server.IsPassivelAnonimizacao("ZTJOBSB", "NOME"));
                // Only the flagged column comes back for the table.
                Assert.Equal(new[] { "CPF" }, server.CamposPassiveisAnonimizacao(new[] { "ZTJOBSB" }).Select(c => c.Coluna).ToArray());
            }
        }

        [Fact]
        public void ProtecaoDeDados_ComAuditoriaLigada_GravaOLogDeLeitura()
        {
            _dbs.QueryExec("DELETE FROM GDATAPROTECTIONREADLOG WHERE ROUTINE = 'ZTJOBSB'");
            _dbs.QueryExec("DELETE FROM ZAUDITCONFIG");
            // Replacing every ZAUDITCONFIG row with one row of STATUS 1 turns auditing on for this
            // database.
            _dbs.QueryExec("INSERT INTO ZAUDITCONFIG (AUDITSCHEMANAME, STATUS) VALUES ('TOTVSAUDIT', 1)");
            // Auditing state is cached per database, so the cache must be cleared for the new row
            // to be read.
            LimpaCacheDaAuditoria();
            try
            {
                using (var server = SOLRITRABroker.CreateServer<IRMSDataProtectionServer>("SOLRITRADataProtectionServer"))
                    server.WriteViewLog(new DataProtectionReadLogDTO { Username = "mestre", Hostname = "estacao", MachineIp = "127.0.0.1", Routine = "ZTJOBSB" });

                // O log é gravado em segundo plano
                var relogio = System.Diagnostics.Stopwatch.StartNew();
                // Polls every 200 ms for up to 10 seconds; the loop exits as soon as a row
                // appears, and if time runs out the next assert fails.
                while (Convert.ToInt32(_dbs.QueryValue(0, "SELECT COUNT(*) FROM GDATAPROTECTIONREADLOG WHERE ROUTINE = 'ZTJOBSB'")) == 0 && relogio.Elapsed.TotalSeconds < 10)
                    Thread.Sleep(200);
                Assert.Equal("mestre", Convert.ToString(_dbs.QueryValue(null, "SELECT USERNAME FROM GDATAPROTECTIONREADLOG WHERE ROUTINE = 'ZTJOBSB'")));
            }
            finally
            {
                // Runs even on failure, so later code sees auditing off again.
                _dbs.QueryExec("DELETE FROM ZAUDITCONFIG");
                LimpaCacheDaAuditoria();
            }
        }

        /// <summary> A auditoria ligada ou não fica em cache por banco (DbServices.LogAuditoriaAtivo). </summary>
        private void LimpaCacheDaAuditoria()
        {
            // Private static cache on DbServices; the entry key is "AUDITOLOGDB|" followed by the
            // database id.
            var cache = (GARMEREL.Lib.Cache.IRMSCacheService)typeof(DbServices).GetField("_enabledAuditLogCache", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            cache.Remove("AUDITOLOGDB|" + _dbs.DatabaseId);
        }

        #endregion

        #region NPS

        [Fact]
        public async System.Threading.Tasks.Task Nps_RespostaPublicadaFicaNoHistoricoEAdiaAProximaPesquisa()
        {
            _dbs.QueryExec("DELETE FROM GNPSANSWERHISTORY WHERE USERID = 'ztjobsb'");
            // Configuration registered with a 90 interval for the same product line and product
            // used by the request and the answer below.
            var nps = (LocalNpsClientApi)SnowdenApi.Instance.Nps;
            nps.RegisterConfiguration(new NpsConfigurationResponse { ProductLine = "GARMEREL", ProductName = "Globais", Interval = 90 });
            // Same product line, product, client and user as the answer published below, so the
            // status lookups find it.
            var id = new NpsService.CanSendAnswerRequest { ProductLine = "GARMEREL", ProductName = "Globais", TotvsClientId = "T00001", UserId = "ztjobsb" };

            using (var status = SOLRITRABroker.CreateServer<INpsAnswerStatusService>("NpsAnswerStatusService"))
            {
                // With the user's history deleted there is no last answer yet.
                Assert.Null(await status.GetLastAnswerDateAsync(id));

                // A resposta publicada no serviço de NPS é gravada no histórico local (SnowdenApiExtensions.ConfigureNps)
                await nps.PublishAnswerAsync(new NpsAnswer { ProductLine = "GARMEREL", ProductName = "Globais", CustomerTotvsId = "T00001", UserId = "ztjobsb", Score = 9 });

                DateTime? ultima = await status.GetLastAnswerDateAsync(id);
                // The recorded date must fall within one minute of now, showing the published
                // answer was written at once.
                Assert.True(ultima.HasValue && (DateTime.Now - ultima.Value).TotalMinutes < 1);
                // Right after an answer, with the interval registered above, sending is refused.
                Assert.False(await status.CanSendAnswerAsync(id, new DateTime(2020, 1, 1)));
            }
        }

        #endregion

        #region Multi-tenant

        [Fact]
        public void MultiTenant_SemTenantId_OExecutorCriaUmEOCrcDoGParamsSegueValido()
        {
            // Clears the tenant on every GPARAMS row so the executor has to create one.
            _dbs.QueryExec("UPDATE GPARAMS SET TENANTID = NULL");
            using (var gparams = new GParamsModule())
            {
                gparams.SetDbServices(_dbs);
                ((IGParamsCRCManagement)gparams).UpdateCRC();

                // Creates a tenant id for the alias when none is set.
                new SOLRITRAMultiTenantExecutor(Alias).Execute(null);

                Guid tenant;
                Assert.True(Guid.TryParse(Convert.ToString(_dbs.QueryValue(null, "SELECT TENANTID FROM GPARAMS")), out tenant));
                // Clearing the cache makes the check read the row the executor wrote; true means
                // the stored CRC still matches it.
                gparams.ClearGParamsCache();
                Assert.True(((IGParamsCRCManagement)gparams).CheckCRCParams());
            }
        }

        #endregion

        #region Auto-incremento

        [Fact]
        public void AutoInc_NovoContadorComecaEm1EDepoisSegueConsecutivo()
        {
            _dbs.QueryExec("DELETE FROM GAUTOINC WHERE CODCOLIGADA = 1 AND CODSISTEMA = 'G' AND CODAUTOINC = 'ZTJOBSB'");
            // Como os servidores numeram registros: o AutoInc do servidor, com o banco do contexto
            using (var server = new RMSCEPServer())
            {
                // InitServer is non-public on SOLRITRAServer and is invoked by reflection, since
                // AutoInc is used without going through the broker.
                typeof(SOLRITRAServer).GetMethod("InitServer", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(server, null);
                // A deleted counter starts at 1, the next call gives 2, and VALAUTOINC then holds
                // 2.
                Assert.Equal(1, server.AutoInc.GetNewValue("G", 1, "ztjobsb", "ZTABELA", "ID"));
                Assert.Equal(2, server.AutoInc.GetNewValue("G", 1, "ztjobsb", "ZTABELA", "ID"));
            }
            Assert.Equal(2, Convert.ToInt32(_dbs.QueryValue(0, "SELECT VALAUTOINC FROM GAUTOINC WHERE CODCOLIGADA = 1 AND CODSISTEMA = 'G' AND CODAUTOINC = 'ZTJOBSB'")));
            // Pelo módulo: sem pedir valor novo, o valor atual, sem gastar um número
            using (var modulo = new SOLRITRAAutoIncModule { DBS = _dbs })
            {
                // With false the current value 2 is read without using a number; the default call
                // uses one and returns 3.
                Assert.Equal(2, modulo.GetAutoIncValue("G", 1, "ztjobsb", false));
                Assert.Equal(3, modulo.GetAutoIncValue("G", 1, "ztjobsb"));
            }
        }

        #endregion

        #region CEP

        [Fact]
        public void Cep_PorCodigo_DevolveLogradouroBairroCidadeEUf()
        {
            // Deletes children before parents, then inserts state, municipality, locality,
            // district and street in that order, all tied by 'ZZ' and 990001.
            _dbs.QueryExec("DELETE FROM GLOGRADOURO WHERE CODLOGRADOURO = 990001");
            _dbs.QueryExec("DELETE FROM GLOCALIDADE WHERE CODLOCALIDADE = 990001");
            _dbs.QueryExec("DELETE FROM GBAIRRO WHERE CODBAIRRO = 990001");
            _dbs.QueryExec("DELETE FROM GMUNICIPIO WHERE CODETDMUNICIPIO = 'ZZ'");
            _dbs.QueryExec("DELETE FROM GETD WHERE CODETD = 'ZZ'");
            _dbs.QueryExec("INSERT INTO GETD (CODETD, NOME) VALUES ('ZZ', 'Estado de Teste')");
            _dbs.QueryExec("INSERT INTO GMUNICIPIO (CODETDMUNICIPIO, CODMUNICIPIO, NOMEMUNICIPIO) VALUES ('ZZ', '99001', 'Cidade Teste')");
            _dbs.QueryExec("INSERT INTO GLOCALIDADE (CODLOCALIDADE, NOME, UF, CEP, TIPOLOCALIDADE) VALUES (990001, 'Cidade Teste', 'ZZ', NULL, 'M')");
            _dbs.QueryExec("INSERT INTO GBAIRRO (CODBAIRRO, NOME) VALUES (990001, 'Centro')");
            _dbs.QueryExec("INSERT INTO GLOGRADOURO (CODLOGRADOURO, CEP, TIPO, NOME, COMPLEMENTO, UF, CODLOCALIDADE, CODBAIRROINI) " +
                           "VALUES (990001, '99990001', 'Rua', 'das Flores', 'lado par', 'ZZ', 990001, 990001)");

            CEPInfoResponse cep;
            // Pelo contrato que o cliente usa (GARMEREL.Lib.IRMSCEPServer)
            using (var server = SOLRITRABroker.CreateServer<GARMEREL.Lib.IRMSCEPServer>("RMSCEPServer"))
            {
                Assert.True(server.IsCEPAvailable());
                // The hyphenated form "99990-001" matches the stored '99990001'.
                cep = server.CEPSearchByCode("99990-001");
            }

            Assert.True(cep.AchouRegistro);
            Assert.Equal("das Flores", cep.NomeLogradouro);
            Assert.Equal("Rua", cep.TipoLogradouro);
            Assert.Equal("Centro", cep.Bairro);
            Assert.Equal("Cidade Teste", cep.Nome);
            Assert.Equal("ZZ", cep.UF);
            // '99001' exists only in GMUNICIPIO, so the result has to reach it from the street's
            // locality.
            Assert.Equal("99001", cep.CodMunicipio);

            // CEP especial, pela parte do nome ou pela do endereço (o servidor junta os dois)
            _dbs.QueryExec("DELETE FROM GCEPESPECIAL WHERE CEP = '99990999'");
            // NOME and ENDERECO hold different text, so each search fragment below matches only
            // one of them.
            _dbs.QueryExec("INSERT INTO GCEPESPECIAL (CEP, NOME, ENDERECO, UF, CODLOCALIDADE) VALUES ('99990999', 'Shopping Teste', 'Avenida Central 1000', 'ZZ', 990001)");
            using (var server = SOLRITRABroker.CreateServer<GARMEREL.Lib.IRMSCEPServer>("RMSCEPServer"))
                foreach (string parte in new[] { "Shopping Te", "Central 10" })
                    Assert.Contains(server.CEPSearch(new CEPInfoRequest { Logradouro = parte }).Rows.Cast<DataRow>(), r => (string)r["CEP"] == "99990999");
        }

        #endregion
    }
}
