/*
 * Integration tests for the job server, which run against the MariaDB test database and a broker
 * built in-process. JobServerFixture fills the broker's static BrokerData, adds the types the
 * tests need, seeds the base parameters and then calls NotifyRegister on a broker-created
 * SOLRITRAJobServer. It calls NotifyUnregister once every test in the class has run. Each test
 * submits a job through SOLRITRAJobClient under the 'mestre' principal and identifies its target
 * by broker id. Where a test needs the outcome, it polls GJOBXEXECUCAO until the job finishes and
 * then checks the status, the server name, the message or the GJOBXLOG text.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Jobs;
using GARMEREL.Lib.Server;
using GARMEREL.Lib.Server.Broker;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Processo de teste que falha.
    /// </summary>
    public class JobServerTestsProcessoQueFalha : SOLRITRAProcess
    {
        /// <summary>
        /// Returns an empty parameter object, so the job runs with no process-specific parameters.
        /// </summary>
        protected override void DoReadParams(out SOLRITRAParamsProc paramsProc, object ownerData) { paramsProc = new SOLRITRAParamsProc(); }
        /// <summary>
        /// Throws on every run, so the job must end in error;
        /// ProcessoQueLancaExcecao_TerminaEmErroComAMensagem expects this text in MENSAGEMSTATUS.
        /// </summary>
        protected override void DoExecute(SOLRITRAParamsProc Params) { throw new InvalidOperationException("saldo insuficiente"); }
    }

    /// <summary>
    /// Servidor de jobs iniciado como o Host o inicia (NotifyRegister), com o alias CorporeRM do alias.dat dos testes
    /// (MariaDB local, JobServerEnabled, intervalo de 1 s), e o broker do lado do servidor.
    /// </summary>
    public class JobServerFixture : IDisposable
    {
        /// <summary>
        /// The running job server, created through the broker; the constructor registers it and
        /// Dispose unregisters it.
        /// </summary>
        public readonly IRMSServerNotifyRegister Server;

        public JobServerFixture()
        {
            // O broker do Host: as entradas montadas a partir dos assemblies da pasta (SOLRITRABrokerFile, como no StartHost)
            const BindingFlags Interno = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
            // BrokerData is static and not public, so it is read and written through reflection;
            // the lookup flags cover static and non-public members.
            PropertyInfo brokerData = typeof(SOLRITRABroker).GetProperty("BrokerData", Interno);
            // The broker is built only when no earlier fixture or test in the process has already
            // set BrokerData; otherwise the existing data is reused and only extended.
            if (brokerData.GetValue(null) == null)
            {
                var configAdapter = new SOLRITRAAppConfigAdapter();
                configAdapter.RegisterSetting(System.Configuration.ConfigurationManager.AppSettings);
                GARMEREL.Lib.ConfigOptions.Settings.Default.RegisterAdapter(configAdapter);
                SOLRITRABroker.Params.LoadConfig();
                Type brokerFile = typeof(SOLRITRAJobServer).Assembly.GetType("GARMEREL.Lib.Server.SOLRITRABrokerFile");
                // Creates SOLRITRABrokerFile through its non-public constructor, pointing it at
                // "_Broker.dat" and searching only the top directory.
                object file = Activator.CreateInstance(brokerFile, Interno, null, new object[] { "_Broker.dat", null, System.IO.SearchOption.TopDirectoryOnly }, null);
                brokerFile.GetMethod("InitializeBrokerData", Interno).Invoke(file, null);
                brokerData.SetValue(null, brokerFile.GetProperty("BrokerData", Interno).GetValue(file));
            }
            var data = (SOLRITRABrokerData)brokerData.GetValue(null);
            // Registers each type under its own class name as Id; Submeter passes these names as
            // ServerName, and CreateLocalObject("SOLRITRAJobServer") resolves through the same
            // table.
            foreach (Type type in new[] { typeof(SOLRITRAJobData), typeof(SOLRITRAJobServer), typeof(SOLRITRAMigrateJobsProcServer), typeof(JobServerTestsProcessoQueFalha) })
            {
                var info = new SOLRITRABrokerInfo("", "", "", "", "", "", "", "", "", "", "", "false")
                {
                    LocaleId = "BRA", Id = type.Name, Type = "S", SubType = "", Sliceable = "F", AutoRegister = "True", NotifyRegister = "False",
                    Caption = type.Name, HostClientEnabled = "False", Published = "N", FullClassName = type.FullName, Assembly = type.Assembly.GetName().Name + ".dll"
                };
                // A row is added only when isIncludableBrokerRow accepts it for this data.
                if (info.isIncludableBrokerRow(data))
                    info.AddToBrokerDataSet(data);
            }
            // Writes the extended data back to the static property so that later broker lookups
            // see the added types.
            brokerData.SetValue(null, data);

            // Todo servidor lê os parâmetros gerais e a coligada ao iniciar: a base de testes precisa de uma linha de cada
            using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices("MySql.Data.MySqlClient", MariaDbTests.ConnectionString))
            {
                // Servers read the general parameters and the company (coligada) row at startup,
                // so these rows must exist before the server is created.
                LoginServerFixture.SemearParametros(dbs);
            }

            // The server is created by broker id and not with new, so it goes through the same
            // broker path the Host uses.
            Server = (IRMSServerNotifyRegister)SOLRITRABroker.CreateLocalObject("SOLRITRAJobServer");
            Server.NotifyRegister();
        }

        public void Dispose()
        {
            // Pairs with NotifyRegister in the constructor; the fixture is disposed once, after
            // every test in the class.
            Server.NotifyUnregister();
        }
    }

    /// <summary>
    /// Roda sozinha: o Host dos outros testes para todos os executores do servidor de jobs ao parar.
    /// </summary>
    [CollectionDefinition("Servidor de jobs", DisableParallelization = true)]
    public class JobServerCollection
    {
    }

    /// <summary>
    /// Um processo submetido pelo cliente de jobs fica em GJOBX/GJOBXEXECUCAO, o servidor de jobs do alias o apanha,
    /// roda com os seus parâmetros e deixa a situação, a mensagem e o log da execução.
    /// </summary>
    [Collection("Servidor de jobs")]
    public class JobServerTests : IClassFixture<JobServerFixture>
    {
        /// <summary>
        /// Submits one job for the broker entry serverName under company 1, system "G", and returns
        /// its id and execution id.
        /// </summary>
        private static SOLRITRAJobID Submeter(string serverName)
        {
            // O usuário autenticado, como o do login
            typeof(SOLRITRAJobServer).GetMethod("SetJobPrincipal", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { "mestre", "CorporeRM", MariaDbTests.ConnectionString, "MySql.Data.MySqlClient" });
            try
            {
                var contexto = new SOLRITRAContext { CodUsuario = "mestre", CodColigada = 1, CodSistema = "G" };
                var parametros = new SOLRITRAParamsProc { ProcessName = "Teste do servidor de jobs", ServerName = serverName };
                return SOLRITRAJobClient.SubmitJob(parametros, null, null, SOLRITRAProcessType.Normal, contexto);
            }
            finally
            {
                // Clears the context data in finally, even when SubmitJob throws, so that the
                // submitting user does not carry over into later work on the same thread.
                SOLRITRAContextManager.SetContextData(null);
            }
        }

        /// <summary>
        /// Polls the execution row every 200 ms. It returns the row once STATUS reaches or passes
        /// Finished, or after 60 s with whatever row is current, so a stuck job fails on the
        /// caller's assertion instead of hanging; Rows[0] throws if the execution row is missing.
        /// </summary>
        private static DataRow EsperarFim(IDbServices dbs, SOLRITRAJobID id)
        {
            Stopwatch relogio = Stopwatch.StartNew();
            while (true)
            {
                DataRow execucao = dbs.QuerySelect("GJOBXEXECUCAO", "SELECT STATUS, MENSAGEMSTATUS, SERVIDOR FROM GJOBXEXECUCAO WHERE IDJOB = :IDJOB AND IDEXECUCAO = :IDEXECUCAO", id.ID, id.ExecID).Rows[0];
                if (Convert.ToInt32(execucao["STATUS"]) >= (int)SOLRITRAJobStatus.Finished || relogio.Elapsed > TimeSpan.FromSeconds(60))
                    return execucao;
                Thread.Sleep(200);
            }
        }

        [Fact]
        public void ProcessoSubmetido_RodaNoServidorDeJobsETerminaComOLog()
        {
            SOLRITRAJobID id = Submeter("SOLRITRAMigrateJobsProcServer");

            using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices("MySql.Data.MySqlClient", MariaDbTests.ConnectionString))
            {
                DataRow execucao = EsperarFim(dbs, id);
                Assert.Equal((int)SOLRITRAJobStatus.Finished, Convert.ToInt32(execucao["STATUS"]));
                // SERVIDOR must equal this machine's name, which shows that the job was picked up
                // by the locally registered server.
                Assert.Equal(Environment.MachineName, Convert.ToString(execucao["SERVIDOR"]));

                object log = dbs.QueryValue(null, "SELECT LOGTEXT FROM GJOBXLOG WHERE IDJOB = :IDJOB AND IDEXECUCAO = :IDEXECUCAO AND LOGNAME = :LOGNAME", id.ID, id.ExecID, "LOG");
                // LOGTEXT comes back as a byte array and is decoded as UTF-8 before the text is
                // searched.
                Assert.Contains("Total de jobs migrados: ", Encoding.UTF8.GetString((byte[])log));
            }
        }

        [Fact]
        public void ProcessosSubmetidosAoMesmoTempo_RecebemNumerosDiferentes()
        {
            // Eight submissions run on up to eight threads at once, and only the job numbers are
            // kept; these jobs are not waited on.
            int[] ids = Enumerable.Range(0, 8).AsParallel().WithDegreeOfParallelism(8).Select(i => Submeter(typeof(JobServerTestsProcessoQueFalha).Name).ID).ToArray();

            // Eight distinct values means no two concurrent submissions received the same job
            // number.
            Assert.Equal(8, ids.Distinct().Count());
        }

        [Fact]
        public void ProcessoQueLancaExcecao_TerminaEmErroComAMensagem()
        {
            SOLRITRAJobID id = Submeter(typeof(JobServerTestsProcessoQueFalha).Name);

            using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices("MySql.Data.MySqlClient", MariaDbTests.ConnectionString))
            {
                DataRow execucao = EsperarFim(dbs, id);
                Assert.Equal((int)SOLRITRAJobStatus.Error, Convert.ToInt32(execucao["STATUS"]));
                // The exception message thrown in DoExecute must reach MENSAGEMSTATUS.
                Assert.Contains("saldo insuficiente", Convert.ToString(execucao["MENSAGEMSTATUS"]));
            }
        }
    }
}
