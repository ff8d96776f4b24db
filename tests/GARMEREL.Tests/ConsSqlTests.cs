/*
 * Runs saved SQL queries from GCONSSQL through SOLRITRAConsSQLExecServer and SOLRITRAConsSQLModule
 * against the shared test database. It also checks filter security by user and by profile, and
 * reads RSS feeds built from a saved query or from a file. The constructor runs before every test:
 * it deletes and reinserts the ZTCONS.01 and ZTCONS.02 rows, triggers the one-time broker setup
 * through a Lazy, and creates a context for mestre carrying the login CRC. Dispose marks the
 * context as not authenticated. The security tests write filters, link them to a user or a
 * profile, and turn USASEGCONSSQL on only while ComSegurancaDaConsulta runs.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel.Syndication;
using GARMEREL.Lib;
using GARMEREL.Lib.ConfigOptions;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.RSSReader;
using GARMEREL.Lib.Server;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Consultas SQL (GCONSSQL) executadas pelo SOLRITRAConsSQLExecServer no MariaDB de teste, e o leitor de RSS.
    /// </summary>
    public class ConsSqlTests : IDisposable
    {
        private const string Driver = "MySql.Data.MySqlClient";
        /// <summary>
        /// These audit columns and their values are appended to each insert below. $DATE stays in
        /// the SQL text rather than being bound as a parameter.
        /// </summary>
        private const string Controle = "RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON";
        private const string Valores = "'teste', $DATE, 'teste', $DATE";
        /// <summary>
        /// With no filter active this returns both ZTCONS rows, so a filtered result shows exactly
        /// which rows a filter let through.
        /// </summary>
        private const string SqlDasConsultas = "SELECT CODSENTENCA, APLICACAO FROM GCONSSQL WHERE CODSENTENCA LIKE 'ZTCONS%' ORDER BY CODSENTENCA";

        public ConsSqlTests()
        {
            using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices(Driver, MariaDbTests.ConnectionString))
            {
                // Deleting by the ZTCONS prefix first lets the same inserts run again for every
                // test and every run without leaving duplicate rows.
                dbs.QueryExec("DELETE FROM GCONSSQL WHERE CODSENTENCA LIKE 'ZTCONS%'");
                // ZTCONS.01 uses the named parameters :APLICACAO and :PREFIXO. With G and ZTCONS%
                // it returns both test rows, itself included.
                InserirConsulta(dbs, "ZTCONS.01", "Consultas do teste",
                    "SELECT CODSENTENCA, TITULO FROM GCONSSQL WHERE APLICACAO = :APLICACAO AND CODSENTENCA LIKE :PREFIXO ORDER BY CODSENTENCA");
                InserirConsulta(dbs, "ZTCONS.02", "Outra consulta", "SELECT 1 AS UM FROM GCONSSQL");
            }
            // Reading Value runs MontarBroker once for the process however many test instances are
            // created; the true result is asserted here.
            Assert.True(_broker.Value);
            CorporePrincipal principal = SOLRITRAContextManager.CreateContextData("mestre", "CorporeRM", MariaDbTests.ConnectionString, Driver, "teste", false, false);
            // The principal gets the CRC that CrcDoLogin computes, the same value that validation
            // checks later.
            principal.Crc = CrcDoLogin(principal);
        }

        /// <summary>
        /// CRC que o login grava no principal e que SOLRITRAServer.ValidateCRC confere (usuário + string de conexão).
        /// </summary>
        private static short CrcDoLogin(CorporePrincipal principal)
        {
            // The calculator type is not public, so it is loaded by name from the server assembly,
            // created through its non-public constructor, and its non-public CalcCRC is invoked by
            // reflection.
            Type calcType = typeof(SOLRITRAServer).Assembly.GetType("GARMEREL.Lib.Server.SOLRITRACalcCRCLogin", true);
            object calc = Activator.CreateInstance(calcType, true);
            // The input is the user name plus the lowercased connection string, and 7973 is passed
            // as given. Invoke returns object, so the result is cast to short.
            return (short)calcType.GetMethod("CalcCRC", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(calc, new object[] { principal.Identity.Name + principal.ConnectionString.ToLower(), (ushort)7973 });
        }

        /// <summary>
        /// Static, so every instance of this class shares one broker setup.
        /// </summary>
        private static readonly Lazy<bool> _broker = new Lazy<bool>(MontarBroker);

        /// <summary>
        /// Lado servidor do broker como o Host o monta (SOLRITRABrokerModule.StartHost), uma vez, sem publicar os
        /// servidores: as entradas vêm dos assemblies da pasta dos servidores e os servidores são criados neste processo.
        /// </summary>
        private static bool MontarBroker()
        {
            // This value is stored in the AppDomain before the settings adapter is registered and
            // the broker configuration is loaded.
            AppDomain.CurrentDomain.SetData("$BROKER$SERVER", "2");
            // The adapter is registered before LoadConfig so that the servers path is already
            // answerable when the configuration is read.
            Settings.Default.RegisterAdapter(new PastaDosServidoresAdapter());
            SOLRITRABroker.Params.LoadConfig();
            Type brokerFileType = typeof(SOLRITRAServer).Assembly.GetType("GARMEREL.Lib.Server.SOLRITRABrokerFile", true);
            // SOLRITRABrokerFile is not public. It is built with the file name _Broker.dat, a null
            // argument and a search of the top directory only.
            object brokerFile = Activator.CreateInstance(brokerFileType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { "_Broker.dat", null, SearchOption.TopDirectoryOnly }, null);
            // InitializeBrokerData fills the BrokerData that the next line reads. The reflected
            // value is then copied into the static, non-public SOLRITRABroker.BrokerData.
            brokerFileType.GetMethod("InitializeBrokerData", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(brokerFile, null);
            object brokerData = brokerFileType.GetProperty("BrokerData", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(brokerFile);
            typeof(SOLRITRABroker).GetProperty("BrokerData", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, brokerData);
            return true;
        }

        /// <summary>
        /// Só a pasta dos servidores do App.config (as demais chaves ficam com os adapters já registrados, ex.: a porta de outro Host de teste).
        /// </summary>
        private class PastaDosServidoresAdapter : ISettingsAdapter
        {
            /// <summary>
            /// Nothing is stored here; only GetValue takes part in the lookup.
            /// </summary>
            public void RegisterSetting(object data)
            {
            }

            public object GetValue(string key)
            {
                // The key is compared with the enum name as text, so only a key spelled exactly
                // like SERVERSPATH is read from the application settings.
                return key == RMSCONFIGOPTIONSENUM.SERVERSPATH.ToString() ? ConfigurationManager.AppSettings[key] : null;
            }

            public string[] All
            {
                get { return new string[0]; }
            }
        }

        public void Dispose()
        {
            // The next test's constructor creates its context again, so each test starts from a
            // fresh login state.
            SOLRITRAContextManager.SetAuthenticated(false);
        }

        private static void InserirConsulta(IDbServices dbs, string codSentenca, string titulo, string sentenca)
        {
            // Every saved query goes into coligada 0 and application G, and the three values
            // follow the order of the placeholders.
            dbs.QueryExec("INSERT INTO GCONSSQL (CODCOLIGADA, APLICACAO, CODSENTENCA, TITULO, SENTENCA, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                          "VALUES (0, 'G', :CODSENTENCA, :TITULO, :SENTENCA, 'teste', $DATE, 'teste', $DATE)", codSentenca, titulo, sentenca);
        }

        [Fact]
        public void ConsultaSalva_ExecutaComOsParametrosEDevolveAsLinhas()
        {
            using (SOLRITRAConsSQLExecServer server = new SOLRITRAConsSQLExecServer())
            {
                // After the coligada, application, code and user come the values G and ZTCONS%,
                // which fill the two parameters. Both rows come back ordered by CODSENTENCA, and
                // row 1 is ZTCONS.02.
                DataTable resultado = server.ExecSQL(0, "G", "ZTCONS.01", "mestre", "G", "ZTCONS%");

                Assert.Equal(new[] { "ZTCONS.01", "ZTCONS.02" }, resultado.Rows.Cast<DataRow>().Select(r => Convert.ToString(r["CODSENTENCA"])).ToArray());
                Assert.Equal("Outra consulta", Convert.ToString(resultado.Rows[1]["TITULO"]));

                // Parâmetros por nome, noutra ordem que a da consulta
                DataTable parametros = new DataTable("tParams");
                parametros.Columns.Add("Nome", typeof(string));
                parametros.Columns.Add("Valor", typeof(object));
                parametros.Rows.Add("PREFIXO", "ZTCONS%");
                parametros.Rows.Add("APLICACAO", "G");
                // Two rows back shows that both named values reached their placeholders even
                // though they arrive in the opposite order.
                Assert.Equal(2, server.ExecSQL(0, "G", "ZTCONS.01", false, parametros).Rows.Count);
            }
        }

        [Fact]
        public void ExpressaoDeData_MaiorOuIgualEMenorOuIgualIncluemODia()
        {
            // Both rows were inserted today with $DATE. The test expects $HOJE to be expanded so
            // that >= and <= on the same day both include rows that carry a time of day.
            using (SOLRITRAConsSQLExecServer server = new SOLRITRAConsSQLExecServer())
                Assert.Equal(2, server.ExecSQL("SELECT CODSENTENCA FROM GCONSSQL WHERE CODSENTENCA LIKE 'ZTCONS%' AND RECCREATEDON >= $HOJE AND RECCREATEDON <= $HOJE", 1, "G", "mestre").Rows.Count);
        }

        [Fact]
        public void ConsultaPorNomeEValor_UsuarioSemPermissaoNemSupervisor_EhRecusado()
        {
            // Removing any GPERMIS rows left for ztcons_sem ensures the user holds no permission
            // at all.
            using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices(Driver, MariaDbTests.ConnectionString))
                dbs.QueryExec("DELETE FROM GPERMIS WHERE CODUSUARIO = 'ztcons_sem'");
            using (SOLRITRAConsSQLExecServer server = new SOLRITRAConsSQLExecServer())
            {
                // Parameters arrive as NAME=VALUE strings. ThrowsAny accepts any exception type,
                // so only the permission message is compared.
                var ex = Assert.ThrowsAny<Exception>(() => server.ExecSQLWithParamsNameValue(1, "G", "ZTCONS.01", "ztcons_sem", null, "APLICACAO=G", "PREFIXO=ZTCONS%"));
                Assert.Equal(GARMEREL.Lib.Properties.Resources.SLibValidSemPermissaoParaExecutarAction, ex.Message);
            }
        }

        [Fact]
        public void FiltrosDoUsuarioEDoPerfil_ConsultaDevolveSoAsLinhasDoFiltro()
        {
            using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices(Driver, MariaDbTests.ConnectionString))
            {
                // Filter 99401 admits ZTCONS.01 for user ztcons_usu, and filter 99402 admits
                // ZTCONS.02 through the profile of ztcons_perf. Filter 99405 admits ZTCONS.01 for
                // ztcons_usu3 and adds an INNER JOIN on APLICACAO against a subquery that returns
                // NADA.
                InserirFiltro(dbs, 99401, "ZTCONS.01");
                FiltroDoUsuario(dbs, "ztcons_usu", 99401);
                InserirFiltro(dbs, 99402, "ZTCONS.02");
                FiltroDoPerfil(dbs, "ztcons_perf", 99402);
                InserirFiltro(dbs, 99405, "ZTCONS.01", "SELECT 'NADA'");
                FiltroDoUsuario(dbs, "ztcons_usu3", 99405);
            }
            ComSegurancaDaConsulta(server =>
            {
                Assert.Empty(server.ExecSQL(SqlDasConsultas, 1, "G", "ztcons_usu3").Rows); // a junção vale: nenhuma aplicação é 'NADA'
                Assert.Equal(new[] { "ZTCONS.01" }, server.ExecSQL(SqlDasConsultas, 1, "G", "ztcons_usu").Rows.Cast<DataRow>().Select(r => Convert.ToString(r["CODSENTENCA"])).ToArray());
                Assert.Equal(new[] { "ZTCONS.02" }, server.ExecSQL(SqlDasConsultas, 1, "G", "ztcons_perf").Rows.Cast<DataRow>().Select(r => Convert.ToString(r["CODSENTENCA"])).ToArray());

                // Uma consulta sem segurança pelo módulo não deixa a segurança desligada no DbServices das consultas seguintes
                using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices(Driver, MariaDbTests.ConnectionString))
                using (SOLRITRAConsSQLModule module = new SOLRITRAConsSQLModule())
                {
                    // The module works on this DbServices, which is why its SkipSecurity can be
                    // checked after the call.
                    module.SetDbServices(dbs);
                    // The true argument makes this single call run without security, so ztcons_usu
                    // sees both rows instead of one.
                    Assert.Equal(2, module.ExecSQL(SqlDasConsultas, 1, "G", "ztcons_usu", true, typeof(SOLRITRASecurityUtilsMod)).Rows.Count);
                    Assert.False(dbs.SkipSecurity);
                }
            });
        }

        [Fact]
        public void FiltroDoUsuario_SubconsultaQueFalha_EhErroENaoAsLinhasSemFiltro()
        {
            using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices(Driver, MariaDbTests.ConnectionString))
            {
                // The subquery names a table that does not exist. With security on, the database
                // error naming that table must surface, instead of the filter being dropped and
                // every row returned.
                InserirFiltro(dbs, 99403, "ZTCONS.01", "SELECT APLICACAO FROM ZTCONSNAOEXISTE");
                FiltroDoUsuario(dbs, "ztcons_usu2", 99403);
            }
            ComSegurancaDaConsulta(server =>
                Assert.Contains("ztconsnaoexiste", Assert.ThrowsAny<Exception>(() => server.ExecSQL(SqlDasConsultas, 1, "G", "ztcons_usu2")).Message.ToLower()));
        }

        [Fact]
        public void FiltroDoPerfil_SubconsultaQueFalha_EhErroENaoAsLinhasSemFiltro()
        {
            using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices(Driver, MariaDbTests.ConnectionString))
            {
                // Same check as the user case, except that the failing filter reaches the query
                // through the profile of ztcons_perf2.
                InserirFiltro(dbs, 99404, "ZTCONS.02", "SELECT APLICACAO FROM ZTCONSNAOEXISTE");
                FiltroDoPerfil(dbs, "ztcons_perf2", 99404);
            }
            ComSegurancaDaConsulta(server =>
                Assert.Contains("ztconsnaoexiste", Assert.ThrowsAny<Exception>(() => server.ExecSQL(SqlDasConsultas, 1, "G", "ztcons_perf2")).Message.ToLower()));
        }

        /// <summary>
        /// Filtro <paramref name="id"/> em GCONSSQL: só a consulta <paramref name="codSentenca"/> e, com <paramref name="subconsulta"/>,
        /// a aplicação no resultado dela (INNER JOIN).
        /// </summary>
        private static void InserirFiltro(IDbServices dbs, int id, string codSentenca, string subconsulta = null)
        {
            // Conditions are removed first because they point to their filter through IDFILTRO;
            // both deletes are limited to coligada 1 and this id.
            dbs.QueryExec("DELETE FROM GCONDICAO WHERE CODCOLIGADA = 1 AND IDFILTRO = :1", id);
            dbs.QueryExec("DELETE FROM GFILTROS WHERE CODCOLIGADA = 1 AND ID = :1", id);
            dbs.QueryExec("INSERT INTO GFILTROS (CODCOLIGADA, ID, CODAPLICACAO, TABELA, DESCRICAO, " + Controle + ") VALUES (1, :1, 'G', 'GCONSSQL', 'Filtro do teste', " + Valores + ")", id);
            // First condition, ID 1 with ORDEM 1: CODSENTENCA equal to the given code.
            dbs.QueryExec("INSERT INTO GCONDICAO (CODCOLIGADA, IDFILTRO, ID, CAMPO, OPERADOR, VALOR, ORDEM, " + Controle + ") VALUES (1, :1, 1, 'CODSENTENCA', '=', :2, 1, " + Valores + ")", id, codSentenca);
            // The optional second condition, with ORDEM 2, uses the INNER JOIN operator and stores
            // the subquery text as its value.
            if (subconsulta != null)
                dbs.QueryExec("INSERT INTO GCONDICAO (CODCOLIGADA, IDFILTRO, ID, CAMPO, OPERADOR, VALOR, ORDEM, " + Controle + ") VALUES (1, :1, 2, 'APLICACAO', 'INNER JOIN', :2, 2, " + Valores + ")", id, subconsulta);
        }

        private static void FiltroDoUsuario(IDbServices dbs, string codUsuario, int id)
        {
            // Every filter link the user already has is deleted, so afterwards the user holds only
            // filter id on GCONSSQL.
            dbs.QueryExec("DELETE FROM GFILTROUSUARIO WHERE CODUSUARIO = :1", codUsuario);
            dbs.QueryExec("INSERT INTO GFILTROUSUARIO (CODCOLIGADA, CODUSUARIO, TABELA, IDFILTRO, " + Controle + ") VALUES (1, :1, 'GCONSSQL', :2, " + Valores + ")", codUsuario, id);
        }

        /// <summary>
        /// Perfil ativo com o nome do usuário, só dele, com o filtro <paramref name="id"/> em GCONSSQL.
        /// </summary>
        private static void FiltroDoPerfil(IDbServices dbs, string codUsuario, int id)
        {
            // The profile, the user link and the filter link are deleted before being inserted, so
            // the helper can run again for the same user.
            dbs.QueryExec("DELETE FROM GPERFIL WHERE CODSISTEMA = 'G' AND CODPERFIL = :1", codUsuario);
            dbs.QueryExec("DELETE FROM GUSRPERFIL WHERE CODUSUARIO = :1", codUsuario);
            dbs.QueryExec("DELETE FROM GFILTROPERFIL WHERE CODPERFIL = :1", codUsuario);
            dbs.QueryExec("INSERT INTO GPERFIL (CODSISTEMA, CODPERFIL, NOME, STATUS, " + Controle + ") VALUES ('G', :1, 'Perfil do teste', 1, " + Valores + ")", codUsuario);
            // :1 appears twice, so the single argument fills both CODUSUARIO and CODPERFIL.
            dbs.QueryExec("INSERT INTO GUSRPERFIL (CODCOLIGADA, CODSISTEMA, CODUSUARIO, CODPERFIL, " + Controle + ") VALUES (1, 'G', :1, :1, " + Valores + ")", codUsuario);
            dbs.QueryExec("INSERT INTO GFILTROPERFIL (CODCOLIGADA, CODSISTEMA, CODPERFIL, TABELA, IDFILTRO, " + Controle + ") VALUES (1, 'G', :1, 'GCONSSQL', :2, " + Valores + ")", codUsuario, id);
        }

        /// <summary>
        /// Executa com a segurança da consulta SQL ligada em GPARAMS (USASEGCONSSQL) e a desliga no fim.
        /// </summary>
        private static void ComSegurancaDaConsulta(Action<SOLRITRAConsSQLExecServer> executar)
        {
            using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices(Driver, MariaDbTests.ConnectionString))
            using (var gparams = new GARMEREL.Lib.GParams.GParamsModule())
            {
                gparams.SetDbServices(dbs);
                try
                {
                    // The UPDATE has no WHERE clause, so every GPARAMS row gets the flag.
                    dbs.QueryExec("UPDATE GPARAMS SET USASEGCONSSQL = 1, RECMODIFIEDBY = 'teste', RECMODIFIEDON = $DATE");
                    // The GParams cache is cleared after each change so the server reads the new
                    // USASEGCONSSQL value rather than one held in the cache.
                    gparams.ClearGParamsCache();
                    using (var server = new SOLRITRAConsSQLExecServer())
                        executar(server);
                }
                finally
                {
                    // Done in finally so the flag returns to 0 even when an assertion fails, and
                    // tests run later do not inherit query security.
                    dbs.QueryExec("UPDATE GPARAMS SET USASEGCONSSQL = 0, RECMODIFIEDBY = 'teste', RECMODIFIEDON = $DATE");
                    gparams.ClearGParamsCache();
                }
            }
        }

        [Fact]
        public void CanalRss_PublicaUmItemPorLinhaDaConsultaDaFonte()
        {
            using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices(Driver, MariaDbTests.ConnectionString))
            {
                const string controle = "'teste', $DATE, 'teste', $DATE";
                // Channel, source and source parameters all use id 901 in coligada 0 and are
                // deleted first, so the inserts can be repeated.
                dbs.QueryExec("DELETE FROM GCANALRSS WHERE CODCOLIGADA = 0 AND ID = 901");
                dbs.QueryExec("DELETE FROM GFONTERSS WHERE CODCOLIGADA = 0 AND ID = 901");
                dbs.QueryExec("DELETE FROM GFONTERSSPARAMS WHERE CODCOLIGADA = 0 AND IDFONTE = 901");
                dbs.QueryExec("INSERT INTO GCANALRSS (CODCOLIGADA, ID, TITULO, DESCRICAO, URL, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                              "VALUES (0, 901, 'Consultas', 'Consultas do teste', 'http://127.0.0.1/rss', " + controle + ")");
                // The source runs saved query ZTCONS.01. Its title, description and item URL
                // contain {0}, which the assertions show is replaced with values taken from each
                // row.
                dbs.QueryExec("INSERT INTO GFONTERSS (CODCOLIGADA, IDCANAL, ID, CODCOLCONSALERTA, CODAPLICCONSALERTA, CODCONSALERTA, TITULO, DESCRICAO, URLLEITURA, " +
                              "RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                              "VALUES (0, 901, 901, 0, 'G', 'ZTCONS.01', 'Consulta {0}', '{0}', 'http://127.0.0.1/cons/{0}', " + controle + ")");
                // Tipo 0: parâmetros da consulta da fonte; 1, 2 e 3: título, descrição e URL de cada item, tirados da linha
                string[,] parametros = { { "0", "APLICACAO", "G" }, { "0", "PREFIXO", "ZTCONS%" }, { "1", "T", "$RSS_Field$CODSENTENCA" },
                                         { "2", "D", "$RSS_Field$TITULO" }, { "3", "U", "$RSS_Field$CODSENTENCA" } };
                // Parameter ids start at 1, and the type stored as text in the array is converted
                // to int before it is bound.
                for (int i = 0; i < parametros.GetLength(0); i++)
                    dbs.QueryExec("INSERT INTO GFONTERSSPARAMS (CODCOLIGADA, IDFONTE, ID, TIPO, NOME, VALOR, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                                  "VALUES (0, 901, :ID, :TIPO, :NOME, :VALOR, " + controle + ")", i + 1, Convert.ToInt32(parametros[i, 0]), parametros[i, 1], parametros[i, 2]);
            }

            string xml;
            using (RMSRSSFeederServer server = new RMSRSSFeederServer())
                xml = server.GetRSSXML(0, 901, "mestre", "http://127.0.0.1/");

            // The XML is parsed with SyndicationFeed, so it is checked the way a feed reader would
            // read it.
            SyndicationFeed canal = SyndicationFeed.Load(System.Xml.XmlReader.Create(new StringReader(xml)));
            Assert.Equal("Consultas", canal.Title.Text);
            Assert.Equal(new[] { "Consulta ZTCONS.01", "Consulta ZTCONS.02" }, canal.Items.Select(i => i.Title.Text).ToArray());
            // The last item's summary is the TITULO of ZTCONS.02, taken through the type 2
            // parameter.
            Assert.Equal("Outra consulta", canal.Items.Last().Summary.Text);
        }

        [Fact]
        public void LeitorRss_LeOCanalDeUmArquivoRss()
        {
            string arquivo = Path.Combine(Path.GetTempPath(), "ztcons_canal.xml");
            // The second item has no pubDate, so the reader has to accept items without one.
            File.WriteAllText(arquivo, @"<?xml version=""1.0"" encoding=""utf-8""?>
<rss version=""2.0""><channel><title>Canal de teste</title><link>http://127.0.0.1/canal</link><description>Avisos</description>
<item><title>Primeiro aviso</title><link>http://127.0.0.1/canal/1</link><description>Texto do primeiro</description><pubDate>Mon, 07 Dec 2026 10:00:00 GMT</pubDate></item>
<item><title>Segundo aviso</title><link>http://127.0.0.1/canal/2</link><description>Texto do segundo</description></item>
</channel></rss>");
            try
            {
                RMSRSSReaderClass leitor = new RMSRSSReaderClass("mestre", 1, false);
                // The temporary path is passed as a file URI; the two empty strings are passed as
                // given.
                SyndicationFeed canal = leitor.GetRSSData(new Uri(arquivo).AbsoluteUri, string.Empty, string.Empty);

                Assert.Equal("Canal de teste", canal.Title.Text);
                Assert.Equal(new[] { "Primeiro aviso", "Segundo aviso" }, canal.Items.Select(i => i.Title.Text).ToArray());
                Assert.Equal("Texto do primeiro", canal.Items.First().Summary.Text);
            }
            finally
            {
                // Done in finally so the temporary file is removed even when the read or an
                // assertion fails.
                File.Delete(arquivo);
            }
        }

        [Fact]
        public void SoSelect_AceitaConsultaComComentarioERecusaComandoQueAltera()
        {
            using (SOLRITRAConsSQLModule module = new SOLRITRAConsSQLModule())
            {
                // A -- comment ends at the line break, so a WHERE on the next line is still part
                // of the SELECT, while a DELETE on that line is refused.
                Assert.True(module.IsSelect("SELECT CODSENTENCA FROM GCONSSQL -- consultas\r\nWHERE APLICACAO = 'G'"));
                Assert.False(module.IsSelect("SELECT CODSENTENCA FROM GCONSSQL -- consultas\r\nDELETE FROM GCONSSQL"));
                Assert.True(module.IsSelect("SELECT CODSENTENCA FROM GCONSSQL WHERE APLICACAO IN (SELECT CODSISTEMA FROM GSISTEMA)"));
                // A second statement is refused whether it follows a semicolon or comes right
                // after a closing parenthesis with no separator; a plain subselect is accepted.
                Assert.False(module.IsSelect("SELECT CODSENTENCA FROM GCONSSQL;DELETE FROM GCONSSQL"));
                Assert.False(module.IsSelect("SELECT CODSENTENCA FROM GCONSSQL WHERE APLICACAO IN (SELECT CODSISTEMA FROM GSISTEMA)DELETE FROM GCONSSQL"));
            }
        }

        [Fact]
        public void VerificarSintaxeSql_RecusaParenteseSemFechamentoEAceitaSqlValido()
        {
            // O parser só atende SQL Server, Oracle e DB2: um DbServices do driver de SQL Server, sem abrir a conexão
            using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices("GARMEREL.Lib.Data.SqlDriver", "Data Source=127.0.0.1;Initial Catalog=CorporeRM"))
            using (SOLRITRAConsSQLModule module = new SOLRITRAConsSQLModule())
            {
                module.SetDbServices(dbs);
                string erros;

                // The first query leaves one parenthesis open, so it must fail with a non-empty
                // error text. The second closes it and must pass with an empty one, and the NOLOCK
                // hint is accepted in both.
                Assert.False(module.VerificarSintaxeSql("SELECT CODSENTENCA FROM GCONSSQL (NOLOCK) WHERE (APLICACAO = 'G'", out erros));
                Assert.NotEmpty(erros);
                Assert.True(module.VerificarSintaxeSql("SELECT CODSENTENCA FROM GCONSSQL (NOLOCK) WHERE (APLICACAO = 'G')", out erros));
                Assert.Empty(erros);
            }
        }
    }
}
