using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Threading;
using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.GParams;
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
    /// do health check diante do License Server (stand-in que sempre recusa).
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
            RegistrarNoBroker("GParamsModule", typeof(GParamsModule), "M");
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
    }
}
