/*
 * Integration tests against a shared database and the in-process broker. They cover a test notify
 * server whose executor counts processing per alias, and controller election through
 * GNOTIFYSERVEREXECUTION. They also cover hot reload through a Host client, the health check
 * server's license and database checks, and the chart alert executor firing on a value range. The
 * constructor runs before every test: it registers the test classes in the broker, seeds
 * parameters and deletes this run's election row, so each test starts with no controller. Rows are
 * tagged with Id, which is derived from the process number. The alert test also deletes and
 * rebuilds its own rows, so it can be repeated.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.GParams;
using GARMEREL.Lib.Grafico;
using GARMEREL.Lib.LoginAsService.IService;
using GARMEREL.Lib.Server;
using GARMEREL.Lib.Server.Broker;
using GARMEREL.Lib.Server.HotReload.Domain.Interfaces;
using GARMEREL.Lib.Server.NotifyServer.Domain;
using GARMEREL.Lib.Server.NotifyServer.Infra;
using VALRELIN.Licence.LSCloud;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Serviços em segundo plano (notify servers): um executor por alias do alias.dat, com eleição do servidor controlador
    /// em GNOTIFYSERVEREXECUTION no MariaDB; hot reload dos serviços por um cliente do Host (SOLRITRAHotReloadServer); o consumo de licença
    /// do health check diante do License Server (stand-in que sempre recusa); o alerta de gráfico quando o valor entra na faixa.
    /// </summary>
    public class NotifyServerTests
    {
        /// <summary>
        /// The alias that the executor, health check and chart alert tests all run against.
        /// </summary>
        private const string Alias = "CorporeRM";
        // O MariaDB é compartilhado por outras execuções dos testes: os registros desta levam o número do processo
        private static readonly int Id = 9000 + Process.GetCurrentProcess().Id % 1000;
        /// <summary>
        /// Election rows are keyed by this name. Both the executor parameters and the Controlador
        /// query use it.
        /// </summary>
        private static readonly string NotifyServerName = "NotifyServerTests" + Id;

        #region Classes do teste

        /// <summary> Executor com eleição de controlador: conta as vezes que processou, por alias. </summary>
        public class ExecutorTeste : SOLRITRANotifyServerExecutorController
        {
            /// <summary>
            /// The count is static and concurrent because executors run outside the test thread and
            /// are created by the server. The constructor clears it before each test.
            /// </summary>
            public static readonly ConcurrentDictionary<string, int> Processados = new ConcurrentDictionary<string, int>();

            public ExecutorTeste(string aliasName) : base(aliasName, 1, 0) { }

            /// <summary>
            /// ExpiredInterval 60 is the age in seconds that another server's LASTPOOLDATE may
            /// reach before this server takes over. The election test backdates that date by 5
            /// minutes to pass this limit.
            /// </summary>
            protected override SOLRITRANotifyServerExecutorControllerParameters DoGetParameters() =>
                new SOLRITRANotifyServerExecutorControllerParameters { NotifyServerName = NotifyServerName, ExecutorName = nameof(ExecutorTeste), ExpiredInterval = 60 };

            /// <summary>
            /// AddOrUpdate starts the count at 1 for a new alias and adds 1 on each later pass. The
            /// tests treat any entry as proof that this server held the controller role.
            /// </summary>
            protected override void DoProcessController(INotifyServerWorker worker) => Processados.AddOrUpdate(AliasName, 1, (k, v) => v + 1);
        }

        public class NotifyServerTeste : SOLRITRANotifyServer
        {
            /// <summary>
            /// Every alias gets the same executor type.
            /// </summary>
            protected override Type DoGetExecutorType(string aliasName) => typeof(ExecutorTeste);
        }

        #endregion

        #region Preparação

        public NotifyServerTests()
        {
            AppDomain.CurrentDomain.SetData("$BROKER$SERVER", "1");   // dentro do Host, como o arquivo do broker o marca
            // Passing the chart classes here makes the broker resolve the product ids
            // GlbGraficoServer and GlbGraficoData to them for the alert test.
            RegistrarNoBroker(typeof(NotifyServerTeste), typeof(GraficoServerTeste), typeof(GraficoDataTeste));
            ExecutorTeste.Processados.Clear();
            using (IDbServices dbs = Dbs())
            {
                LoginServerFixture.SemearParametros(dbs);   // o License Server confere o CRC de licença de GPARAMS
                // Deletes the election row left by an earlier test in this run, so no controller
                // is recorded when the test starts.
                dbs.QueryExec("DELETE FROM GNOTIFYSERVEREXECUTION WHERE NOTIFYSERVERNAME = :NOME", NotifyServerName);
            }
        }

        /// <summary>
        /// Broker do Host (entradas montadas a partir dos assemblies da pasta, como no StartHost) mais as classes deste teste,
        /// registradas pelo nome (GlbGraficoServer e GlbGraficoData, servidores do produto, pelas classes de teste).
        /// </summary>
        internal static void RegistrarNoBroker(params Type[] types)
        {
            // These wide flags reach the static BrokerData property of SOLRITRABroker as well as
            // the non-public constructor, method and property of the internal broker file type.
            const BindingFlags Interno = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
            PropertyInfo brokerData = typeof(SOLRITRABroker).GetProperty("BrokerData", Interno);
            // Locking on the test type keeps tests running in parallel from building the broker
            // data twice or adding rows at the same time.
            lock (typeof(NotifyServerTests))
            {
                // The broker data is built once per process. Later calls only add rows.
                if (brokerData.GetValue(null) == null)
                {
                    // The configuration settings must be registered and loaded before the broker
                    // file is read.
                    var configAdapter = new SOLRITRAAppConfigAdapter();
                    configAdapter.RegisterSetting(System.Configuration.ConfigurationManager.AppSettings);
                    GARMEREL.Lib.ConfigOptions.Settings.Default.RegisterAdapter(configAdapter);
                    SOLRITRABroker.Params.LoadConfig();
                    Type brokerFile = typeof(SOLRITRAServer).Assembly.GetType("GARMEREL.Lib.Server.SOLRITRABrokerFile");
                    // Creates the internal broker file reader for _Broker.dat, searching only the
                    // top directory.
                    object file = Activator.CreateInstance(brokerFile, Interno, null, new object[] { "_Broker.dat", null, System.IO.SearchOption.TopDirectoryOnly }, null);
                    brokerFile.GetMethod("InitializeBrokerData", Interno).Invoke(file, null);
                    // Copies the reader's data into the broker's static property, where the rest
                    // of the library reads it.
                    brokerData.SetValue(null, brokerFile.GetProperty("BrokerData", Interno).GetValue(file));
                }
                var data = (IRMSBrokerData)brokerData.GetValue(null);
                foreach (Type type in types)
                {
                    // The two chart classes take the ids of the product servers they replace.
                    // Other types keep their class name as the id.
                    string id = type.Name.Replace("GraficoServerTeste", "GlbGraficoServer").Replace("GraficoDataTeste", "GlbGraficoData");
                    // Assembly holds only the file name returned by Path, and FullClassName is the
                    // type's full name.
                    var info = new SOLRITRABrokerInfo("", "", "", "", "", "", "", "", "", "", "", "false")
                    {
                        LocaleId = "BRA", Id = id, Type = "S", SubType = "", Sliceable = "F", AutoRegister = "False", NotifyRegister = "False",
                        Caption = id, HostClientEnabled = "False", Published = "N", FullClassName = type.FullName, Assembly = Path(type)
                    };
                    // Only rows that isIncludableBrokerRow accepts for the current data are added.
                    if (info.isIncludableBrokerRow(data))
                        info.AddToBrokerDataSet(data);
                }
            }
        }

        /// <summary>
        /// Returns only the assembly's file name. This is the form stored both in the broker row
        /// and in GTIPOALERTA.ASSEMBLY.
        /// </summary>
        private static string Path(Type type) => System.IO.Path.GetFileName(type.Assembly.Location);

        /// <summary>
        /// Each call returns a new service object on the shared connection string, and callers
        /// dispose it with using.
        /// </summary>
        private static IDbServices Dbs() => SOLRITRAFluentFactory.Current.DbServices("MySql.Data.MySqlClient", MariaDbTests.ConnectionString);

        /// <summary>
        /// The controller name this host is expected to record: the machine name, a colon, then the
        /// broker port.
        /// </summary>
        private static string ServidorDesteHost => string.Format("{0}:{1}", SOLRITRAEnvironmentUtils.MachineName, SOLRITRABroker.Params.Port);

        private static string Controlador()
        {
            // Convert.ToString turns a missing row (null) or DBNull into an empty string, so an
            // equality assert fails instead of throwing.
            using (IDbServices dbs = Dbs())
                return Convert.ToString(dbs.QueryValue(null, "SELECT SERVERNAME FROM GNOTIFYSERVEREXECUTION WHERE NOTIFYSERVERNAME = :NOME", NotifyServerName));
        }

        /// <summary>
        /// Polls every 200 ms and returns false once more than the given number of seconds has
        /// passed. With 30 seconds the condition is checked about 150 times.
        /// </summary>
        private static bool Aguardar(Func<bool> condicao, int segundos)
        {
            Stopwatch relogio = Stopwatch.StartNew();
            while (!condicao())
            {
                if (relogio.Elapsed.TotalSeconds > segundos)
                    return false;
                Thread.Sleep(200);
            }
            return true;
        }

        #endregion

        [Fact]
        public void NotifyServer_ExecutorDoAliasEElegeEsteServidorControladorEProcessa()
        {
            var server = new NotifyServerTeste();
            // NotifyRegister starts the server, which creates an ExecutorTeste for the alias. The
            // test only observes the results.
            server.NotifyRegister();
            try
            {
                // Waits up to 30 seconds for the first processing. A count here also means this
                // host won the election.
                Assert.True(Aguardar(() => ExecutorTeste.Processados.ContainsKey(Alias), 30));
                Assert.Equal(ServidorDesteHost, Controlador());
                // The hot reload manager tracks the service under the server's class name.
                Assert.Equal(ServiceStatus.Started, SOLRITRAHotReloadManager.CheckService(Alias, nameof(NotifyServerTeste)).Status);
            }
            finally
            {
                // Unregistering in finally stops the executors even when an assert fails, so they
                // do not keep running into later tests.
                server.NotifyUnregister();
            }
        }

        [Fact]
        public void Eleicao_OutroServidorAtivoEControlador_SoAssumeQuandoEleParaDeResponder()
        {
            // Inserts a fresh row, with LASTPOOLDATE set to now through $DATE, that names another
            // server as controller. This executor must therefore not process.
            using (IDbServices dbs = Dbs())
                dbs.QueryExec("INSERT INTO GNOTIFYSERVEREXECUTION (NOTIFYSERVERNAME, EXECUTORNAME, SERVERNAME, LASTPOOLDATE) VALUES (:1, :2, 'OUTROSERVIDOR:8051', $DATE)",
                    NotifyServerName, nameof(ExecutorTeste));

            var executor = new ExecutorTeste(Alias);
            // Runs one pass of the executor directly, with no notify server around it.
            executor.Execute(null);
            // Waits one second before checking that nothing was processed and that the other
            // server is still the controller.
            Thread.Sleep(1000);
            Assert.False(ExecutorTeste.Processados.ContainsKey(Alias));
            Assert.Equal("OUTROSERVIDOR:8051", Controlador());

            // O outro servidor não renovou LASTPOOLDATE dentro de ExpiredInterval (60 s): este assume e processa
            using (IDbServices dbs = Dbs())
                dbs.QueryExec("UPDATE GNOTIFYSERVEREXECUTION SET LASTPOOLDATE = DATE_SUB(NOW(), INTERVAL 5 MINUTE) WHERE NOTIFYSERVERNAME = :1", NotifyServerName);
            // The second pass sees the stale date. It is expected to take over the row and process
            // within 5 seconds.
            executor.Execute(null);

            Assert.True(Aguardar(() => ExecutorTeste.Processados.ContainsKey(Alias), 5));
            Assert.Equal(ServidorDesteHost, Controlador());
        }

        /// <summary> Hot reload pelo Host: um cliente para e inicia um serviço pelo SOLRITRAHotReloadServer (WCF). </summary>
        [Collection("Host")]
        public class PeloHost : IClassFixture<BrokerClientFixture>
        {
            private readonly BrokerClientFixture _fixture;

            public PeloHost(BrokerClientFixture fixture)
            {
                _fixture = fixture;
                // The fixture's principal is set as the context data before each test, for the
                // calls that follow.
                SOLRITRAContextManager.SetContextData(fixture.Principal);
            }

            [Fact]
            public async System.Threading.Tasks.Task HotReload_ParaEIniciaOServicoNoAlias_RecusaServicoDesconhecido()
            {
                const string Servico = "SOLRITRAMultiTenantNotifyServer";
                var server = (IRMSHotReloadServer)SOLRITRABroker.GetServerInstance(typeof(IRMSHotReloadServer), "SOLRITRAHotReloadServer", false, _fixture.Host);

                // The test stops and then starts the same service, in that order, so both
                // transitions are checked and the service is left running for the other tests in
                // the Host collection.
                await server.StopServiceAsync(Alias, Servico);
                Assert.Equal(ServiceStatus.Stopped, server.CheckService(Alias, Servico).Status);

                await server.StartServiceAsync(Alias, Servico);
                Assert.Equal(ServiceStatus.Started, server.CheckService(Alias, Servico).Status);

                // These two validations run through the local manager, not through the Host
                // client.
                Assert.Throws<SOLRITRAValidateException>(() => SOLRITRAHotReloadManager.ValidateService("ServicoInexistente"));
                Assert.Throws<SOLRITRAValidateException>(() => SOLRITRAHotReloadManager.ValidateAlias("AliasInexistente"));
            }
        }
    
        [Fact]
        public void HealthCheck_ConsumoDeLicenca_InformaARecusaDoLicenseServer()
        {
            // Logging in as RMServices on the alias sets the context that the health check calls
            // run under.
            using (var login = SOLRITRABroker.CreateObject<IRMSLoginAsServiceModule>("SOLRITRALoginAsServiceModule"))
                SOLRITRAContextManager.SetContextData(login.ExecuteService(Alias, "RMServices"));

            // GPARAMS aponta o License Server para esta máquina (a gravação refaz o CRC de licença, CONTROLELIC)
            using (IRMSLicenceServer licenceServer = SOLRITRABroker.CreateServer<IRMSLicenceServer>("SOLRITRALicenceServer"))
                licenceServer.SaveLicenceServerAddress("127.0.0.1", 5555);

            using (IRMSHealthCheckServer server = SOLRITRABroker.CreateServer<IRMSHealthCheckServer>("SOLRITRAHealthCheckServer"))
            {
                // The refusal comes back inside an HTTP 200 result. The failure shows in the
                // item's message code and return code, not in the status.
                var result = server.ConsumeLicense();

                Assert.Equal(HttpStatusCode.OK, result.StatusCode);
                Assert.Equal("FW003", result.Item.Message.Code);
                Assert.Equal(LSCloudClientSocket.NoLicenceErrorCode, result.Item.ReturnCode);
                Assert.Contains("LS000", result.Item.Message.DetailedMessage);

                // A verificação (api/v1/healthcheck/License/) também chega ao License Server, que recusa a versão
                var versao = server.CheckLicense();
                Assert.Equal("FW001", versao.Item.Message.Code);
                Assert.Equal(LSCloudClientSocket.NoLicenceErrorCode, versao.Item.ReturnCode);
            }
        }
    
        [Fact]
        public void HealthCheck_BancoComContextoJaAutenticado_TestaOAliasInformado()
        {
            CorporePrincipal principal;
            using (var login = SOLRITRABroker.CreateObject<IRMSLoginAsServiceModule>("SOLRITRALoginAsServiceModule"))
                SOLRITRAContextManager.SetContextData(principal = login.ExecuteService(Alias, "RMServices"));

            // Como api/v1/healthcheck/Database/{aliasName}, mas com o contexto da chamada já autenticado
            using (IRMSHealthCheckServer server = SOLRITRABroker.CreateServer<IRMSHealthCheckServer>("SOLRITRAHealthCheckServer"))
            {
                // An unknown alias gives status 500 with a top-level message, unlike the license
                // results above, which report in the item.
                var semAlias = server.CheckDatabase("AliasInexistente");
                Assert.Equal(HttpStatusCode.InternalServerError, semAlias.StatusCode);
                Assert.Equal("FE009", semAlias.Message.Code);
                // The configured alias succeeds and reports its own message code in the item.
                Assert.Equal("FI003", server.CheckDatabase(Alias).Item.Message.Code);
            }
            // The health check must leave the caller's principal in the context, the same instance
            // that was set before.
            Assert.Same(principal, SOLRITRAContextManager.GetContextData());
        }
    
        #region Alerta de gráfico

        /// <summary> Servidor de gráficos (o GlbGraficoServer é do produto): o gauge vale <see cref="Valor"/>; a imagem é a assinatura do PNG. </summary>
        public class GraficoServerTeste : IRMSGraficoServer
        {
            /// <summary>
            /// The value is static so the test can change it between executor passes.
            /// GetChartDataFromProvider returns it as the only row of column VALOR, the column
            /// GetGaugeValueColumn names.
            /// </summary>
            public static double Valor;
            public DataSet GetChartDataFromProvider(object[] pkProvider, object[] internalParams, object[] chartParams, SOLRITRAContext context)
            {
                var ds = new DataSet();
                ds.Tables.Add("DADOS").Columns.Add("VALOR", typeof(double));
                ds.Tables[0].Rows.Add(Valor);
                return ds;
            }
            public DataTable GetProviderParameters(object[] pkProvider, object[] internalParams, SOLRITRAContext context) => new DataTable();
            public string GetGaugeValueColumn(int codColigada, int codGrafico) => "VALOR";
            public byte[] GetChartImage(object[] primaryKey, SOLRITRAContext context) => new byte[] { 0x89, 0x50, 0x4E, 0x47 };
            public bool Implements(Type type) => type.IsInstanceOfType(this);
            public bool CheckServiceActivity() => true;
            public void Dispose() { }
        }

        /// <summary> Data server do gráfico (o GlbGraficoData é do produto): lê o registro de GGRAFICO. </summary>
        public class GraficoDataTeste : IRMSDataServer
        {
            public SOLRITRAContext Context { get; set; }
            /// <summary>
            /// Reads the chart by the key it is given (CODCOLIGADA, ID). GGRAFICOPARAMS is filled
            /// from WHERE 1 = 0, so it has three columns aliased from NOME and no rows.
            /// </summary>
            public DataSet ReadRecord(SOLRITRAContext context, object[] pk, object ownerData)
            {
                var ds = new DataSet();
                using (IDbServices dbs = Dbs())
                {
                    dbs.QueryFill(ds, "GGRAFICO", "SELECT NOME, LAYOUT, IDFONTEDADOS, PARAMSFONTEDADOS FROM GGRAFICO WHERE CODCOLIGADA = :1 AND ID = :2", pk);
                    dbs.QueryFill(ds, "GGRAFICOPARAMS", "SELECT NOME, NOME AS VALOR, NOME AS CODUSUARIO FROM GGRAFICO WHERE 1 = 0");
                }
                return ds;
            }
            /// <summary>
            /// All other members throw NotSupportedException. Only ReadRecord, Implements,
            /// CheckServiceActivity and Dispose have real bodies.
            /// </summary>
            public void ApplyExternalEnvironmentSecurity(bool value) => throw new NotSupportedException();
            public void GetDataSet(out DataSet ds) => throw new NotSupportedException();
            public DataSet ReadSchema(SOLRITRAContext context, object ownerData) => throw new NotSupportedException();
            public DataSet ReadView(SOLRITRAContext context, object[] filter, object ownerData) => throw new NotSupportedException();
            public DataSet ReadView(SOLRITRAContext context, object[] filter, int startRecord, int maxRecords, object ownerData) => throw new NotSupportedException();
            public DataSet ReadView(ReadViewEventArgs args) => throw new NotSupportedException();
            public DataSet ReadRecord(ReadRecordEventArgs args) => throw new NotSupportedException();
            public int SaveRecord(SOLRITRAContext context, ref DataSet dataSet, object ownerData) => throw new NotSupportedException();
            public DataSet ReadLookupView(SOLRITRAContext context, object[] filter, object ownerData) => throw new NotSupportedException();
            public object[] ReadLookupValues(ReadLookupValuesEventArgs args) => throw new NotSupportedException();
            public Hashtable GetLookupOptions(SOLRITRAContext context, object ownerData) => throw new NotSupportedException();
            public DataSet ReadRecordSkippingSecurity(SOLRITRAContext context, object[] pk, object ownerData) => throw new NotSupportedException();
            public int SaveRecordSkippingSecurity(SOLRITRAContext context, ref DataSet dataSet, object ownerData) => throw new NotSupportedException();
            public int GetTotalRecords(SOLRITRAContext context, object[] filter, object ownerData) => throw new NotSupportedException();
            public bool Implements(Type type) => type.IsInstanceOfType(this);
            public bool CheckServiceActivity() => true;
            public void Dispose() { }
        }

        /// <summary> Provedor de alerta (GTIPOALERTA.CLASSE): guarda os alertas enviados. </summary>
        public class ProvedorAlertaTeste : IRMSChartAlertProvider
        {
            public static readonly List<SOLRITRAChartAlertContext> Enviados = new List<SOLRITRAChartAlertContext>();
            /// <summary>
            /// Alerts for any chart other than this run's Id are ignored, so the list holds only
            /// this test's alerts.
            /// </summary>
            public void SendChartAlert(SOLRITRAChartAlertContext context) { if (context.CodGrafico == Id) Enviados.Add(context); }
            public void GetProviderParamsInfo(out string assembly, out string classe) { assembly = null; classe = null; }
        }

        public class ChartAlertExecutorTeste : SOLRITRAChartAlertExecutor
        {
            public ChartAlertExecutorTeste(string aliasName) : base(aliasName, 20) { }
            /// <summary>
            /// Exposes the protected InternalExecute so the test can run one pass synchronously.
            /// </summary>
            public void Executar() => InternalExecute();
        }

        private static object DataAlerta()
        {
            // Returns null when there is no row. Callers coalesce null to DBNull.Value, so a
            // missing row and a NULL column compare the same way.
            using (IDbServices dbs = Dbs())
                return dbs.QueryValue(null, $"SELECT DATAALERTA FROM GALERTAGRAFICO WHERE CODGRAFICO = {Id}");
        }

        [Fact]
        public void AlertaDeGrafico_DisparaUmaVezQuandoOValorEntraNaFaixaEVoltaADispararDepoisDeSair()
        {
            using (IDbServices dbs = Dbs())
            {
                // The deletes run child rows before parent rows, and the inserts below run parent
                // rows before child rows, so the test can run again with the same Id.
                foreach (string tabela in new[] { "GALERTAGRAFICO", "GTIPOALERTAGRAFICO" })
                    dbs.QueryExec($"DELETE FROM {tabela} WHERE CODGRAFICO = {Id}");
                dbs.QueryExec($"DELETE FROM GGRAFICO WHERE ID = {Id}");
                dbs.QueryExec($"DELETE FROM GCATGRAFICOPERFIL WHERE IDCATEGORIA = {Id}");
                dbs.QueryExec($"DELETE FROM GCATEGORIAGRAFICO WHERE ID = {Id}");
                dbs.QueryExec($"DELETE FROM GUSRPERFIL WHERE CODUSUARIO = 'ztnotify{Id}'");
                dbs.QueryExec($"DELETE FROM GUSUARIO WHERE CODUSUARIO = 'ztnotify{Id}'");
                dbs.QueryExec($"DELETE FROM GTIPOALERTA WHERE CODTIPOALERTA = 'ZT{Id}'");

                // The user is linked through GUSRPERFIL to a profile that GCATGRAFICOPERFIL grants
                // on the chart's category. The test expects this user, with the e-mail given here,
                // as the only alert recipient.
                dbs.QueryExec($"INSERT INTO GUSUARIO (CODUSUARIO, NOME, EMAIL, STATUS, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) VALUES ('ztnotify{Id}', 'Notify', 'ztnotify{Id}@exemplo.com', 1, 'teste', $DATE, 'teste', $DATE)");
                dbs.QueryExec($"INSERT INTO GUSRPERFIL (CODCOLIGADA, CODSISTEMA, CODUSUARIO, CODPERFIL, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) VALUES (1, 'G', 'ztnotify{Id}', 'ZTN{Id}', 'teste', $DATE, 'teste', $DATE)");
                dbs.QueryExec($"INSERT INTO GCATEGORIAGRAFICO (ID, DESCRICAO, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) VALUES ({Id}, 'Teste', 'teste', $DATE, 'teste', $DATE)");
                dbs.QueryExec($"INSERT INTO GCATGRAFICOPERFIL (IDCATEGORIA, CODSISTEMAPERFIL, CODPERFIL, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) VALUES ({Id}, 'G', 'ZTN{Id}', 'teste', $DATE, 'teste', $DATE)");
                dbs.QueryExec($"INSERT INTO GGRAFICO (CODCOLIGADA, ID, IDCATEGORIA, NOME, LAYOUT, IDFONTEDADOS, PARAMSFONTEDADOS, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) VALUES (1, {Id}, {Id}, 'Vendas', '<layout/>', 1, '', 'teste', $DATE, 'teste', $DATE)");
                // Both alert rows use the same range, 40 to 60. The check below treats a non-null
                // DATAALERTA on this row as the mark that an alert was sent.
                dbs.QueryExec("INSERT INTO GALERTAGRAFICO (CODCOLIGADA, CODGRAFICO, CODUSUARIO, TITULO, DESCRICAO, VALORINI, VALORFIM, CODUSUARIOCRIADOR, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                              $"VALUES (1, {Id}, '$mestre$', 'Vendas altas', 'Vendas entre 40 e 60', 40, 60, 'mestre', 'teste', $DATE, 'teste', $DATE)");
                // The alert type names ProvedorAlertaTeste by assembly file name and full class
                // name, so alerts reach its Enviados list.
                dbs.QueryExec($"INSERT INTO GTIPOALERTA (CODTIPOALERTA, DESCRICAO, ASSEMBLY, CLASSE, ORDEM, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) VALUES ('ZT{Id}', 'Teste', :1, :2, 9, 'teste', $DATE, 'teste', $DATE)",
                    Path(typeof(ProvedorAlertaTeste)), typeof(ProvedorAlertaTeste).FullName);
                // PARAMS p=1 is what the alert context's Params must carry, as asserted below.
                dbs.QueryExec("INSERT INTO GTIPOALERTAGRAFICO (CODCOLIGADA, CODGRAFICO, CODUSUARIO, VALORINI, VALORFIM, TIPOALERTA, PARAMS, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                              $"VALUES (1, {Id}, '$mestre$', 40, 60, 'ZT{Id}', 'p=1', 'teste', $DATE, 'teste', $DATE)");
            }
            ProvedorAlertaTeste.Enviados.Clear();
            var executor = new ChartAlertExecutorTeste(Alias);

            // 50 lies inside 40 to 60, so the first pass is expected to send one alert and set
            // DATAALERTA.
            GraficoServerTeste.Valor = 50;
            executor.Executar();
            var alerta = Assert.Single(ProvedorAlertaTeste.Enviados);
            Assert.Equal(50, alerta.Valor);
            Assert.Equal("Vendas", alerta.ChartTitle);
            Assert.Equal("p=1", alerta.Params);
            Assert.Equal($"ztnotify{Id}@exemplo.com", Assert.Single(alerta.Users.Rows.Cast<DataRow>())["EMAIL"]);
            // Coalescing null to DBNull.Value makes a missing row fail this assert in the same way
            // as a NULL column.
            Assert.NotEqual(DBNull.Value, DataAlerta() ?? DBNull.Value);

            executor.Executar();                      // ainda na faixa: já alertado
            Assert.Single(ProvedorAlertaTeste.Enviados);

            GraficoServerTeste.Valor = 70;            // saiu da faixa: DATAALERTA volta a nulo
            executor.Executar();
            Assert.Equal(DBNull.Value, DataAlerta() ?? DBNull.Value);

            GraficoServerTeste.Valor = 45;            // entrou de novo: novo alerta
            executor.Executar();
            // The count is 2: the alert at 50 and this one at 45. The second pass at 50 and the
            // pass at 70 sent nothing.
            Assert.Equal(2, ProvedorAlertaTeste.Enviados.Count);
        }

        #endregion
    }
}
