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
using GARMEREL.Lib.Server.HotReload.Domain.Interfaces;
using GARMEREL.Lib.Server.NotifyServer.Domain;
using GARMEREL.Lib.Server.NotifyServer.Infra;
using VALRELIN.Licence.LSCloud;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Serviços em segundo plano (notify servers): um executor por alias do alias.dat, com eleição do servidor controlador
    /// em GNOTIFYSERVEREXECUTION no MariaDB; hot reload dos serviços pelo SOLRITRAHotReloadManager; o consumo de licença
    /// do health check diante do License Server (stand-in que sempre recusa); o alerta de gráfico quando o valor entra na faixa.
    /// </summary>
    public class NotifyServerTests
    {
        private const string Alias = "CorporeRM";
        private const string NotifyServerName = "NotifyServerTests";

        #region Classes do teste

        /// <summary> Login do serviço no alias: o principal do MariaDB de teste (o módulo real é da área de login). </summary>
        public class LoginComoServicoTeste : IRMSLoginAsServiceModule
        {
            public CorporePrincipal ExecuteService(string aliasName, string serviceName) => ExecuteService(aliasName, serviceName, false);

            public CorporePrincipal ExecuteService(string aliasName, string serviceName, bool checkDbVersion)
            {
                var principal = new CorporePrincipal(new CorporeIdentity("mestre"))
                {
                    ConnectionId = aliasName,
                    ConnectionString = MariaDbTests.ConnectionString,
                    DriverType = "MySql.Data.MySqlClient",
                    RunService = true
                };
                // CRC do login (usuário + conexão), que o InitServer de todo servidor confere (SOLRITRAServer.ValidateCRC)
                Type calc = typeof(SOLRITRAServer).Assembly.GetType("GARMEREL.Lib.Server.SOLRITRACalcCRCLogin");
                principal.Crc = (short)calc.GetMethod("CalcCRC", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(Activator.CreateInstance(calc, true), new object[] { "mestre" + principal.ConnectionString.ToLower(), (ushort)7973 });
                return principal;
            }

            public void Dispose() { }
        }

        /// <summary> Executor com eleição de controlador: conta as vezes que processou, por alias. </summary>
        public class ExecutorTeste : SOLRITRANotifyServerExecutorController
        {
            public static readonly ConcurrentDictionary<string, int> Processados = new ConcurrentDictionary<string, int>();

            public ExecutorTeste(string aliasName) : base(aliasName, 1, 0) { }

            protected override SOLRITRANotifyServerExecutorControllerParameters DoGetParameters() =>
                new SOLRITRANotifyServerExecutorControllerParameters { NotifyServerName = NotifyServerName, ExecutorName = nameof(ExecutorTeste), ExpiredInterval = 60 };

            protected override void DoProcessController(INotifyServerWorker worker) => Processados.AddOrUpdate(AliasName, 1, (k, v) => v + 1);
        }

        [SOLRITRAServerInfo("", "")]
        public class NotifyServerTeste : SOLRITRANotifyServer
        {
            protected override Type DoGetExecutorType(string aliasName) => typeof(ExecutorTeste);
        }

        #endregion

        #region Preparação

        public NotifyServerTests()
        {
            RegistrarNoBroker("SOLRITRALoginAsServiceModule", typeof(LoginComoServicoTeste), "M");
            RegistrarNoBroker(nameof(NotifyServerTeste), typeof(NotifyServerTeste), "S");
            RegistrarNoBroker("GParamsModule", typeof(GParamsModule), "M");
            ExecutorTeste.Processados.Clear();
            using (IDbServices dbs = Dbs())
                dbs.QueryExec("DELETE FROM GNOTIFYSERVEREXECUTION WHERE NOTIFYSERVERNAME = :NOME", NotifyServerName);
        }

        /// <summary> Entrada do broker (na frente das que houver) para uma classe deste assembly. </summary>
        private static void RegistrarNoBroker(string id, Type type, string itemType)
        {
            PropertyInfo property = typeof(SOLRITRABroker).GetProperty("BrokerData", BindingFlags.NonPublic | BindingFlags.Static);
            if (property.GetValue(null) == null)
                property.SetValue(null, new SOLRITRABrokerData());
            var broker = (IRMSBrokerData)property.GetValue(null);
            if (broker.Data.Entries.Exists(i => i.Id == id && i.FullClassName == type.FullName))
                return;
            broker.Data.Entries.Insert(0, new BrokerItem { Id = id, FullClassName = type.FullName, Assembly = Path(type), Type = itemType });
        }

        private static string Path(Type type) => System.IO.Path.GetFileName(type.Assembly.Location);

        private static IDbServices Dbs() => SOLRITRAFluentFactory.Current.DbServices("MySql.Data.MySqlClient", MariaDbTests.ConnectionString);

        private static string ServidorDesteHost => string.Format("{0}:{1}", SOLRITRAEnvironmentUtils.MachineName, SOLRITRABroker.Params.Port);

        private static string Controlador()
        {
            using (IDbServices dbs = Dbs())
                return Convert.ToString(dbs.QueryValue(null, "SELECT SERVERNAME FROM GNOTIFYSERVEREXECUTION WHERE NOTIFYSERVERNAME = :NOME", NotifyServerName));
        }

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
            server.NotifyRegister();
            try
            {
                Assert.True(Aguardar(() => ExecutorTeste.Processados.ContainsKey(Alias), 30));
                Assert.Equal(ServidorDesteHost, Controlador());
                Assert.Equal(ServiceStatus.Started, SOLRITRAHotReloadManager.CheckService(Alias, nameof(NotifyServerTeste)).Status);
            }
            finally
            {
                server.NotifyUnregister();
            }
        }

        [Fact]
        public void Eleicao_OutroServidorAtivoEControlador_SoAssumeQuandoEleParaDeResponder()
        {
            using (IDbServices dbs = Dbs())
                dbs.QueryExec("INSERT INTO GNOTIFYSERVEREXECUTION (NOTIFYSERVERNAME, EXECUTORNAME, SERVERNAME, LASTPOOLDATE) VALUES (:1, :2, 'OUTROSERVIDOR:8051', $DATE)",
                    NotifyServerName, nameof(ExecutorTeste));

            var executor = new ExecutorTeste(Alias);
            executor.Execute(null);
            Thread.Sleep(1000);
            Assert.False(ExecutorTeste.Processados.ContainsKey(Alias));
            Assert.Equal("OUTROSERVIDOR:8051", Controlador());

            // O outro servidor não renovou LASTPOOLDATE dentro de ExpiredInterval (60 s): este assume e processa
            using (IDbServices dbs = Dbs())
                dbs.QueryExec("UPDATE GNOTIFYSERVEREXECUTION SET LASTPOOLDATE = DATE_SUB(NOW(), INTERVAL 5 MINUTE) WHERE NOTIFYSERVERNAME = :1", NotifyServerName);
            executor.Execute(null);

            Assert.True(Aguardar(() => ExecutorTeste.Processados.ContainsKey(Alias), 5));
            Assert.Equal(ServidorDesteHost, Controlador());
        }

        [Fact]
        public async System.Threading.Tasks.Task HotReload_ParaEIniciaOServicoNoAlias_RecusaServicoDesconhecido()
        {
            await SOLRITRAHotReloadManager.StartServiceAsync(Alias, nameof(NotifyServerTeste));
            Assert.Equal(ServiceStatus.Started, SOLRITRAHotReloadManager.CheckService(Alias, nameof(NotifyServerTeste)).Status);

            await SOLRITRAHotReloadManager.StopServiceAsync(Alias, nameof(NotifyServerTeste));
            Assert.Equal(ServiceStatus.Stopped, SOLRITRAHotReloadManager.CheckService(Alias, nameof(NotifyServerTeste)).Status);

            Assert.Throws<SOLRITRAValidateException>(() => SOLRITRAHotReloadManager.ValidateService("ServicoInexistente"));
            Assert.Throws<SOLRITRAValidateException>(() => SOLRITRAHotReloadManager.ValidateAlias("AliasInexistente"));
        }
    
        [Fact]
        public void HealthCheck_ConsumoDeLicenca_InformaARecusaDoLicenseServer()
        {
            AppDomain.CurrentDomain.SetData("$BROKER$SERVER", "1");   // dentro do Host, como o arquivo do broker o marca
            RegistrarNoBroker("SOLRITRAHealthCheckServer", typeof(SOLRITRAHealthCheckServer), "S");
            RegistrarNoBroker("SOLRITRALicenseServerCloud", typeof(SOLRITRALicenseServerCloud), "S");
            RegistrarNoBroker("RMSLSCloudClientServer", typeof(RMSLSCloudClientServer), "S");
            RegistrarNoBroker("SOLRITRALicenceServer", typeof(SOLRITRALicenceServer), "S");
            SOLRITRAContextManager.SetContextData(new LoginComoServicoTeste().ExecuteService(Alias, "RMServices"));

            // GPARAMS aponta o License Server para esta máquina (a gravação refaz o CRC de licença, CONTROLELIC)
            using (IRMSLicenceServer licenceServer = SOLRITRABroker.CreateServer<IRMSLicenceServer>("SOLRITRALicenceServer"))
                licenceServer.SaveLicenceServerAddress("127.0.0.1", 5555);

            using (IRMSHealthCheckServer server = SOLRITRABroker.CreateServer<IRMSHealthCheckServer>("SOLRITRAHealthCheckServer"))
            {
                var result = server.ConsumeLicense();

                Assert.Equal(HttpStatusCode.OK, result.StatusCode);
                Assert.Equal("FW003", result.Item.Message.Code);
                Assert.Equal(LSCloudClientSocket.NoLicenceErrorCode, result.Item.ReturnCode);
                Assert.Contains("LS000", result.Item.Message.DetailedMessage);
            }
        }
    
        #region Alerta de gráfico

        /// <summary> Servidor de gráficos (o GlbGraficoServer é do produto): o gauge vale <see cref="Valor"/>. </summary>
        public class GraficoServerTeste : IRMSGraficoServer
        {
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
            public byte[] GetChartImage(object[] primaryKey, SOLRITRAContext context) => throw new NotSupportedException();
            public bool Implements(Type type) => type.IsInstanceOfType(this);
            public bool CheckServiceActivity() => true;
            public void Dispose() { }
        }

        /// <summary> Data server do gráfico (o GlbGraficoData é do produto): lê o registro de GGRAFICO. </summary>
        public class GraficoDataTeste : IRMSDataServer
        {
            public SOLRITRAContext Context { get; set; }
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
            public void SendChartAlert(SOLRITRAChartAlertContext context) => Enviados.Add(context);
            public void GetProviderParamsInfo(out string assembly, out string classe) { assembly = null; classe = null; }
        }

        public class ChartAlertExecutorTeste : SOLRITRAChartAlertExecutor
        {
            public ChartAlertExecutorTeste(string aliasName) : base(aliasName, 20) { }
            public void Executar() => InternalExecute();
        }

        private static object DataAlerta()
        {
            using (IDbServices dbs = Dbs())
                return dbs.QueryValue(null, "SELECT DATAALERTA FROM GALERTAGRAFICO WHERE CODGRAFICO = 9901");
        }

        [Fact]
        public void AlertaDeGrafico_DisparaUmaVezQuandoOValorEntraNaFaixaEVoltaADispararDepoisDeSair()
        {
            AppDomain.CurrentDomain.SetData("$BROKER$SERVER", "1");
            RegistrarNoBroker("GlbGraficoServer", typeof(GraficoServerTeste), "S");
            RegistrarNoBroker("GlbGraficoData", typeof(GraficoDataTeste), "S");
            using (IDbServices dbs = Dbs())
            {
                foreach (string tabela in new[] { "GALERTAGRAFICO", "GTIPOALERTAGRAFICO" })
                    dbs.QueryExec($"DELETE FROM {tabela} WHERE CODGRAFICO = 9901");
                dbs.QueryExec("DELETE FROM GGRAFICO WHERE ID = 9901");
                dbs.QueryExec("DELETE FROM GCATGRAFICOPERFIL WHERE IDCATEGORIA = 9901");
                dbs.QueryExec("DELETE FROM GCATEGORIAGRAFICO WHERE ID = 9901");
                dbs.QueryExec("DELETE FROM GUSRPERFIL WHERE CODUSUARIO = 'ztnotify'");
                dbs.QueryExec("DELETE FROM GUSUARIO WHERE CODUSUARIO = 'ztnotify'");
                dbs.QueryExec("DELETE FROM GTIPOALERTA WHERE CODTIPOALERTA = 'ZTTESTE'");

                dbs.QueryExec("INSERT INTO GUSUARIO (CODUSUARIO, NOME, EMAIL, STATUS, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) VALUES ('ztnotify', 'Notify', 'ztnotify@exemplo.com', 1, 'teste', $DATE, 'teste', $DATE)");
                dbs.QueryExec("INSERT INTO GUSRPERFIL (CODCOLIGADA, CODSISTEMA, CODUSUARIO, CODPERFIL, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) VALUES (1, 'G', 'ztnotify', 'ZTNOTIFY', 'teste', $DATE, 'teste', $DATE)");
                dbs.QueryExec("INSERT INTO GCATEGORIAGRAFICO (ID, DESCRICAO, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) VALUES (9901, 'Teste', 'teste', $DATE, 'teste', $DATE)");
                dbs.QueryExec("INSERT INTO GCATGRAFICOPERFIL (IDCATEGORIA, CODSISTEMAPERFIL, CODPERFIL, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) VALUES (9901, 'G', 'ZTNOTIFY', 'teste', $DATE, 'teste', $DATE)");
                dbs.QueryExec("INSERT INTO GGRAFICO (CODCOLIGADA, ID, IDCATEGORIA, NOME, LAYOUT, IDFONTEDADOS, PARAMSFONTEDADOS, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) VALUES (1, 9901, 9901, 'Vendas', '<layout/>', 1, '', 'teste', $DATE, 'teste', $DATE)");
                dbs.QueryExec("INSERT INTO GALERTAGRAFICO (CODCOLIGADA, CODGRAFICO, CODUSUARIO, TITULO, DESCRICAO, VALORINI, VALORFIM, CODUSUARIOCRIADOR, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                              "VALUES (1, 9901, '$mestre$', 'Vendas altas', 'Vendas entre 40 e 60', 40, 60, 'mestre', 'teste', $DATE, 'teste', $DATE)");
                dbs.QueryExec("INSERT INTO GTIPOALERTA (CODTIPOALERTA, DESCRICAO, ASSEMBLY, CLASSE, ORDEM, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) VALUES ('ZTTESTE', 'Teste', :1, :2, 9, 'teste', $DATE, 'teste', $DATE)",
                    Path(typeof(ProvedorAlertaTeste)), typeof(ProvedorAlertaTeste).FullName);
                dbs.QueryExec("INSERT INTO GTIPOALERTAGRAFICO (CODCOLIGADA, CODGRAFICO, CODUSUARIO, VALORINI, VALORFIM, TIPOALERTA, PARAMS, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                              "VALUES (1, 9901, '$mestre$', 40, 60, 'ZTTESTE', 'p=1', 'teste', $DATE, 'teste', $DATE)");
            }
            ProvedorAlertaTeste.Enviados.Clear();
            var executor = new ChartAlertExecutorTeste(Alias);

            GraficoServerTeste.Valor = 50;
            executor.Executar();
            var alerta = Assert.Single(ProvedorAlertaTeste.Enviados);
            Assert.Equal(50, alerta.Valor);
            Assert.Equal("Vendas", alerta.ChartTitle);
            Assert.Equal("p=1", alerta.Params);
            Assert.Equal("ztnotify@exemplo.com", Assert.Single(alerta.Users.Rows.Cast<DataRow>())["EMAIL"]);
            Assert.NotEqual(DBNull.Value, DataAlerta() ?? DBNull.Value);

            executor.Executar();                      // ainda na faixa: já alertado
            Assert.Single(ProvedorAlertaTeste.Enviados);

            GraficoServerTeste.Valor = 70;            // saiu da faixa: DATAALERTA volta a nulo
            executor.Executar();
            Assert.Equal(DBNull.Value, DataAlerta() ?? DBNull.Value);

            GraficoServerTeste.Valor = 45;            // entrou de novo: novo alerta
            executor.Executar();
            Assert.Equal(2, ProvedorAlertaTeste.Enviados.Count);
        }

        #endregion
    }
}
