using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.ServiceModel;
using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.DataProtection.Server;
using GARMEREL.Lib.Server;
using GARMEREL.Lib.Update;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Sobe o Host (medindo a partida até o primeiro login), grava os usuários de teste e faz o login pelo WCF, como um cliente.
    /// </summary>
    public class BrokerClientFixture : IDisposable
    {
        internal readonly SOLRITRAHostConnection Host = new SOLRITRAHostConnection("127.0.0.1", 18051);
        internal readonly TimeSpan Partida;
        internal readonly CorporePrincipal Principal;
        private readonly SOLRITRAAzureHostService _host;

        public BrokerClientFixture()
        {
            Stopwatch relogio = Stopwatch.StartNew();
            _host = new SOLRITRAAzureHostService("127.0.0.1");
            LoginServerFixture.Semear();
            SOLRITRAContextManager.SetContextData(null);
            Principal = ClienteDeLicenca.Login(Host);
            Partida = relogio.Elapsed;
        }

        public void Dispose()
        {
            SOLRITRAContextManager.SetContextData(null);
            _host.Dispose();
        }
    }

    /// <summary>
    /// Cliente num AppDomain à parte (sem a marca do Host): SOLRITRABroker.CreateServer cria canais WCF para o Host.
    /// </summary>
    public class ClienteDeLicenca : MarshalByRefObject
    {
        internal static CorporePrincipal Login(SOLRITRAHostConnection host)
        {
            var login = (IRMSLoginServer)SOLRITRABroker.GetServerInstance(typeof(IRMSLoginServer), "SOLRITRALoginServer", false, host);
            CorporePrincipal principal = login.ExecuteWeb(LoginServerFixture.Alias, "ztlogin_ok", LoginServerFixture.Senha, "127.0.0.1", out SOLRITRALoginErrorCode codigo, out string mensagem);
            Assert.True(SOLRITRALoginErrorCode.OK == codigo, mensagem);
            return principal;
        }

        /// <summary>
        /// Três chamadas seguidas ao servidor de licenças pelo SOLRITRALicence; devolve o total ou a recusa de cada uma.
        /// </summary>
        public string[] TresChamadas()
        {
            Entrar();
            string[] respostas = new string[3];
            for (int i = 0; i < 3; i++)
            {
                // Cada chamada lê o proxy duas vezes (using (LicenceServer) { LicenceServer.GetTotal(...) }); a recusa do
                // License Server (stand-in) volta do servidor como FaultException, e o canal descartado não pode voltar
                try
                {
                    respostas[i] = SOLRITRALicence.GetTotal(SOLRITRALicence.SLOT_BASEDETESTE).ToString();
                }
                catch (FaultException e)
                {
                    respostas[i] = e.Message;
                }
            }
            return respostas;
        }

        /// <summary>
        /// Lê duas vezes um parâmetro do sistema com o cache do cliente (a segunda leitura descarta o proxy sem chamá-lo),
        /// grava o valor e devolve o que o servidor lê depois.
        /// </summary>
        public string ParametroLidoDuasVezesEGravado(string valor)
        {
            Entrar();
            for (int i = 0; i < 2; i++)
                SOLRITRASystemParameter<string>.GetParameter(SystemParameters.HelpWikiDomain, "HELPWIKIDOMAIN", SystemSourceParameters.HelpWiki, "Help", "Domínio do help", string.Empty, false, true);
            SOLRITRASystemParameter<string>.SetParameter(SystemParameters.HelpWikiDomain, valor);
            return SOLRITRASystemParameter<string>.GetParameter(SystemParameters.HelpWikiDomain, false).Value;
        }

        /// <summary>
        /// Lookup de três itens de GDEFCOMPL: a descrição, um item que falha no servidor e um que pede uma coluna que o banco
        /// não tem. Devolve o valor do primeiro, o tipo da exceção do segundo, a mensagem da do terceiro e se o cliente carregou o MySql.Data.
        /// </summary>
        public string[] LookupComItensQueFalham()
        {
            Entrar();
            var args = new ReadLookupValuesAssyncEventArgs { Context = new SOLRITRAContext { CodUsuario = "ztlogin_ok", CodColigada = 1, CodSistema = "G" } };
            object[] filtro = { "TABDADOS = 'ZTBROKER'" };
            args.Items.Add(new ReadLookupValuesAssyncItem("SOLRITRAUserFieldsDefComplServer", new[] { "DESCRICAO" }, filtro, null, false));
            // Com ownerData, o servidor lê a coluna TABDADOS, que não foi pedida: ArgumentException (do System.Data)
            args.Items.Add(new ReadLookupValuesAssyncItem("SOLRITRAUserFieldsDefComplServer", new[] { "DESCRICAO" }, filtro, "T", false));
            args.Items.Add(new ReadLookupValuesAssyncItem("SOLRITRAUserFieldsDefComplServer", new[] { "NOPE" }, filtro, null, false));

            var lookup = (IRMSLookupServer)SOLRITRABroker.GetServerInstance(typeof(IRMSLookupServer), "SOLRITRALookupServer", false, new SOLRITRAHostConnection("127.0.0.1", 18051));
            List<object[]> valores = lookup.ReadLookupValuesAssync(args);
            return new[] { Convert.ToString(valores[0][0]), valores[1][0].GetType().FullName, ((Exception)valores[2][0]).Message,
                Array.Exists(AppDomain.CurrentDomain.GetAssemblies(), a => a.GetName().Name == "MySql.Data").ToString() };
        }

        private static void Entrar()
        {
            var adapter = new SOLRITRAAppConfigAdapter();
            adapter.RegisterSetting(System.Configuration.ConfigurationManager.AppSettings);
            GARMEREL.Lib.ConfigOptions.Settings.Default.RegisterAdapter(adapter);
            SOLRITRABroker.Params.LoadConfig();
            SOLRITRAContextManager.SetContextData(Login(new SOLRITRAHostConnection("127.0.0.1", 18051)));
        }
    }

    /// <summary>
    /// Chamadas de um cliente ao Host pelo broker: servidor de construtor protegido, proxies do servidor de licenças,
    /// tipos do produto que não são os declarados nos contratos, coleções em IEnumerable, array num dicionário, exceção
    /// num item da resposta, e a partida do Host.
    /// </summary>
    [Collection("Host")]
    public class BrokerClientTests : IClassFixture<BrokerClientFixture>
    {
        private const string Controle = "RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON";
        private const string Valores = "'teste', $DATE, 'teste', $DATE";
        private readonly BrokerClientFixture _fixture;

        public BrokerClientTests(BrokerClientFixture fixture)
        {
            _fixture = fixture;
            SOLRITRAContextManager.SetContextData(fixture.Principal);
        }

        private T Servidor<T>(string id)
        {
            return (T)SOLRITRABroker.GetServerInstance(typeof(T), id, false, _fixture.Host);
        }

        [Fact]
        public void ServidorDeConstrutorProtegido_PublicadoERespondeAoCliente()
        {
            string execucao = Guid.NewGuid().ToString();
            DataSet jobs = Servidor<IRMSJobServerOLD>("SOLRITRAJobServerOLD").GetJobInfo(execucao);
            Assert.IsType<DsJobs>(jobs);
            Servidor<IRMSJobServerOLD>("SOLRITRAJobServerOLD").Delete(execucao);
        }

        /// <summary> Chama o cliente num AppDomain novo: os caches estáticos do broker e dos parâmetros começam vazios. </summary>
        private static T NoCliente<T>(Func<ClienteDeLicenca, T> chamada)
        {
            AppDomain cliente = AppDomain.CreateDomain("cliente", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                return chamada((ClienteDeLicenca)cliente.CreateInstanceAndUnwrap(typeof(ClienteDeLicenca).Assembly.FullName, typeof(ClienteDeLicenca).FullName));
            }
            finally
            {
                AppDomain.Unload(cliente);
            }
        }

        [Fact]
        public void Licenca_TresChamadasSeguidasChegamAoServidor()
        {
            Assert.All(NoCliente(c => c.TresChamadas()), Assert.NotNull);
        }

        [Fact]
        public void ParametroDoSistema_LidoDuasVezesPeloCacheEGravadoPeloCliente()
        {
            // O proxy descartado sem chamada não pode fechar a fábrica de canais que o broker guarda (ObjectDisposedException)
            string valor = "dominio" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.Equal(valor, NoCliente(c => c.ParametroLidoDuasVezesEGravado(valor)));
        }

        [Fact]
        public void ProcessoComOsSeusParametros_SubmetidoPeloClienteELidoDeVolta()
        {
            var contexto = new SOLRITRAContext { CodUsuario = "ztlogin_ok", CodColigada = 1, CodSistema = "G" };
            var parametros = new SOLRITRAManageLayoutViewParamsProc { ServerName = "SOLRITRAManageLayoutViewProc" };
            SOLRITRAJobID id = Servidor<IRMSJobData>("SOLRITRAJobData").SubmitJob(contexto, "Layout", "SOLRITRAManageLayoutViewProc", parametros, null, null, SOLRITRAProcessType.Normal);

            Assert.Equal(1, Servidor<IRMSJobData>("SOLRITRAJobData").GetJobInfoResumed(id).Rows.Count);
        }

        [Fact]
        public void ParametroDoSistema_CriadoELidoPeloCliente()
        {
            // O tipo do parâmetro vai como System.Type; sem a linha na tabela, o servidor a cria com o valor padrão (o do produto)
            var criado = Servidor<IRMSSystemParametersServer>("SOLRITRASystemParametersServer").GetParameter(SystemParameters.HelpWikiUser, typeof(string), "HELPWIKIUSER",
                SystemSourceParameters.HelpWiki, "Help", "Usuário do help", string.Empty, false, true, false);

            var lido = Servidor<IRMSSystemParametersServer>("SOLRITRASystemParametersServer").GetParameter(SystemParameters.HelpWikiUser);
            Assert.Equal(Assert.IsType<SOLRITRASystemParameter<string>>(criado).Value, Assert.IsType<SOLRITRASystemParameter<string>>(lido).Value);
        }

        [Fact]
        public void ColecaoDeclaradaComoIEnumerable_VaiEVoltaPeloCliente()
        {
            // O cliente manda string[] no IEnumerable<string> e o servidor responde uma List no IEnumerable<SOLRITRAProtectedFieldDto>
            using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices("MySql.Data.MySqlClient", MariaDbTests.ConnectionString))
            {
                dbs.QueryExec("DELETE FROM GDIC WHERE TABELA = 'ZTBROKER'");
                dbs.QueryExec("INSERT INTO GDIC (TABELA, COLUNA, DESCRICAO, ANONIMIZAVEL, " + Controle + ") VALUES ('ZTBROKER', 'CPF', 'CPF', 1, " + Valores + "), ('ZTBROKER', 'NOME', 'Nome', 0, " + Valores + ")");
            }

            var campos = Servidor<IRMSDataProtectionServer>("SOLRITRADataProtectionServer").CamposPassiveisAnonimizacao(new[] { "ZTBROKER" });
            Assert.Equal("CPF", Assert.Single(campos).Coluna);
        }

        [Fact]
        public void DicionarioComArrayDeTipoSimples_VoltaComOArray()
        {
            Dictionary<string, object> info = Servidor<IRMMdiServer>("RMMdiServer").GetGeneralInfo();
            Assert.IsType<string[]>(info["MaxStations"]);
        }

        [Fact]
        public void LookupComUmItemQueFalha_VoltaOValorDoOutroEAExcecao()
        {
            using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices("MySql.Data.MySqlClient", MariaDbTests.ConnectionString))
            {
                dbs.QueryExec("DELETE FROM GDEFCOMPL WHERE TABDADOS = 'ZTBROKER'");
                dbs.QueryExec("INSERT INTO GDEFCOMPL (CODCOLIGADA, APLICACAO, TABDADOS, NOMECOLUNA, DESCRICAO, ORDEM, " + Controle + ") VALUES (0, 'G', 'ZTBROKER', 'OBS', 'Observação', 1, " + Valores + ")");
            }
            // O erro do banco (MySqlException, com o dicionário Data) chega a um cliente sem o provedor com a mensagem do banco
            string[] respostas = NoCliente(c => c.LookupComItensQueFalham());
            Assert.Equal(new[] { "Observação", typeof(ArgumentException).FullName }, new[] { respostas[0], respostas[1] });
            Assert.StartsWith("Unknown column 'NOPE'", respostas[2]);
            Assert.Equal("False", respostas[3]);
        }

        [Fact]
        public void Host_SobeSemEsperarAConexaoDoServidorDeJobs()
        {
            // Antes, a primeira conexão ao MySQL do servidor de jobs esperava o pool de threads preso pelos hosts WCF (~90 s);
            // a partida espera o pool atender (o Mono cria umas dez threads por segundo) e o primeiro login responde logo
            Assert.True(_fixture.Partida < TimeSpan.FromSeconds(45), _fixture.Partida.ToString());
        }
    }
}
