/*
 * Runs the critical log and the centralized KVS cache against the MariaDB database, using a broker
 * built inside the test process. The constructor points SOLRITRATracklog.LogPath at a fresh temp
 * folder, builds the broker with MontaBroker and logs into a context. Dispose undoes those steps
 * and deletes the folder, so every test starts with an empty log folder and a live context.
 * MontaBroker merges its entries into any broker data that already exists instead of replacing it.
 * The critical-log tests check results by querying GCRITICALLOG and GCRITICALLOGDADO through
 * NovoDbs, finding their own rows by fresh GUIDs.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using GARMEREL.Lib;
using GARMEREL.Lib.Cache;
using GARMEREL.Lib.Cache.KVSCache;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Log;
using GARMEREL.Lib.Monitoring.Tracklog;
using GARMEREL.Lib.Server;
using GARMEREL.Lib.Server.Log;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Cache centralizado (KVS) e log crítico: o registro gravado pelo SOLRITRASnowden chega ao GCRITICALLOG do MariaDB
    /// pelo servidor do log crítico, que o envia ao fabricante e limpa os antigos.
    /// </summary>
    [Collection("SOLRITRATracklog.LogPath")] // trocam a pasta de log do processo: não rodam em paralelo
    public class CriticalLogTests : IDisposable
    {
        /// <summary>
        /// xUnit creates one instance per test, so this GUID-named folder keeps each test's log
        /// files apart.
        /// </summary>
        private readonly string _logPath = Path.Combine(Path.GetTempPath(), "criticallog-" + Guid.NewGuid().ToString("N"));

        public CriticalLogTests()
        {
            // LogPath is set first, so the log files written during the rest of the test land in
            // the temp folder that Dispose deletes.
            SOLRITRATracklog.LogPath = _logPath;
            MontaBroker();
            EntraNoContexto("mestre");
        }

        /// <summary>
        /// Contexto de um usuário do alias CorporeRM no MariaDB, com o CRC de login que o servidor confere (ValidateCRC), como o login o monta.
        /// </summary>
        internal static CorporePrincipal EntraNoContexto(string usuario)
        {
            CorporePrincipal principal = SOLRITRAContextManager.CreateContextData(usuario, "CorporeRM", MariaDbTests.ConnectionString, "MySql.Data.MySqlClient", "127.0.0.1", false, true);
            // SOLRITRACalcCRCLogin is found by name and created through its non-public
            // constructor, which the true argument allows.
            object calc = Activator.CreateInstance(typeof(SOLRITRAServer).Assembly.GetType("GARMEREL.Lib.Server.SOLRITRACalcCRCLogin"), true);
            // The CRC is computed over the user name followed by the lowercased connection string,
            // with the fixed second argument passed alongside. It is stored as a short in
            // principal.Crc.
            principal.Crc = (short)calc.GetType().GetMethod("CalcCRC", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(calc, new object[] { usuario + MariaDbTests.ConnectionString.ToLower(), (ushort)7973 });
            return principal;
        }

        public void Dispose()
        {
            // The context is cleared before the log path is reset. The folder is removed
            // recursively, and only if it was created.
            SOLRITRAContextManager.SetContextData(null);
            SOLRITRATracklog.LogPath = null;
            if (Directory.Exists(_logPath))
                Directory.Delete(_logPath, true);
        }

        /// <summary>
        /// Entradas do broker montadas a partir dos assemblies da pasta, como o Host ao subir (SOLRITRABrokerFile, em SOLRITRABrokerModule.StartHost),
        /// sem publicar os servidores; juntadas às que outros testes já registraram. Marca o processo como Host, de que o KVSCache depende.
        /// </summary>
        internal static void MontaBroker()
        {
            // Locking on the type serializes concurrent calls within the process, so two callers
            // cannot both build and merge entries at once.
            lock (typeof(CriticalLogTests))
            {
                // The AppDomain flag is set only when the process does not already report being on
                // the server side.
                if (!SOLRITRABroker.InServerSide())
                    AppDomain.CurrentDomain.SetData("$BROKER$SERVER", "1");
                // Returns early when all four of these broker ids already resolve to a type,
                // because the broker then counts as already built.
                if (new[] { "GParamsModule", "SOLRITRALocaleModule", "SOLRITRALoginServer", "SOLRITRAMenuServer" }.All(id => SOLRITRABroker.GetObjectType(id) != null))
                    return;

                // Settings from the app config are registered and the broker params loaded before
                // the broker file is built.
                var configAdapter = new SOLRITRAAppConfigAdapter();
                configAdapter.RegisterSetting(System.Configuration.ConfigurationManager.AppSettings);
                GARMEREL.Lib.ConfigOptions.Settings.Default.RegisterAdapter(configAdapter);
                SOLRITRABroker.Params.LoadConfig();
                Type tipo = typeof(SOLRITRAServer).Assembly.GetType("GARMEREL.Lib.Server.SOLRITRABrokerFile");
                // SOLRITRABrokerFile is created through its non-public constructor, with its own
                // file name and a search of the top directory only.
                object arquivo = Activator.CreateInstance(tipo, BindingFlags.Instance | BindingFlags.NonPublic, null,
                    new object[] { "_BrokerCriticalLog.dat", null, SearchOption.TopDirectoryOnly }, null); // arquivo próprio: outros testes gravam o _Broker.dat ao mesmo tempo
                tipo.GetMethod("InitializeBrokerData", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(arquivo, null);
                // BrokerData is read only after InitializeBrokerData has filled it.
                var montado = (IRMSBrokerData)tipo.GetProperty("BrokerData", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(arquivo);

                PropertyInfo brokerData = typeof(SOLRITRABroker).GetProperty("BrokerData", BindingFlags.Static | BindingFlags.NonPublic);
                var atual = (IRMSBrokerData)brokerData.GetValue(null);
                // With no broker data yet, the built data is installed as it is. Otherwise only
                // entries whose Id is not already present are appended, so repeated calls add no
                // duplicates.
                if (atual == null)
                    brokerData.SetValue(null, montado);
                else
                    atual.Data.Entries.AddRange(montado.Data.Entries.Where(e => !atual.Data.Entries.Exists(a => a.Id == e.Id)).ToList());
            }
        }

        /// <summary>
        /// Each call opens a new MySQL data service on the shared MariaDB connection string;
        /// callers dispose it with using.
        /// </summary>
        private static IDbServices NovoDbs()
        {
            return SOLRITRAFluentFactory.Current.DbServices("MySql.Data.MySqlClient", MariaDbTests.ConnectionString);
        }

        #region Log crítico

        [Fact]
        public void LogCritico_GravadoNoArquivo_VaiParaOBancoEEEnviado()
        {
            // The GUID in the message lets the query below find this test's record among others in
            // the table.
            string mensagem = "Erro crítico de teste " + Guid.NewGuid();
            SOLRITRASnowden.Write(mensagem, "SQL: SELECT 1");

            // Wait blocks until the send task completes, and only then is the server disposed.
            using (var server = new SOLRITRASnowdenServer())
                server.SendCriticalLogToValrelin().Wait();

            using (IDbServices dbs = NovoDbs())
            {
                // Requiring DATAENVIO to be filled proves the record was sent, and the join proves
                // its extra data reached GCRITICALLOGDADO.
                object dados = dbs.QueryValue(null, "SELECT D.DADOS FROM GCRITICALLOG L JOIN GCRITICALLOGDADO D ON D.IDCRITICALLOG = L.IDCRITICALLOG " +
                                                    "WHERE L.MENSAGEM = :MENSAGEM AND L.DATAENVIO IS NOT NULL", mensagem);
                Assert.Equal("SQL: SELECT 1", dados);
            }
            // The CriticalLog subfolder must exist and be empty, so the file written by Write was
            // consumed. GetFiles throws if the folder is missing.
            Assert.Empty(Directory.GetFiles(Path.Combine(_logPath, "CriticalLog")));
        }

        [Fact]
        public void ServidorDoLogCritico_ApagaOsRegistrosDeMaisDe15DiasEMantemOsRecentes()
        {
            // Two GUID ids, one dated 20 days back and one dated 1 day back, fall on either side
            // of the 15-day limit.
            string antigo = Guid.NewGuid().ToString(), recente = Guid.NewGuid().ToString();
            using (IDbServices dbs = NovoDbs())
            {
                // Each id gets a header row and a data row, because the count query's join needs
                // both.
                foreach (var registro in new[] { Tuple.Create(antigo, DateTime.Now.AddDays(-20)), Tuple.Create(recente, DateTime.Now.AddDays(-1)) })
                {
                    dbs.QueryExec("INSERT INTO GCRITICALLOG (IDCRITICALLOG, DATA, MENSAGEM, TIPO, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                                  "VALUES (:ID, :DATA, 'teste', 0, 'teste', $DATE, 'teste', $DATE)", registro.Item1, registro.Item2);
                    dbs.QueryExec("INSERT INTO GCRITICALLOGDADO (IDCRITICALLOG, DATA, DADOS, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                                  "VALUES (:ID, :DATA, 'dados', 'teste', $DATE, 'teste', $DATE)", registro.Item1, registro.Item2);
                }
            }

            // O que o executor do log crítico faz a cada dia
            using (var server = new SOLRITRACriticalLogServer())
                server.SendAndClear();

            using (IDbServices dbs = NovoDbs())
            {
                const string sql = "SELECT COUNT(*) FROM GCRITICALLOG L JOIN GCRITICALLOGDADO D ON D.IDCRITICALLOG = L.IDCRITICALLOG WHERE L.IDCRITICALLOG = :ID";
                // The old pair is gone and the recent one remains, each counted through the join.
                Assert.Equal(0, Convert.ToInt32(dbs.QueryValue(0, sql, antigo)));
                Assert.Equal(1, Convert.ToInt32(dbs.QueryValue(0, sql, recente)));
            }
        }

        [Fact]
        public void ExecutorDoLogCritico_NaThreadDoTimer_TrabalhaComOLoginDeServico()
        {
            string antigo = Guid.NewGuid().ToString();
            using (IDbServices dbs = NovoDbs())
                dbs.QueryExec("INSERT INTO GCRITICALLOG (IDCRITICALLOG, DATA, MENSAGEM, TIPO, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                              "VALUES (:ID, :DATA, 'teste', 0, 'teste', $DATE, 'teste', $DATE)", antigo, DateTime.Now.AddDays(-20));

            var executor = new SOLRITRACriticalLogExecutor("CorporeRM", 1440); // faz o login de serviço nesta thread
            SOLRITRAContextManager.SetContextData(null);                        // a thread do timer não recebe contexto algum
            // Start hands the work to a timer, so the polling below waits for that run instead of
            // calling the work directly.
            executor.Start();
            try
            {
                // Só apaga o registro antigo se o servidor do log crítico aceitou o login na thread do timer
                using (IDbServices dbs = NovoDbs())
                {
                    // Counts the old row on each poll, reusing the same open data service.
                    Func<int> restantes = () => Convert.ToInt32(dbs.QueryValue(0, "SELECT COUNT(*) FROM GCRITICALLOG WHERE IDCRITICALLOG = :ID", antigo));
                    // Polls every 200 ms for up to 30 seconds and stops early once the row is
                    // gone. The assert after the loop fails if the time limit passes first.
                    for (DateTime limite = DateTime.Now.AddSeconds(30); restantes() > 0 && DateTime.Now < limite;)
                        Thread.Sleep(200);
                    Assert.Equal(0, restantes());
                }
            }
            finally
            {
                // Stop sits in finally, so the timer is halted even when the assert fails.
                executor.Stop();
            }
        }

        #endregion

        #region Cache centralizado

        [Fact]
        public void CacheKVS_OutroServicoDoMesmoCacheLeEApagaOValor()
        {
            // Creates a KVS-backed service keyed by this test type and the name "kvs", with no
            // isolation.
            IRMSCacheService cache = CacheService.CreateKVSService(typeof(CriticalLogTests), "kvs", CacheIsolation.NoIsolation);
            Assert.Equal("KVSCacheService", cache.GetType().Name);
            cache.Put("chave", new CacheTests.ItemCache { Codigo = 3, Nome = "três" });

            // A second service with the same type, name and isolation reaches the same stored
            // values, as the reads below show.
            IRMSCacheService outro = CacheService.CreateKVSService(typeof(CriticalLogTests), "kvs", CacheIsolation.NoIsolation);

            Assert.Equal("três", outro.Get<CacheTests.ItemCache>("chave").Nome);
            Assert.False(outro.Contains<CacheTests.ItemCache>("outra"));

            // Guardar nulo tira a chave do cache centralizado (SOLRITRAParamsCacheServer.ClearCacheByClassName)
            outro.Put("chave", (CacheTests.ItemCache)null);
            // The removal is checked through the first service, showing it reached the shared
            // store.
            Assert.False(cache.Contains<CacheTests.ItemCache>("chave"));
        }

        [Fact]
        public void CacheKVS_ValorComValidadeExpira()
        {
            IKVSCache cache = KVSCacheProvider.Instance.CreateCache("validade", CacheIsolation.NoIsolation);
            // Values pass through ToKVSValue and FromKVSValue, and this one is stored with a 300
            // ms lifetime.
            cache.Set("chave", cache.ToKVSValue(42), TimeSpan.FromMilliseconds(300));
            Assert.Equal(42, cache.FromKVSValue<int>(cache.Get("chave")));

            // Sleeping 600 ms, twice the lifetime, leaves a margin for the expiry to take effect.
            Thread.Sleep(600);

            Assert.False(cache.KeyExists("chave"));
        }

        #endregion
    }
}
