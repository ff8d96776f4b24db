using System;
using System.Linq;
using Fluig.Webdesk;
using GARMEREL.Lib;
using GARMEREL.Lib.Criptografia;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.GParams;
using GARMEREL.Lib.Interfaces;
using GARMEREL.Lib.Server;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Integração com o Fluig: os parâmetros do Fluig vêm de GPARAMS (SOLRITRAFluigMod.GetParamsFluig, que valida o
    /// administrador no ECMColleagueService); as atividades do usuário numa solicitação (GetActiveStatesColleagueID) pedem ao
    /// SOLRITRAFluigIntegrationServer o colaborador do Fluig ligado ao usuário do RM (GUSUARIO, pelo ColleagueService) e
    /// consultam o WorkflowEngineService com ele; o RMSECMServices lê as pastas e envia documentos ao ECM; tudo contra o
    /// stand-in do Fluig (stubs/Fluig) em 127.0.0.1.
    /// A integração SAML (RMSSAMLIntegration) e os parâmetros do Google (SOLRITRAGoogleParametersServer) do produto entram
    /// registrados no SOLRITRABrokerContainer, com o banco do teste, como o broker pede nos testes unitários.
    /// </summary>
    [Collection("SOLRITRABrokerContainer")]
    public class FluigTests : IDisposable
    {
        private const string Usuario = "zfluigjoao";
        private readonly System.Security.Principal.IPrincipal _principalOriginal = System.Threading.Thread.CurrentPrincipal;

        public FluigTests()
        {
            // No Mono a primeira chamada SOAP passa o ConfigurationManager ao System.Web, cujas appSettings (do web.config, que
            // não há) vêm vazias: as do app.config entram antes nas configurações e no catálogo do broker, como no Host ao subir
            CriticalLogTests.MontaBroker();
            System.Threading.Thread.CurrentPrincipal = new CorporePrincipal(new CorporeIdentity("mestre"))
            {
                CodColigada = 1, CodSistema = "G", NetDomain = "@#TESTES_UNITARIOS#@", UnitTestsSessionToken = Guid.NewGuid().ToString()
            };
        }

        public void Dispose()
        {
            // Sem integração SAML para os outros testes (o menu filtra as tags por ela)
            using (IDbServices dbs = NovoDbs())
                PrepararGParams(dbs, "UPDATE GPARAMS SET FLUIGTIPOINTEGRACAO = NULL, RECMODIFIEDBY = 'teste', RECMODIFIEDON = $DATE");
            SOLRITRABrokerContainer.ResetContainer();
            System.Threading.Thread.CurrentPrincipal = _principalOriginal;
        }

        #region Apoio
        /// <summary>Com o principal de teste o DbServices e o autoincremento viriam do container: são criados fora da sessão.</summary>
        private static IDbServices NovoDbs()
        {
            return ForaDaSessao(() => SOLRITRAFluentFactory.Current.DbServices("MySql.Data.MySqlClient", MariaDbTests.ConnectionString));
        }

        /// <summary>Servidores e módulos do fluxo ECM, com o banco do teste, no SOLRITRABrokerContainer.</summary>
        private static void RegistrarFluxoEcm(IDbServices dbs)
        {
            SOLRITRABrokerContainer.RegisterObject<IGParamsModule>(new GParamsModule(), "GPARAMSModule");
            SOLRITRABrokerContainer.RegisterServer<IRMSSAMLIntegration>(new IntegracaoSaml(dbs), "RMSSAMLIntegration");
            SOLRITRABrokerContainer.RegisterServer<IRMSGoogleParametersServer>(new ParametrosGoogle(dbs), "SOLRITRAGoogleParametersServer");
            SOLRITRABrokerContainer.RegisterServer<IRMSFluigIntegrationServer>(new IntegracaoFluig(dbs), "SOLRITRAFluigIntegrationServer");
            SOLRITRABrokerContainer.RegisterServer<IRMSFluigServer>(new ServidorFluig(dbs), "SOLRITRAFluigServer");
            SOLRITRABrokerContainer.RegisterObject<SOLRITRAFluigMod>(() => new SOLRITRAFluigMod());
            SOLRITRABrokerContainer.RegisterModule<IRMSDataServerWorkflowModule>(new SOLRITRADataServerWorkflowECMModule(), "SOLRITRADataServerWorkflowECMModule");
        }

        private static T ForaDaSessao<T>(Func<T> criar)
        {
            var principal = System.Threading.Thread.CurrentPrincipal;
            System.Threading.Thread.CurrentPrincipal = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity(""), null);
            try
            {
                return criar();
            }
            finally
            {
                System.Threading.Thread.CurrentPrincipal = principal;
            }
        }

        /// <summary>Servidor de integração com o acesso a banco do teste (sem login).</summary>
        private class IntegracaoFluig : SOLRITRAFluigIntegrationServer
        {
            public IntegracaoFluig(IDbServices dbs) { DBS = dbs; }
            protected override void InitServer() { }
        }

        /// <summary>Integração SAML com o acesso a banco do teste (sem login).</summary>
        private class IntegracaoSaml : RMSSAMLIntegration
        {
            public IntegracaoSaml(IDbServices dbs) { DBS = dbs; }
            protected override void InitServer() { }
        }

        /// <summary>Parâmetros do Google com o acesso a banco do teste (sem login).</summary>
        private class ParametrosGoogle : SOLRITRAGoogleParametersServer
        {
            public ParametrosGoogle(IDbServices dbs) { DBS = dbs; }
            protected override void InitServer() { }
        }

        /// <summary>Servidor do Fluig com o acesso a banco do teste (sem login).</summary>
        private class ServidorFluig : SOLRITRAFluigServer
        {
            public ServidorFluig(IDbServices dbs) { DBS = dbs; }
            protected override void InitServer() { }
        }

        /// <summary>Servidor de fluxos de DataServer com o acesso a banco do teste (sem login).</summary>
        private class ServidorFluxos : SOLRITRADataServerWorkflowServer
        {
            public ServidorFluxos(IDbServices dbs) { DBS = dbs; }
            protected override void InitServer() { }
        }

        /// <summary>Painéis do usuário (SOLRITRAPartsServer) com o acesso a banco do teste (sem login).</summary>
        private class ServidorPaineis : GARMEREL.Lib.Server.SOLRITRAParts.SOLRITRAPartsServer
        {
            public ServidorPaineis(IDbServices dbs) { DBS = dbs; }
            protected override void InitServer() { }
        }

        private static void PrepararBanco(IDbServices dbs, string enderecoFluig)
        {
            LoginServerFixture.SemearParametros(dbs);   // os campos do Fluig ficam fora do CRC de GPARAMS
            // Integração SAML opcional (FLUIGTIPOINTEGRACAO 1): o colaborador é procurado no Fluig
            dbs.QueryExec("UPDATE GPARAMS SET FLUIGSERVERURL = :1, FLUIGIDEMPRESA = '1', FLUIGUSUARIO = 'fluigadm', FLUIGSENHA = :2, FLUIGTIPOINTEGRACAO = 1, " +
                          "RECMODIFIEDBY = 'teste', RECMODIFIEDON = $DATE",
                          enderecoFluig, new SOLRITRACriptografia().Encripty("S3nh@Fluig", "RMFLUIG"));
            dbs.QueryExec("DELETE FROM GUSUARIO WHERE CODUSUARIO = :1", Usuario);
            dbs.QueryExec("INSERT INTO GUSUARIO (CODUSUARIO, NOME, STATUS, EMAIL, USERID, USERIDFLUIGIDENTITY, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                          "VALUES (:1, 'João da Silva', 1, 'joao.silva@empresa.com.br', 'joao', 'id-joao', 'teste', $DATE, 'teste', $DATE)", Usuario);
            PrepararGParams(dbs);
        }

        private static void PrepararGParams(IDbServices dbs, params string[] sql)
        {
            foreach (string s in sql)
                dbs.QueryExec(s);
            using (var gparams = new GParamsModule())
            {
                gparams.SetDbServices(dbs);
                gparams.ClearGParamsCache();
            }
        }
        #endregion

        [Fact]
        public void Fluig_AtividadesDoUsuarioPeloColaboradorMapeadoPeloEmail_MapeamentoFicaNoCache()
        {
            using (var fluig = new FluigServidor())
            using (IDbServices dbs = NovoDbs())
            {
                fluig.Colaboradores.Add(new Colaborador { CompanyId = 1, ColleagueId = "adm", Login = "fluigadm", Senha = "S3nh@Fluig", Email = "adm@empresa.com.br" });
                fluig.Colaboradores.Add(new Colaborador { CompanyId = 1, ColleagueId = "00042", Login = "jsilva", Nome = "João da Silva", Email = "joao.silva@empresa.com.br" });
                fluig.Tarefas.Add(new Tarefa { CompanyId = 1, ProcessInstanceId = 7, State = 5, ColleagueId = "00042" });
                fluig.Tarefas.Add(new Tarefa { CompanyId = 1, ProcessInstanceId = 7, State = 9, ColleagueId = "adm" });
                PrepararBanco(dbs, fluig.Endereco);

                SOLRITRABrokerContainer.RegisterObject<IGParamsModule>(new GParamsModule(), "GPARAMSModule");
                SOLRITRABrokerContainer.RegisterServer<IRMSSAMLIntegration>(new IntegracaoSaml(dbs), "RMSSAMLIntegration");
                SOLRITRABrokerContainer.RegisterServer<IRMSGoogleParametersServer>(new ParametrosGoogle(dbs), "SOLRITRAGoogleParametersServer");
                SOLRITRABrokerContainer.RegisterServer<IRMSFluigIntegrationServer>(new IntegracaoFluig(dbs), "SOLRITRAFluigIntegrationServer");

                var fluigMod = new SOLRITRAFluigMod();
                fluigMod.SetDbServices(dbs);
                SOLRITRAFluigConfig config = fluigMod.GetParamsFluig(null);
                Assert.Equal(fluig.Endereco, config.FluigServerAddress);

                // Nem USERIDFLUIGIDENTITY nem USERID são colaboradores no Fluig: o mapeamento vem pelo e-mail
                Assert.Equal(new[] { 5 }, fluigMod.GetActiveStatesColleagueID(0, 7, null, Usuario, config));

                // O mapeamento fica no cache da integração: vale mesmo sem o colaborador no Fluig
                fluig.Colaboradores.RemoveAll(c => c.ColleagueId == "00042");
                Assert.Equal(new[] { 5 }, fluigMod.GetActiveStatesColleagueID(0, 7, null, Usuario, config));
            }
        }

        [Fact]
        public void FluxoEcm_SolicitacaoNaEtapaQueBloqueia_RecusaOProcessoDoCenarioLidoPeloPartsServer()
        {
            using (var fluig = new FluigServidor())
            using (IDbServices dbs = NovoDbs())
            {
                // O administrador (login fluigadm) é o colaborador "adm"; as solicitações 1001 e 1002 estão nas atividades 1 e 2
                fluig.Colaboradores.Add(new Colaborador { CompanyId = 1, ColleagueId = "adm", Login = "fluigadm", Senha = "S3nh@Fluig", Email = "fluigadm" });
                fluig.Tarefas.Add(new Tarefa { CompanyId = 1, ProcessInstanceId = 1001, State = 1, ColleagueId = "adm" });
                fluig.Tarefas.Add(new Tarefa { CompanyId = 1, ProcessInstanceId = 1002, State = 2, ColleagueId = "adm" });
                PrepararBanco(dbs, fluig.Endereco);
                const string Controle = ", RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) VALUES (", Valores = ", 'teste', $DATE, 'teste', $DATE)";
                dbs.QueryExec("DELETE FROM GPARTSUSR WHERE CODUSUARIO = :1", Usuario);
                dbs.QueryExec("DELETE FROM GDATASERVERWORKFLOWITEM WHERE IDDATASERVERWORKFLOW = 78");
                dbs.QueryExec("DELETE FROM GDATASERVERWORKFLOWSTATE WHERE IDDATASERVERWORKFLOW = 78");
                dbs.QueryExec("DELETE FROM GDATASERVERWORKFLOW WHERE IDDATASERVERWORKFLOW = 78");
                dbs.QueryExec("DELETE FROM GPARAMETROSSISTEMA WHERE ID = :1", (int)SystemParameters.USEWFINTEGRATION);
                dbs.QueryExec("INSERT INTO GPARAMETROSSISTEMA (ID, CODIGO, VALOR, TIPO" + Controle + ":1, 'USEWFINTEGRATION', '1', 'C'" + Valores, (int)SystemParameters.USEWFINTEGRATION);
                dbs.QueryExec("INSERT INTO GDATASERVERWORKFLOW (IDDATASERVERWORKFLOW, TIPO, DATASERVER, FLUIGCOMPANYID, FLUIGPROCESSID" + Controle + "78, 2, 'SOLRITRAPartsServer', 1, 'ZCompra'" + Valores);
                // Na atividade 1 o processo ZFaturar fica bloqueado para os cenários da versão 1
                dbs.QueryExec("INSERT INTO GDATASERVERWORKFLOWSTATE (IDDATASERVERWORKFLOWSTATE, IDDATASERVERWORKFLOW, CONDICAOBLOQUEIO, BLOQUEARPROCESSOS, ACTIONPROCESSOS, SERVERPROCESSOS, FLUIGSTATEID" +
                              Controle + "78, 78, 'VERSAO = ''1''', 1, '', 'ZFaturar', 1" + Valores);
                foreach (int guia in new[] { 7, 8 })
                {
                    dbs.QueryExec("INSERT INTO GPARTSUSR (CODCOLIGADA, CODUSUARIO, CODGUIA, NOME, VERSAO" + Controle + "1, :1, :2, 'Cenario', '1'" + Valores, Usuario, guia);
                    dbs.QueryExec("INSERT INTO GDATASERVERWORKFLOWITEM (IDDATASERVERWORKFLOWITEM, IDDATASERVERWORKFLOW, DATASERVER, PK, ATIVO, FLUIGPROCESSID" + Controle + ":1, 78, 'SOLRITRAPartsServer', :2, 1, :3" + Valores,
                                  70 + guia, "1;" + Usuario + ";" + guia, 994 + guia);
                }

                RegistrarFluxoEcm(dbs);
                SOLRITRABrokerContainer.RegisterServer<IRMSDataServer>(new ServidorPaineis(dbs), "SOLRITRAPartsServer");

                // O cenário é lido pelo SOLRITRAPartsServer para conferir a condição da etapa
                Func<int, bool> permite = guia =>
                {
                    var processo = new SOLRITRAParamsProc { ServerName = "ZFaturar", PrimaryKeyNames = new[] { "CODCOLIGADA", "CODUSUARIO", "CODGUIA" } };
                    processo.PrimaryKeyList.Add(new object[] { 1, Usuario, guia });
                    return new ServidorFluxos(dbs).AllowExecuteProcess(new SOLRITRAContext { CodColigada = 1, CodUsuario = Usuario }, processo, "SOLRITRAPartsServer");
                };
                Assert.False(permite(7));
                Assert.True(permite(8));
            }
        }

        [Fact]
        public void Ecm_ArvoreDePastasEDocumentoEnviadoAUmaPastaQueExiste()
        {
            NovoDbs().Dispose();   // o provider do MySQL é lido da configuração antes do cliente SOAP (o Dispose da classe usa o banco)
            using (var fluig = new FluigServidor())
            using (var ecm = new RMSECMServices())
            {
                fluig.Colaboradores.Add(new Colaborador { CompanyId = 1, ColleagueId = "mestre", Login = "mestre", Senha = "S3nh@Ecm" });
                fluig.Pastas.Add(new Pasta { CompanyId = 1, DocumentId = 10, ParentId = 0, Descricao = "Documentos" });
                fluig.Pastas.Add(new Pasta { CompanyId = 1, DocumentId = 11, ParentId = 10, Descricao = "Compras" });
                fluig.Pastas.Add(new Pasta { CompanyId = 2, DocumentId = 20, ParentId = 0, Descricao = "Arquivo" });
                fluig.Pastas.Add(new Pasta { CompanyId = 2, DocumentId = 21, ParentId = 20, Descricao = "Contratos" });
                var endereco = new Uri(fluig.Endereco);
                string porta = endereco.Port.ToString();

                var pastas = ecm.GetUrls(endereco.Host, porta, "webdesk", "mestre", "S3nh@Ecm", "1").Tables["FOLDER"];
                Assert.Equal(new[] { "10 1 Documentos", "11 10 Compras" }, pastas.Rows.Cast<System.Data.DataRow>().Select(r => r["Id"] + " " + r["ParentID"] + " " + r["ECM"]));

                // A árvore é a da empresa pedida, em todos os níveis
                pastas = ecm.GetUrls(endereco.Host, porta, "webdesk", "mestre", "S3nh@Ecm", "2").Tables["FOLDER"];
                Assert.Equal(new[] { "20 1 Arquivo", "21 20 Contratos" }, pastas.Rows.Cast<System.Data.DataRow>().Select(r => r["Id"] + " " + r["ParentID"] + " " + r["ECM"]));

                // O documento é enviado pelo usuário do contexto (mestre) para a pasta escolhida
                ecm.SendSimpleDocument(endereco.Host, porta, "webdesk", "mestre", "S3nh@Ecm", "1", new byte[] { 65, 66 }, "ztecm.txt", "Relatório", 11);
                Documento documento = Assert.Single(fluig.Documentos);
                Assert.Equal(new object[] { 11, "Relatório", "mestre", "ztecm.txt" }, new object[] { documento.ParentId, documento.Descricao, documento.Publicador, documento.Arquivos.Single() });

                Assert.Contains("Pasta 99", Assert.ThrowsAny<Exception>(() =>
                    ecm.SendSimpleDocument(endereco.Host, porta, "webdesk", "mestre", "S3nh@Ecm", "1", new byte[] { 65 }, "ztecm.txt", "Outro", 99)).Message);
                Assert.Single(fluig.Documentos);
            }
        }

        [Fact]
        public void FluxoEcm_EtapasVemDoProcessoNoFluig_SolicitacaoDoRegistroGravadaComONumeroDoFluig()
        {
            using (var fluig = new FluigServidor())
            using (IDbServices dbs = NovoDbs())
            {
                fluig.Colaboradores.Add(new Colaborador { CompanyId = 1, ColleagueId = "adm", Login = "fluigadm", Senha = "S3nh@Fluig", Email = "adm@empresa.com.br" });
                fluig.Colaboradores.Add(new Colaborador { CompanyId = 1, ColleagueId = "00042", Login = "jsilva", Email = "joao.silva@empresa.com.br" });
                fluig.Estados.Add(new Estado { CompanyId = 1, ProcessId = "ZCompra", Sequence = 4, Nome = "Solicitar" });
                fluig.Estados.Add(new Estado { CompanyId = 1, ProcessId = "ZCompra", Sequence = 7, Nome = "Aprovar" });
                PrepararBanco(dbs, fluig.Endereco);
                dbs.QueryExec("DELETE FROM GDATASERVERWORKFLOWITEM WHERE DATASERVER = 'ZFluigCompraData'");

                RegistrarFluxoEcm(dbs);
                SOLRITRABrokerContainer.RegisterObject<IRMSAutoInc>(ForaDaSessao(() => SOLRITRAAutoInc.CreateSOLRITRAAutoInc(dbs)), "SOLRITRAAutoInc");

                var servidor = new ServidorFluxos(dbs);
                var fluxo = new SOLRITRADataServerECMWorkflow { Id = 77, DataServerName = "ZFluigCompraData", ActionName = "ZFluigCompraAction", CompanyId = 1, ProcessId = "ZCompra" };
                Assert.Equal(new[] { "4 Solicitar", "7 Aprovar" }, servidor.LoadWorkflowStates(fluxo).Cast<SOLRITRADataServerECMWorkflowState>().Select(e => e.StateId + " " + e.StateName));

                // Inclusão do registro 5: a solicitação é aberta no Fluig pelo colaborador do usuário (mapeado pelo e-mail)
                var registros = new System.Data.DataTable("ZFLUIGCOMPRA");
                registros.PrimaryKey = new[] { registros.Columns.Add("ID", typeof(int)) };
                registros.Rows.Add(5);
                servidor.GenerateRecordWorkflowFlow(new SOLRITRAContext { CodColigada = 1, CodUsuario = Usuario }, fluxo, registros);

                Tarefa tarefa = Assert.Single(fluig.Tarefas);
                Assert.Equal(new object[] { "00042", 4 }, new object[] { tarefa.ColleagueId, tarefa.State });
                Assert.Equal(tarefa.ProcessInstanceId, Convert.ToInt32(dbs.QueryValue(null,
                    "SELECT FLUIGPROCESSID FROM GDATASERVERWORKFLOWITEM WHERE DATASERVER = 'ZFluigCompraData' AND PK = '5' AND IDDATASERVERWORKFLOW = 77")));
            }
        }
    }
}
