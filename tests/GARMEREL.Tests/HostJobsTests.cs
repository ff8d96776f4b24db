/*
 * Logs ztlogin_ok into the Host and runs its servers as remote WCF calls, resolved through
 * SOLRITRABroker.GetServerInstance. The servers cover e-mail, NPS data, document export, user
 * context, detail actions, suggested actions, panels, professional profile, dynamic tables, job
 * executions, MDI menus, CRC recalculation and module permissions. The constructor performs the
 * login and stores the returned principal with SOLRITRAContextManager.SetContextData, so later
 * remote calls run as that user, and Dispose clears it. Each test seeds its rows through NovoDbs,
 * a direct MySQL connection to the test database. It then calls the Host through Servidor and
 * checks the returned data or the database afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.GParams;
using GARMEREL.Lib.Interfaces.Server;
using GARMEREL.Lib.Server;
using GARMEREL.Lib.Server.Nps;
using GARMEREL.Lib.Update;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Jobs chamados por um cliente contra o Host (WCF pelo SOLRITRABroker.GetServerInstance), sobre as tabelas de db/:
    /// e-mail, dados do usuário e ambiente do produto para o NPS, exportação de documento em CSV, contexto do usuário, lista de execuções dos jobs, painéis, detail actions,
    /// ação sugerida, perfil profissional, tabelas dinâmicas e menu de metadados.
    /// </summary>
    [Collection("Host")]
    public class HostJobsTests : IClassFixture<LoginServerFixture>, IDisposable
    {
        /// <summary>
        /// Login used by every test here. It has to match the user seeded by LoginServerFixture
        /// with LoginServerFixture.Senha.
        /// </summary>
        private const string Usuario = "ztlogin_ok";
        /// <summary>
        /// Host endpoint that all Servidor calls go to.
        /// </summary>
        private static readonly SOLRITRAHostConnection Host = new SOLRITRAHostConnection("127.0.0.1", 18051);

        public HostJobsTests()
        {
            // Clears any principal left by an earlier test before logging in, so the login call
            // does not carry a previous session.
            SOLRITRAContextManager.SetContextData(null);
            string mensagem;
            SOLRITRALoginErrorCode codigo;
            CorporePrincipal principal = Servidor<IRMSLoginServer>("SOLRITRALoginServer")
                .ExecuteWeb(LoginServerFixture.Alias, Usuario, LoginServerFixture.Senha, "127.0.0.1", out codigo, out mensagem);
            // The assertion message is the login server's own message, so a failed login explains
            // itself in the test output.
            Assert.True(SOLRITRALoginErrorCode.OK == codigo, mensagem);
            SOLRITRAContextManager.SetContextData(principal);
        }

        public void Dispose()
        {
            SOLRITRAContextManager.SetContextData(null);
        }

        /// <summary>
        /// Resolves a server on the Host by its interface type and registration id, and casts it to
        /// that interface.
        /// </summary>
        private static T Servidor<T>(string id)
        {
            return (T)SOLRITRABroker.GetServerInstance(typeof(T), id, false, Host);
        }

        /// <summary>
        /// Direct database connection used to seed and inspect tables without going through the
        /// Host.
        /// </summary>
        private static IDbServices NovoDbs()
        {
            return SOLRITRAFluentFactory.Current.DbServices("MySql.Data.MySqlClient", MariaDbTests.ConnectionString);
        }

        private static SOLRITRAContext Contexto()
        {
            // Context of coligada 1, system G and branch 1 for the test user. It is passed to
            // servers that take an explicit SOLRITRAContext.
            return new SOLRITRAContext { CodColigada = 1, CodSistema = "G", CodUsuario = Usuario, CodFilial = 1 };
        }

        /// <summary>
        /// Sets GRAVALOGEMAIL in GPARAMS, recomputes the GPARAMS CRC after the direct UPDATE and
        /// clears the GPARAMS cache, so the next read sees the new flag.
        /// </summary>
        private static void GravaLogDeEmail(IDbServices dbs, int valor)
        {
            dbs.QueryExec("UPDATE GPARAMS SET GRAVALOGEMAIL = :1, RECMODIFIEDBY = 'teste', RECMODIFIEDON = $DATE", valor);
            using (var gparams = new GParamsModule())
            {
                gparams.SetDbServices(dbs);
                ((IGParamsCRCManagement)gparams).UpdateCRC();
                gparams.ClearGParamsCache();
            }
        }

        [Fact]
        public void Mail_EnviadoPeloHostChegaAoSmtpEFicaNoLog()
        {
            using (var smtp = new LicenceMailTests.SmtpListener())
            using (IDbServices dbs = NovoDbs())
            {
                dbs.QueryExec("DELETE FROM GLOGEMAIL WHERE CODUSUARIO = :1", Usuario);
                // Removes the mail-server rows for coligadas 0 and 1, then adds one for coligada 0
                // pointing at the local SmtpListener port. The Host can only pick up that server.
                dbs.QueryExec("DELETE FROM GSERVIDOREMAIL WHERE CODCOLIGADA IN (0, 1)");
                dbs.QueryExec("INSERT INTO GSERVIDOREMAIL (CODCOLIGADA, SERVIDOR, PORTA, USARSSL, AUTENTICA, NOMEREMETENTE, EMAILREMETENTE, " +
                              "RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) VALUES (0, '127.0.0.1', :1, 'F', 'F', 'Sistema', " +
                              "'sistema@garmerel.local', 'teste', $DATE, 'teste', $DATE)", smtp.Port);
                // Turns e-mail logging on for this test. The finally block turns it off again so
                // other mail tests do not write to GLOGEMAIL.
                GravaLogDeEmail(dbs, 1);
                try
                {
                    var mail = Servidor<IRMSMailServer>("SOLRITRAMailServer");
                    // Clears the mail server's cache so the newly inserted GSERVIDOREMAIL row is
                    // used.
                    mail.ClearCache();
                    mail.Send(new SOLRITRAMailParams
                    {
                        CodColigada = 1, CodSistema = "G", CodUsuario = Usuario, Subject = "Aviso do Host", Body = "corpo",
                        To = new List<string> { "ana@garmerel.local" }, Timeout = 10000
                    });

                    // Waits up to 10 s for the SMTP session to finish before checking what the
                    // listener received.
                    Assert.True(smtp.Session.Wait(10000));
                    Assert.Contains("Aviso do Host", smtp.Data);
                    Assert.Equal(new[] { "ana@garmerel.local" }, smtp.Recipients.ToArray());
                    DataTable log = dbs.QuerySelect("GLOGEMAIL", "SELECT ASSUNTO, PARA, EMAILREMETENTE, RECCREATEDBY FROM GLOGEMAIL WHERE CODUSUARIO = :1", Usuario);
                    Assert.Single(log.Rows);
                    Assert.Equal("Aviso do Host", log.Rows[0]["ASSUNTO"]);
                    Assert.Equal("sistema@garmerel.local", log.Rows[0]["EMAILREMETENTE"]);
                    // The log row is created under the logged-in user's code, not under the
                    // 'teste' used for the seeded rows.
                    Assert.Equal(Usuario, log.Rows[0]["RECCREATEDBY"]);
                }
                finally
                {
                    GravaLogDeEmail(dbs, 0);
                }
            }
        }

        [Fact]
        public void Mail_HtmlComImagemDeArquivoChegaAoSmtp()
        {
            using (var smtp = new LicenceMailTests.SmtpListener())
            using (IDbServices dbs = NovoDbs())
            {
                dbs.QueryExec("DELETE FROM GSERVIDOREMAIL WHERE CODCOLIGADA IN (0, 1)");
                dbs.QueryExec("INSERT INTO GSERVIDOREMAIL (CODCOLIGADA, SERVIDOR, PORTA, USARSSL, AUTENTICA, NOMEREMETENTE, EMAILREMETENTE, " +
                              "RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) VALUES (0, '127.0.0.1', :1, 'F', 'F', 'Sistema', " +
                              "'sistema@garmerel.local', 'teste', $DATE, 'teste', $DATE)", smtp.Port);
                var mail = Servidor<IRMSMailServer>("SOLRITRAMailServer");
                mail.ClearCache();

                // Imagem cujo nome de arquivo tem "base64" (não é um data URI): o envio não pode ficar preso nela
                var envio = System.Threading.Tasks.Task.Run(() => mail.Send(new SOLRITRAMailParams
                {
                    CodColigada = 1, CodSistema = "G", CodUsuario = Usuario, Subject = "Aviso com logo", IsHTMLBody = true,
                    Body = "<html><body><p>Relatório</p><img src=\"logo_base64.png\" /></body></html>",
                    To = new List<string> { "ana@garmerel.local" }, Timeout = 10000
                }));

                // The task must finish within 30 s, and only then is the SMTP session checked.
                Assert.True(envio.Wait(30000));
                Assert.True(smtp.Session.Wait(10000));
                Assert.Contains("Aviso com logo", smtp.Data);
            }
        }

        [Fact]
        public void Mail_HtmlSoEmbuteImagemDeArquivoDaPastaDoServidor()
        {
            // One image file is placed in the application base directory and one in the temporary
            // folder. The body references both by full path.
            string dentro = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ztlogo_dentro.png");
            string fora = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ztlogo_fora.png");
            System.IO.File.WriteAllText(dentro, "imagem da pasta do servidor");
            System.IO.File.WriteAllText(fora, "arquivo de fora da pasta");
            try
            {
                using (var smtp = new LicenceMailTests.SmtpListener())
                using (IDbServices dbs = NovoDbs())
                {
                    dbs.QueryExec("DELETE FROM GSERVIDOREMAIL WHERE CODCOLIGADA IN (0, 1)");
                    dbs.QueryExec("INSERT INTO GSERVIDOREMAIL (CODCOLIGADA, SERVIDOR, PORTA, USARSSL, AUTENTICA, NOMEREMETENTE, EMAILREMETENTE, " +
                                  "RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) VALUES (0, '127.0.0.1', :1, 'F', 'F', 'Sistema', " +
                                  "'sistema@garmerel.local', 'teste', $DATE, 'teste', $DATE)", smtp.Port);
                    var mail = Servidor<IRMSMailServer>("SOLRITRAMailServer");
                    mail.ClearCache();
                    mail.Send(new SOLRITRAMailParams
                    {
                        CodColigada = 1, CodSistema = "G", CodUsuario = Usuario, Subject = "Aviso com imagens", IsHTMLBody = true,
                        Body = "<html><body><img src=\"" + dentro + "\" /><img src=\"" + fora + "\" /></body></html>",
                        To = new List<string> { "ana@garmerel.local" }, Timeout = 10000
                    });

                    Assert.True(smtp.Session.Wait(10000));
                    // Compares the Base64 of each file's text against the raw SMTP data. Only the
                    // file from the base directory may appear embedded in the message.
                    Assert.Contains(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("imagem da pasta do servidor")), smtp.Data);
                    Assert.DoesNotContain(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("arquivo de fora da pasta")), smtp.Data);
                }
            }
            finally
            {
                // Both files are removed even when an assertion fails.
                System.IO.File.Delete(dentro);
                System.IO.File.Delete(fora);
            }
        }

        [Fact]
        public void Nps_UsuarioComPessoaEnviaOsDadosDaPessoa()
        {
            using (IDbServices dbs = NovoDbs())
            {
                dbs.QueryExec("DELETE FROM PPESSOA WHERE CODUSUARIO = :1", Usuario);
                // PPESSOA row linked to the login through CODUSUARIO. Its name and e-mail differ
                // from the user's, so the assertions show which source wins.
                dbs.QueryExec("INSERT INTO PPESSOA (CODIGO, NOME, EMAIL, CODUSUARIO, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                              "VALUES (9901, 'Pessoa do login', 'pessoa@garmerel.local', :1, 'teste', $DATE, 'teste', $DATE)", Usuario);
            }

            // Nome e e-mail da pessoa têm precedência sobre os do usuário
            NpsUserInfo usuario = Servidor<IServerNpsService>("NpsService").GetUserInfo(Usuario);
            Assert.Equal("Pessoa do login", usuario.UserName);
            Assert.Equal("pessoa@garmerel.local", usuario.UserEmail);
        }

        [Fact]
        public void Nps_AmbienteDoProdutoVemDeGParams()
        {
            using (IDbServices dbs = NovoDbs())
                foreach (var ambiente in new[] { Tuple.Create(1, "Produção"), Tuple.Create(2, "Homologação") })
                {
                    // ENVIRONMENT 1 must come back as "Produção" and 2 as "Homologação". The
                    // GPARAMS cache is cleared after each UPDATE, before the Host is asked.
                    dbs.QueryExec("UPDATE GPARAMS SET ENVIRONMENT = :1, RECMODIFIEDBY = 'teste', RECMODIFIEDON = $DATE", ambiente.Item1);
                    using (var gparams = new GParamsModule())
                    {
                        gparams.SetDbServices(dbs);
                        gparams.ClearGParamsCache();
                    }
                    Assert.Equal(ambiente.Item2, Servidor<IServerNpsService>("NpsService").GetProductEnvironment());
                }
        }

        [Fact]
        public void Exportacao_CsvDeConsultaSalva_TemOCabecalhoEAsLinhas()
        {
            using (IDbServices dbs = NovoDbs())
            {
                dbs.QueryExec("DELETE FROM GUSUARIO WHERE CODUSUARIO LIKE 'ztcsv%'");
                dbs.QueryExec("DELETE FROM GCONSSQL WHERE CODSENTENCA = 'ZTCSV.01'");
                // Six users, ztcsv1 to ztcsv6, are the rows the saved query returns.
                for (int i = 1; i <= 6; i++)
                    dbs.QueryExec("INSERT INTO GUSUARIO (CODUSUARIO, NOME, STATUS, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                                  "VALUES (:1, :2, 1, 'teste', $DATE, 'teste', $DATE)", "ztcsv" + i, "Usuário " + i);
                // Saved query ZTCSV.01 for coligada 0 and application G. Its ORDER BY fixes the
                // line order the CSV assertion expects.
                dbs.QueryExec("INSERT INTO GCONSSQL (CODCOLIGADA, APLICACAO, CODSENTENCA, TITULO, SENTENCA, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                              "VALUES (0, 'G', 'ZTCSV.01', 'Usuários', :1, 'teste', $DATE, 'teste', $DATE)",
                              "SELECT CODUSUARIO, NOME FROM GUSUARIO WHERE CODUSUARIO LIKE 'ztcsv%' ORDER BY CODUSUARIO");
            }
            // O stand-in do Google Docs guarda o documento na pasta do usuário
            string arquivo = System.IO.Path.Combine(SOLRITRAGoogleDocsServices.StorePath, Usuario, "ztcsv.csv");
            // Deletes any file from a previous run, so the assertion reads only what this export
            // wrote.
            System.IO.File.Delete(arquivo);

            // Export of the saved query to CSV with GoogleDocs as destination and Replace set. The
            // password is sent through EncryptCorporeLogin.
            SOLRITRAParamsProc p = new SOLRITRAParamsDocumentExport
            {
                DataSource = new SOLRITRADocumentExportConsSQLSource { CodColigadaCons = 0, CodAplicCons = "G", CodConsSql = "ZTCSV.01" },
                FileName = "ztcsv", FileType = ExportFileType.CSV, ExportDestination = ExportDestination.GoogleDocs, Replace = true,
                User = Usuario, Password = new GARMEREL.Lib.Criptografia.SOLRITRACriptografia().EncryptCorporeLogin("google"), Context = Contexto()
            };
            // Execute takes the parameters by ref, so p is passed as a variable of the base type
            // SOLRITRAParamsProc.
            Servidor<IRMSProcess>("SOLRITRADocumentExportServer").Execute(ref p);

            // Expected lines are the header "CODUSUARIO;NOME" followed by one line per user, for
            // example "ztcsv1;Usuário 1". Columns are separated by ';'.
            Assert.Equal(new[] { "CODUSUARIO;NOME" }.Concat(Enumerable.Range(1, 6).Select(i => "ztcsv" + i + ";Usuário " + i)),
                System.IO.File.ReadAllLines(arquivo));
        }

        [Fact]
        public void Exportacao_GraficoLevaAExtensaoDoTipoEscolhido()
        {
            // Registers the test chart server in the broker so the chart source with key {1, 1}
            // can be rendered.
            NotifyServerTests.RegistrarNoBroker(typeof(NotifyServerTests.GraficoServerTeste));
            foreach (var tipo in new[] { Tuple.Create(ExportFileType.PNG, "ztgrafico.png"), Tuple.Create(ExportFileType.JPG, "ztgrafico.jpg") })
            {
                string arquivo = System.IO.Path.Combine(SOLRITRAGoogleDocsServices.StorePath, Usuario, tipo.Item2);
                System.IO.File.Delete(arquivo);

                SOLRITRAParamsProc p = new SOLRITRAParamsDocumentExport
                {
                    DataSource = new SOLRITRADocumentExportChartSource { CharPrimaryKey = new object[] { 1, 1 } },
                    FileName = "ztgrafico", FileType = tipo.Item1, ExportDestination = ExportDestination.GoogleDocs, Replace = true,
                    User = Usuario, Password = new GARMEREL.Lib.Criptografia.SOLRITRACriptografia().EncryptCorporeLogin("google"), Context = Contexto()
                };
                Servidor<IRMSProcess>("SOLRITRADocumentExportServer").Execute(ref p);

                // The expected bytes are the same for both iterations. Only the file name, and so
                // its extension, follows the chosen FileType.
                Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, System.IO.File.ReadAllBytes(arquivo));
            }
        }

        [Fact]
        public void Contexto_ColigadaConfereEContextoAtualVemDasOpcoes()
        {
            // INSERT IGNORE keeps an existing branch 1 of coligada 1, so the test can run
            // repeatedly.
            using (IDbServices dbs = NovoDbs())
                dbs.QueryExec("INSERT IGNORE INTO GFILIAL (CODCOLIGADA, CODFILIAL, NOMEFANTASIA, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                              "VALUES (1, 1, 'Matriz', 'teste', $DATE, 'teste', $DATE)");
            var contexto = Servidor<IRMSContextServer>("SOLRITRAContextServer");

            contexto.CheckCRCNewCol(Contexto(), 1);
            // The current context comes back as "Name:value;" pairs, starting with CodColigada and
            // including CodFilial.
            string atual = contexto.GetCurrentContextStr(Contexto(), "G");
            Assert.StartsWith("CodColigada:1;", atual);
            Assert.Contains("CodFilial:1;", atual);
            // O nome da opção junta código e nome com "||" (PIPES_AS_CONCAT no MariaDB do db/)
            Assert.Equal("1 - Matriz", contexto.GetPropertyOptions(Contexto(), "CodFilial", "G").Tables[0].Rows[0]["NOMEFANTASIA"]);
        }

        [Fact]
        public void DetailAction_DoUsuarioGravadaECarregadaNaAction()
        {
            using (IDbServices dbs = NovoDbs())
            {
                // Removes the user's preferences and any detail action of ZtAcaoMestre left by a
                // previous run.
                dbs.QueryExec("DELETE FROM GBKDETAILACTIONPREFUSR WHERE CODUSUARIO = :1", Usuario);
                dbs.QueryExec("DELETE FROM GBKDETAILACTION WHERE IDACTION = 'ZtAcaoMestre'");
            }
            var config = Servidor<IRMSDetailActionConfigServer>("SOLRITRAActionInfServer");
            // The table returned for the user gives the schema for the new row, which is saved
            // through the same server.
            DataTable anexos = config.GetUserDetailActions("ZtAcaoMestre", Usuario);
            DataRow row = anexos.NewRow();
            row["ID"] = 0; row["IDACTION"] = "ZtAcaoMestre"; row["IDDETAILACTION"] = "ZtAcaoDetalhe"; row["GROUPNAME"] = "Anexos";
            row["GROUPINDEX"] = 1; row["DETAILTYPE"] = "A"; row["ACTIVE"] = "T"; row["REQUIRED"] = "F"; row["AUTOLOAD"] = "T";
            // SCOPE "U" with the user's code as SCOPEVALUE makes this a per-user detail action.
            row["MASTERFIELDS"] = "CODCOLIGADA"; row["DETAILFIELDS"] = "CODCOLIGADA"; row["SCOPE"] = "U"; row["SCOPEVALUE"] = Usuario;
            anexos.Rows.Add(row);
            var ds = new DataSet();
            ds.Tables.Add(anexos);
            // Saves the row for system G, the system the load below asks for.
            config.SaveDetailActions(ds, "G");

            SOLRITRAActionInf anexo = Servidor<IRMSActionInfServer>("SOLRITRAActionInfServer").LoadDetailActions(1, "G", Usuario, "ZtAcaoMestre").Single();
            Assert.Equal("ZtAcaoDetalhe", anexo.IDDetailAction);
            Assert.True(anexo.AutoLoad);
            // A user-scoped detail action loads with Nivel 3. The profile-scoped one in the next
            // test loads with Nivel 2.
            Assert.Equal(3, anexo.Nivel);
        }

        [Fact]
        public void DetailAction_DoPerfilGravadaNoSistemaQueOPerfilSoTinhaEmOutro()
        {
            using (IDbServices dbs = NovoDbs())
            {
                dbs.QueryExec("DELETE FROM GBKDETAILACTIONPREFPERF WHERE CODPERFIL = 'ZTPERFDA'");
                dbs.QueryExec("DELETE FROM GBKDETAILACTION WHERE IDACTION = 'ZtAcaoPerfil'");
                // SkipControlColumns lets the next inserts omit the REC* control columns.
                dbs.SkipControlColumns = true;
                // Profile ZTPERFDA exists in systems G and P, but ztperfda is linked to it only in
                // G.
                dbs.QueryExec("INSERT IGNORE INTO GPERFIL (CODSISTEMA, CODPERFIL, NOME, STATUS) VALUES ('G', 'ZTPERFDA', 'Perfil', 1), ('P', 'ZTPERFDA', 'Perfil', 1)");
                dbs.QueryExec("INSERT IGNORE INTO GUSRPERFIL (CODCOLIGADA, CODSISTEMA, CODUSUARIO, CODPERFIL, INDICE) VALUES (1, 'G', 'ztperfda', 'ZTPERFDA', 0)");
            }
            var config = Servidor<IRMSDetailActionConfigServer>("SOLRITRAActionInfServer");
            // O mesmo anexo no perfil: primeiro no sistema P sem carga automática, depois no G com ela
            foreach (var sistema in new[] { Tuple.Create("P", "F"), Tuple.Create("G", "T") })
            {
                DataTable anexos = config.GetProfileDetailActions("ZtAcaoPerfil", sistema.Item1, sistema.Item1, "ZTPERFDA");
                DataRow row = anexos.NewRow();
                row["ID"] = 0; row["IDACTION"] = "ZtAcaoPerfil"; row["IDDETAILACTION"] = "ZtAcaoDetalhe"; row["GROUPNAME"] = "Anexos";
                row["GROUPINDEX"] = 1; row["DETAILTYPE"] = "A"; row["ACTIVE"] = "T"; row["REQUIRED"] = "F"; row["AUTOLOAD"] = sistema.Item2;
                row["MASTERFIELDS"] = "CODCOLIGADA"; row["DETAILFIELDS"] = "CODCOLIGADA"; row["SCOPE"] = "P"; row["SCOPEVALUE"] = "ZTPERFDA";
                anexos.Rows.Add(row);
                var ds = new DataSet();
                ds.Tables.Add(anexos);
                config.SaveDetailActions(ds, sistema.Item1);
            }

            SOLRITRAActionInf anexo = Servidor<IRMSActionInfServer>("SOLRITRAActionInfServer").LoadDetailActions(1, "G", "ztperfda", "ZtAcaoPerfil").Single();
            // The load for G returns the profile-level entry with Nivel 2 and the AutoLoad saved
            // for G.
            Assert.Equal(2, anexo.Nivel);
            Assert.True(anexo.AutoLoad);
            using (IDbServices dbs = NovoDbs())
                Assert.Equal("F", dbs.QueryValue(null, "SELECT AUTOLOAD FROM GBKDETAILACTIONPREFPERF WHERE CODPERFIL = 'ZTPERFDA' AND CODSISTEMA = 'P'"));
        }

        [Fact]
        public void AcaoSugerida_DoUsuarioAntesDaDoDicionario()
        {
            using (IDbServices dbs = NovoDbs())
            {
                dbs.QueryExec("DELETE FROM GDICUSRPREF WHERE CODUSUARIO = :1", Usuario);
                // A user preference names GlbFilialAction for GFILIAL.CODFILIAL.
                dbs.QueryExec("INSERT INTO GDICUSRPREF (CODUSUARIO, TABELA, COLUNA, ACTION, ACTIONKEYFIELD, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                              "VALUES (:1, 'GFILIAL', 'CODFILIAL', 'GlbFilialAction', 'CODFILIAL', 'teste', $DATE, 'teste', $DATE)", Usuario);
            }
            // The table name is passed in lower case while the stored row uses GFILIAL. The user's
            // action must still be found and must come back first.
            DataTable acao = Servidor<IRMSFilterServer>("SOLRITRAFilterServer").GetSugestedAction("gfilial", "CODFILIAL", Usuario);
            Assert.Equal("GlbFilialAction", acao.Rows[0]["ACTION"]);
        }

        [Fact]
        public void Paineis_CenarioGravadoVoltaComOCrcConferido()
        {
            using (IDbServices dbs = NovoDbs())
                dbs.QueryExec("DELETE FROM GPARTSUSR WHERE CODUSUARIO = :1", Usuario);
            using (var paineis = SOLRITRABroker.CreateServer<IRMSDataServer>("SOLRITRAPartsServer"))
            {
                // Reading with an empty key gives a dataset with the GPARTSUSR schema, which is
                // used to build the new scenario row.
                DataSet ds = paineis.ReadRecord(Contexto(), new object[0], null);
                DataRow row = ds.Tables["GPARTSUSR"].NewRow();
                row["CODCOLIGADA"] = 1; row["CODUSUARIO"] = Usuario; row["CODGUIA"] = 1; row["NOME"] = "Cenário"; row["PINDEX"] = 0;
                row["CODSISTEMA"] = "G"; row["VERSAO"] = "1";
                ds.Tables["GPARTSUSR"].Rows.Add(row);
                // SaveRecord takes the dataset by ref. The reread after it must return the saved
                // NOME.
                paineis.SaveRecord(Contexto(), ref ds, null);

                Assert.Equal("Cenário", paineis.ReadRecord(Contexto(), new object[0], null).Tables["GPARTSUSR"].Rows[0]["NOME"]);
            }
            // The Host's parts server must list exactly one scenario for the user, the one just
            // saved.
            Assert.Single(Servidor<IRMSPartsServer>("SOLRITRAPartsServer").GetUserParts(1, Usuario).Rows);
        }

        [Fact]
        public void PerfilProfissional_PaginaSoVoltaDepoisDosDiasEscolhidos()
        {
            using (IDbServices dbs = NovoDbs())
            {
                dbs.QueryExec("DELETE FROM GPERFILPROFISSIONAL WHERE CODUSUARIO = :1", Usuario);
                // With no GPERFILPROFISSIONAL row for the user, the professional profile page is
                // shown.
                Assert.True(MostraPerfilProfissional(dbs));
                // The new row is created now with DIASPARANOTIFICACAO 30. Since 30 days have not
                // passed, the page must stay hidden.
                dbs.QueryExec("INSERT INTO GPERFILPROFISSIONAL (CODUSUARIO, DIASPARANOTIFICACAO, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                              "VALUES (:1, 30, 'teste', $DATE, 'teste', $DATE)", Usuario);
                Assert.False(MostraPerfilProfissional(dbs));
            }
        }

        private static bool MostraPerfilProfissional(IDbServices dbs)
        {
            // The module gets this test's connection through SetDbServices, so it reads the row
            // just inserted. The module is disposed after each check.
            using (var perfil = SOLRITRABroker.CreateObject<IRMSProfessionalProfileModule>("SOLRITRAProfessionalProfileModule"))
            {
                perfil.SetDbServices(dbs);
                return perfil.ShowProfessionalProfilePage();
            }
        }

        [Fact]
        public void TabelasDinamicas_VisaoLeGDINAM()
        {
            using (IDbServices dbs = NovoDbs())
                dbs.QueryExec("INSERT IGNORE INTO GDINAM (CODCOLIGADA, APLICACAO, CODIGO, NOMETABELA, DESCRICAO, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                              "VALUES (1, 'G', 'ZTDINAM', 'GFILIAL', 'Tabela de teste', 'teste', $DATE, 'teste', $DATE)");
            // ReadView with null arguments must include the ZTDINAM row in its GDINAM table.
            using (var server = SOLRITRABroker.CreateServer<IRMSDataServer>("SOLRITRAUserFieldsConsistServer"))
                Assert.Contains(server.ReadView(Contexto(), null, null).Tables["GDINAM"].Rows.Cast<DataRow>(), r => (string)r["CODIGO"] == "ZTDINAM");
        }

        [Fact]
        public void Jobs_ListaDasExecucoesComSituacaoETempo()
        {
            using (IDbServices dbs = NovoDbs())
            {
                dbs.QueryExec("DELETE FROM GJOBXEXECUCAO WHERE IDJOB = 99290");
                dbs.QueryExec("DELETE FROM GJOBX WHERE IDJOB = 99290");
                // Job 99290 with one execution of STATUS 2, running from 08:00 to 09:05 on the
                // same day.
                dbs.QueryExec("INSERT INTO GJOBX (IDJOB, NOME, CLASSEPROCESSO, CODCOLIGADA, CODSISTEMA, CODUSUARIO, DATACRIACAO, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                              "VALUES (99290, 'Job de teste', 'ZtProc', 1, 'G', :1, $DATE, 'teste', $DATE, 'teste', $DATE)", Usuario);
                dbs.QueryExec("INSERT INTO GJOBXEXECUCAO (IDJOB, IDEXECUCAO, STATUS, DATAINIEXEC, DATAFIMEXEC, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                              "VALUES (99290, 1, 2, :1, :2, 'teste', $DATE, 'teste', $DATE)", new DateTime(2026, 1, 1, 8, 0, 0), new DateTime(2026, 1, 1, 9, 5, 0));
            }
            // ReadViewProcessList filters by the job id given as the key.
            DataRow execucao = Servidor<IRMSSliceableData>("SOLRITRASliceableData").ReadViewProcessList(new object[] { 99290 }).Tables["GJOBX"].Rows[0];
            Assert.Equal("02-FINALIZADO", execucao["STATUS"]);
            Assert.Equal("08:00:00", execucao["HORAINIEXEC"]);
            // TEMPO is hours and minutes between start and end, joined by '-': 09:05 minus 08:00
            // is 1 h 5 min, so "01-05".
            Assert.Equal("01-05", execucao["TEMPO"]);
        }

        [Fact]
        public void MenuDeMetadados_ProjetoAtivoDaClasseDoRibbon()
        {
            using (IDbServices dbs = NovoDbs())
            {
                // INSERT IGNORE keeps project ZTPRJ and its menu entry for class ZtRibbon if they
                // already exist.
                dbs.QueryExec("INSERT IGNORE INTO GMDPROJETO (CODIGO, ROTULO, ATIVO, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) VALUES ('ZTPRJ', 'Projeto', 1, 'teste', $DATE, 'teste', $DATE)");
                dbs.QueryExec("INSERT IGNORE INTO GMDPROJETOMENU (CODPROJETO, NOMECLASSE, MENUPAI, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) VALUES ('ZTPRJ', 'ZtRibbon', 'Cadastros', 'teste', $DATE, 'teste', $DATE)");
            }
            DataTable menu = Servidor<IRMMdiServer>("RMMdiServer").GetMetadataMenu("ZtRibbon").Tables["GMDPROJETOMENU"];
            Assert.Equal("Cadastros", menu.Rows[0]["MENUPAI"]);
        }

        [Fact]
        public void MenuDoMdi_RelatoriosDaColigadaEDoSistemaEGraficosDoMenu()
        {
            // Control-column values appended to each inserted row.
            const string Ctrl = ", 'teste', $DATE, 'teste', $DATE";
            using (IDbServices dbs = NovoDbs())
            {
                // Clears the test range of report and chart ids, plus the test profile and its
                // user link.
                dbs.QueryExec("DELETE FROM RRPTREPORT WHERE ID > 99300");
                dbs.QueryExec("DELETE FROM GGRAFICO WHERE ID > 99300");
                dbs.QueryExec("DELETE FROM RPERMIS WHERE CODPERFIL = 'ZTREL'");
                dbs.QueryExec("DELETE FROM GUSRPERFIL WHERE CODUSUARIO = 'ztrelat'");
                // No menu: os da coligada 1 ou globais (0) do sistema G com DISPONIVELMENU = 1; o perfil do usuário só emite o grupo 10
                dbs.QueryExec("INSERT INTO RRPTREPORT (CODCOLIGADA, ID, CODIGO, CODAPLICACAO, GRUPO, DISPONIVELMENU, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) VALUES " +
                              "(1, 99301, 'ZT1', 'G', 10, 1" + Ctrl + "), (0, 99302, 'ZT2', 'G', NULL, 1" + Ctrl + "), (1, 99303, 'ZT3', 'G', 20, 1" + Ctrl + "), " +
                              "(1, 99304, 'ZT4', 'G', NULL, 0" + Ctrl + "), (2, 99305, 'ZT5', 'G', NULL, 1" + Ctrl + "), (1, 99306, 'ZT6', 'V', NULL, 1" + Ctrl + ")");
                dbs.QueryExec("INSERT INTO GUSRPERFIL (CODCOLIGADA, CODSISTEMA, CODUSUARIO, CODPERFIL, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) VALUES (1, 'G', 'ztrelat', 'ZTREL'" + Ctrl + ")");
                // Profile ZTREL may emit report group 10 only.
                dbs.QueryExec("INSERT INTO RPERMIS (CODSISTEMA, CODPERFIL, GRUPORELAT, NIVELEMISSAO, NIVELALTERACAO, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) VALUES ('G', 'ZTREL', 10, 1, 1" + Ctrl + ")");
                dbs.QueryExec("INSERT INTO GGRAFICO (CODCOLIGADA, ID, NOME, DISPONIVELMENU, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) VALUES " +
                              "(1, 99301, 'ZT no menu', 1" + Ctrl + "), (0, 99302, 'ZT global', 1" + Ctrl + "), (1, 99303, 'ZT fora', 0" + Ctrl + "), (2, 99304, 'ZT outra', 1" + Ctrl + ")");
            }
            IRMMdiServer mdi = Servidor<IRMMdiServer>("RMMdiServer");
            // Keeps only values starting with "ZT" and sorts them, so rows seeded by other tests
            // do not affect the comparison.
            Func<DataTable, string, string[]> zt = (t, c) => t.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[c])).Where(v => v.StartsWith("ZT")).OrderBy(v => v).ToArray();
            // Without a user no group filter applies: ZT1 (group 10), ZT2 (no group) and ZT3
            // (group 20).
            Assert.Equal(new[] { "ZT1", "ZT2", "ZT3" }, zt(mdi.GetMenuReportsData(1, "G"), "CODIGO"));
            // For ztrelat, ZT3 in group 20 is dropped. ZT1 in the permitted group 10 stays, and so
            // does ZT2, which has no group.
            Assert.Equal(new[] { "ZT1", "ZT2" }, zt(mdi.GetMenuReportsData(1, "G", "ztrelat"), "CODIGO"));
            // Charts 99301 (coligada 1) and 99302 (global) are in the menu. 99303 has
            // DISPONIVELMENU 0 and 99304 belongs to coligada 2.
            Assert.Equal(new[] { "ZT global", "ZT no menu" }, zt(mdi.GetMenuGraphData(1), "NOME"));
        }

        [Fact]
        public void CalcCRCFull_RefazOsCrcsEOUsuarioEditadoAMaoEntraDeNovo()
        {
            using (IDbServices dbs = NovoDbs())
            {
                // License row for coligada 1 and system G with 5 users, written directly with
                // CONTROLE 0.
                dbs.QueryExec("DELETE FROM GLICENCA WHERE CODCOLIGADA = 1 AND CODSISTEMA = 'G'");
                dbs.QueryExec("INSERT INTO GLICENCA (CODCOLIGADA, CODSISTEMA, NROSERIE, NUMUSUARIOS, CONTROLE, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                              "VALUES (1, 'G', 'ZT', 5, 0, 'teste', $DATE, 'teste', $DATE)");
                // Edits the user's GUSUARIO row directly, outside the servers. After this the
                // login is expected to fail until CRCs are recalculated.
                dbs.QueryExec("UPDATE GUSUARIO SET DOMINIOREDE = 'ZTDOMINIO', RECMODIFIEDBY = 'teste', RECMODIFIEDON = $DATE WHERE CODUSUARIO = :1", Usuario);
            }
            // Keeps the logged-in session, because the login attempts need an empty context while
            // CalcCRCFull runs with the session.
            CorporePrincipal sessao = SOLRITRAContextManager.Principal;
            string mensagem;
            SOLRITRALoginErrorCode codigo;
            SOLRITRAContextManager.SetContextData(null);
            Servidor<IRMSLoginServer>("SOLRITRALoginServer").ExecuteWeb(LoginServerFixture.Alias, Usuario, LoginServerFixture.Senha, "127.0.0.1", out codigo, out mensagem);
            Assert.NotEqual(SOLRITRALoginErrorCode.OK, codigo);

            SOLRITRAContextManager.SetContextData(sessao);
            // Recalculates the CRCs as the original session. After this, the same login succeeds
            // again.
            Servidor<IRMSCalcCRCWin32Server>("SOLRITRACalcCRCWin32Server").CalcCRCFull();

            SOLRITRAContextManager.SetContextData(null);
            Servidor<IRMSLoginServer>("SOLRITRALoginServer").ExecuteWeb(LoginServerFixture.Alias, Usuario, LoginServerFixture.Senha, "127.0.0.1", out codigo, out mensagem);
            Assert.True(SOLRITRALoginErrorCode.OK == codigo, mensagem);
        }

        [Fact]
        public void PermissaoDeModulo_NegadaSaiDoMenuEPermitidaVolta()
        {
            using (IDbServices dbs = NovoDbs())
            {
                dbs.QueryExec("DELETE FROM GMODULO WHERE CODSISTEMA = 'ZM'");
                dbs.QueryExec("DELETE FROM GPERMIS WHERE CODSISTEMA = 'ZM'");
                // Active module ZM with class GARMEREL.Tests.ModuloZM, and a GPERMIS row for
                // ztmodulo as a non-supervisor in coligada 1.
                dbs.QueryExec("INSERT INTO GMODULO (CODSISTEMA, CLASSNAME, MODULECAPTION, LOADORDER, ACTIVE, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                              "VALUES ('ZM', 'GARMEREL.Tests.ModuloZM', 'Módulo ZM', 1, 1, 'teste', $DATE, 'teste', $DATE)");
                dbs.QueryExec("INSERT INTO GPERMIS (CODCOLIGADA, CODSISTEMA, CODUSUARIO, SUPERVISOR, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                              "VALUES (1, 'ZM', 'ztmodulo', 0, 'teste', $DATE, 'teste', $DATE)");
            }
            // A coligada escolhida no MDI
            SOLRITRAContextManager.Principal.CodColigada = 1;
            IRMMdiServer mdi = Servidor<IRMMdiServer>("RMMdiServer");
            IRMSSecurityUtilsServer seguranca = Servidor<IRMSSecurityUtilsServer>("SOLRITRASecurityUtilsServer");
            // True when the MDI menu for ztmodulo contains the test module's class.
            Func<bool> noMenu = () => mdi.GetMenuData("ztmodulo").Rows.Cast<DataRow>().Any(r => (string)r["CLASSNAME"] == "GARMEREL.Tests.ModuloZM");
            Assert.True(noMenu());
            // Denying the permission removes the module from the menu, and granting it again
            // brings it back.
            seguranca.DefineModulePermission("GARMEREL.Tests.ModuloZM", false);
            Assert.False(noMenu());
            seguranca.DefineModulePermission("GARMEREL.Tests.ModuloZM", true);
            Assert.True(noMenu());
        }
    }
}
