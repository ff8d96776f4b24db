/*
 * Runs product servers against MariaDB for complementary field definitions (GDEFCOMPL, GDIC and
 * columns of ZTJOBSCCOMPL), document export to the local machine, database version, chunked file
 * storage and locale currency. Setup repeats JobsBTests: it rebuilds the broker catalog when
 * needed, flags the AppDomain and sets an authenticated context from a service login. A static
 * context for user mestre, company 1 and system G is passed explicitly to the record and export
 * servers. Field tests reset their definitions through PreparaCampo, and the locale test clears
 * both the locale cache and the GPARAMS cache before and after it changes GPARAMS.
 */
using System;
using System.Data;
using System.Reflection;
using System.Threading;
using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.LoginAsService.IService;
using GARMEREL.Lib.Server;
using GARMEREL.Lib.Server.Version;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// No MariaDB, pelo código do produto: campos complementares (GDEFCOMPL/GDIC), exportação de
    /// documento para a máquina local, versão do banco (GPARAMS.VERSAOBASE), armazenamento de arquivos do servidor e locale.
    /// </summary>
    public class JobsCTests : IDisposable
    {
        private const string Alias = "CorporeRM";
        private readonly IDbServices _dbs = SOLRITRAFluentFactory.Current.DbServices("MySql.Data.MySqlClient", MariaDbTests.ConnectionString);
        private readonly System.Security.Principal.IPrincipal _principalOriginal = Thread.CurrentPrincipal;
        /// <summary>
        /// Static and shared by all tests; passed to ReadRecord, SaveRecord and the export
        /// parameters.
        /// </summary>
        private static readonly SOLRITRAContext Contexto = new SOLRITRAContext { CodUsuario = "mestre", CodColigada = 1, CodSistema = "G" };

        public JobsCTests()
        {
            // Catálogo do broker montado dos assemblies, como o Host (ver JobsBTests)
            if (SOLRITRABroker.GetObjectType("SOLRITRALocaleModule") == null)
            {
                var configAdapter = new SOLRITRAAppConfigAdapter();
                configAdapter.RegisterSetting(System.Configuration.ConfigurationManager.AppSettings);
                GARMEREL.Lib.ConfigOptions.Settings.Default.RegisterAdapter(configAdapter);
                typeof(SOLRITRABroker).GetProperty("BrokerData", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
                CriticalLogTests.MontaBroker();
            }
            AppDomain.CurrentDomain.SetData("$BROKER$SERVER", "1");
            _dbs.SkipControlColumns = true;
            // Contexto autenticado do alias (login como serviço), como o servidor o recebe
            using (var login = SOLRITRABroker.CreateObject<IRMSLoginAsServiceModule>("SOLRITRALoginAsServiceModule"))
                SOLRITRAContextManager.SetContextData(login.ExecuteService(Alias, "RMServices"));
        }

        public void Dispose()
        {
            _dbs.Dispose();
            Thread.CurrentPrincipal = _principalOriginal;
        }

        #region Campos complementares

        /// <summary> Campo complementar OBSERVACAO (varchar 40) de ZTJOBSCCOMPL, registrado em GDEFCOMPL e GDIC. </summary>
        private DataSet LeCampo(IRMSUserFieldsDefComplServer server)
        {
            // Chave como a edição de um campo a lê: coligada, coluna, tabela, sistema (ownerData = tabela)
            return server.ReadRecord(Contexto, new object[] { 0, "OBSERVACAO", "ZTJOBSCCOMPL", "G" }, "ZTJOBSCCOMPL");
        }

        private void PreparaCampo()
        {
            // Both dictionaries are cleared, then one GDEFCOMPL row and its GDIC row are inserted;
            // TAMANHO and ATIVO are left unset.
            _dbs.QueryExec("DELETE FROM GDEFCOMPL WHERE TABDADOS = 'ZTJOBSCCOMPL'");
            _dbs.QueryExec("DELETE FROM GDIC WHERE TABELA = 'ZTJOBSCCOMPL'");
            _dbs.QueryExec("INSERT INTO GDEFCOMPL (CODCOLIGADA, APLICACAO, TABDADOS, NOMECOLUNA, DESCRICAO, ORDEM) VALUES (0, 'G', 'ZTJOBSCCOMPL', 'OBSERVACAO', 'Observação', 1)");
            _dbs.QueryExec("INSERT INTO GDIC (TABELA, COLUNA, DESCRICAO, RELATORIO) VALUES ('ZTJOBSCCOMPL', 'OBSERVACAO', 'Observação', 1)");
        }

        [Fact]
        public void CampoComplementar_LidoAlteradoERelido_DescricaoNoGDefComplENoGDic()
        {
            PreparaCampo();
            using (var server = SOLRITRABroker.CreateServer<IRMSUserFieldsDefComplServer>("SOLRITRAUserFieldsDefComplServer"))
            {
                DataSet ds = LeCampo(server);
                DataRow row = ds.Tables["GDEFCOMPL"].Rows[0];
                // The seed sets neither TAMANHO nor ATIVO, so 40 and true come from what the
                // server fills in on reading.
                Assert.Equal(40, Convert.ToInt32(row["TAMANHO"]));
                Assert.True(Convert.ToBoolean(row["ATIVO"]));

                row["DESCRICAO"] = "Observação do cliente";
                // SaveRecord returns 1 here, and the DataSet is passed by ref.
                Assert.Equal(1, server.SaveRecord(Contexto, ref ds, null));

                Assert.Equal("Observação do cliente", LeCampo(server).Tables["GDEFCOMPL"].Rows[0]["DESCRICAO"]);
            }
            // The new description also reaches GDIC, not only GDEFCOMPL.
            Assert.Equal("Observação do cliente", Convert.ToString(_dbs.QueryValue(null, "SELECT DESCRICAO FROM GDIC WHERE TABELA = 'ZTJOBSCCOMPL' AND COLUNA = 'OBSERVACAO'")));
        }

        [Fact]
        public void CampoComplementar_ReduzirOTamanho_ERecusadoENadaMuda()
        {
            PreparaCampo();
            using (var server = SOLRITRABroker.CreateServer<IRMSUserFieldsDefComplServer>("SOLRITRAUserFieldsDefComplServer"))
            {
                DataSet ds = LeCampo(server);
                DataRow row = ds.Tables["GDEFCOMPL"].Rows[0];
                row["DESCRICAO"] = "Outra";
                // Shrinking from 40 to 10 is rejected, and the description changed in the same
                // save is not written either.
                row["TAMANHO"] = 10;

                Assert.Throws<SOLRITRAValidateException>(() => server.SaveRecord(Contexto, ref ds, null));
            }
            Assert.Equal("Observação", Convert.ToString(_dbs.QueryValue(null, "SELECT DESCRICAO FROM GDEFCOMPL WHERE TABDADOS = 'ZTJOBSCCOMPL'")));
        }

        /// <summary> Define um campo como a tela de definição: lê a chave do campo novo (ownerData = tabela), acrescenta a linha e grava. </summary>
        private void DefineCampo(IRMSUserFieldsDefComplServer server, string coluna, int tipo, int tamanho, string valorDefault)
        {
            DataSet ds = server.ReadRecord(Contexto, new object[] { 0, coluna, "ZTJOBSCCOMPL", "G" }, "ZTJOBSCCOMPL");
            // Values are positional in the order of the GDEFCOMPL table returned by ReadRecord:
            // company 0, system G, table, column, description, two nulls and the default.
            DataRow row = ds.Tables["GDEFCOMPL"].Rows.Add(0, "G", "ZTJOBSCCOMPL", coluna, "Campo " + coluna, null, null, valorDefault);
            row["ORDEM"] = 2;
            row["TIPO"] = tipo;
            row["TAMANHO"] = tamanho;
            // ownerData is the table name here, whereas the earlier save passes null.
            server.SaveRecord(Contexto, ref ds, "ZTJOBSCCOMPL");
        }

        [Fact]
        public void CampoComplementar_DefinidoPelaTela_CriaAColunaComTipoETamanho_EDefinidoDeNovoERecusado()
        {
            PreparaCampo();
            // Dropped first so each run can create the four columns again.
            _dbs.QueryExec("ALTER TABLE ZTJOBSCCOMPL DROP COLUMN IF EXISTS CAMPOTXT, DROP COLUMN IF EXISTS CAMPOINT, DROP COLUMN IF EXISTS CAMPODATA, DROP COLUMN IF EXISTS CAMPOVALOR");
            _dbs.QueryExec("DELETE FROM ZTJOBSCCOMPL");
            // One row exists before the columns are added, to check what older rows receive.
            _dbs.QueryExec("INSERT INTO ZTJOBSCCOMPL (CODCOLIGADA, ID) VALUES (1, 1)");
            using (var server = SOLRITRABroker.CreateServer<IRMSUserFieldsDefComplServer>("SOLRITRAUserFieldsDefComplServer"))
            {
                // Type codes as used here: 0 for CAMPOTXT, 3 for CAMPOINT, 1 for CAMPODATA and 2
                // for CAMPOVALOR; the schema checks below show 0 becomes varchar and 1 datetime.
                DefineCampo(server, "CAMPOTXT", 0, 20, null);
                DefineCampo(server, "CAMPOINT", 3, 0, "7");
                DefineCampo(server, "CAMPODATA", 1, 0, "2026-01-15");
                DefineCampo(server, "CAMPOVALOR", 2, 0, null);

                // O campo de texto aumentado de 20 para 50 com outra descrição
                DataSet ds = server.ReadRecord(Contexto, new object[] { 0, "CAMPOTXT", "ZTJOBSCCOMPL", "G" }, "ZTJOBSCCOMPL");
                ds.Tables["GDEFCOMPL"].Rows[0]["TAMANHO"] = 50;
                ds.Tables["GDEFCOMPL"].Rows[0]["DESCRICAO"] = "Texto maior";
                server.SaveRecord(Contexto, ref ds, "ZTJOBSCCOMPL");

                DataRow texto = server.ReadRecord(Contexto, new object[] { 0, "CAMPOTXT", "ZTJOBSCCOMPL", "G" }, "ZTJOBSCCOMPL").Tables["GDEFCOMPL"].Rows[0];
                DataRow inteiro = server.ReadRecord(Contexto, new object[] { 0, "CAMPOINT", "ZTJOBSCCOMPL", "G" }, "ZTJOBSCCOMPL").Tables["GDEFCOMPL"].Rows[0];
                DataRow data = server.ReadRecord(Contexto, new object[] { 0, "CAMPODATA", "ZTJOBSCCOMPL", "G" }, "ZTJOBSCCOMPL").Tables["GDEFCOMPL"].Rows[0];
                // Compared element by element with Equals, so each boxed value must have the same
                // type as well as the same value, for example int 50.
                Assert.Equal(new object[] { 0, 50, "Texto maior", 3, "7", 1, "2026-01-15" },
                    new[] { texto["TIPO"], texto["TAMANHO"], texto["DESCRICAO"], inteiro["TIPO"], inteiro["VALORDEFAULT"], data["TIPO"], data["VALORDEFAULT"] });

                // Defining an existing column again fails with this message.
                Exception erro = Assert.ThrowsAny<Exception>(() => DefineCampo(server, "CAMPOTXT", 0, 50, null));
                Assert.Equal("A coluna CAMPOTXT já existe na tabela complementar.", erro.Message);
            }
            // CAMPOINT stays nullable even though it has the default "7".
            Assert.Equal("YES", Convert.ToString(_dbs.QueryValue(null, "SELECT IS_NULLABLE FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = 'ZTJOBSCCOMPL' AND COLUMN_NAME = 'CAMPOINT'")));
            // Ordered by column name descending, CAMPOTXT comes before CAMPODATA, giving
            // "varchar(50) datetime" after the widening from 20 to 50.
            Assert.Equal("varchar(50) datetime", Convert.ToString(_dbs.QueryValue(null, "SELECT GROUP_CONCAT(COLUMN_TYPE ORDER BY COLUMN_NAME DESC SEPARATOR ' ') FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = 'ZTJOBSCCOMPL' AND COLUMN_NAME IN ('CAMPOTXT', 'CAMPODATA')")));
            // A linha que já existia recebe o default da data
            Assert.Equal(new DateTime(2026, 1, 15), Convert.ToDateTime(_dbs.QueryValue(null, "SELECT CAMPODATA FROM ZTJOBSCCOMPL")));
            // O campo numérico sem default fica nulo na linha que já existia e nas novas
            _dbs.QueryExec("INSERT INTO ZTJOBSCCOMPL (CODCOLIGADA, ID) VALUES (1, 2)");
            // Two rows: the one that existed before and the one just inserted.
            Assert.Equal(2, Convert.ToInt32(_dbs.QueryValue(0, "SELECT COUNT(*) FROM ZTJOBSCCOMPL WHERE CAMPOVALOR IS NULL")));
        }

        #endregion

        #region Exportação de documento

        /// <summary> Fonte de dados da exportação: a tabela que o cliente mostra na grade. </summary>
        [Serializable]
        public class FonteTeste : SOLRITRADocumentExportDataSource
        {
            public override DataTable GetTable()
            {
                // One column and one row, enough for the export to write a text file.
                var table = new DataTable("ZTJOBSC");
                table.Columns.Add("NOME", typeof(string));
                table.Rows.Add("Maria");
                return table;
            }
        }

        [Fact]
        public void ExportacaoDocumento_ParaAMaquinaLocal_GeraOTextoNaPastaTemporariaEORemoveNoFim()
        {
            // Pasta temporária como o servidor a monta (LocalApplicationData + \GoogleTempFiles\ + nome + extensão)
            string arquivo = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\GoogleTempFiles\ztjobsc.txt";
            string criado = null;
            // The directory must exist before the watcher can be attached to it.
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(arquivo));
            using (var watcher = new System.IO.FileSystemWatcher(System.IO.Path.GetDirectoryName(arquivo)))
            {
                // The file is removed after the export, so its creation is seen only through this
                // event, which is raised on another thread.
                watcher.Created += (s, e) => { if (e.FullPath == System.IO.Path.GetFullPath(arquivo)) criado = e.FullPath; };
                watcher.EnableRaisingEvents = true;

                var server = new SOLRITRADocumentExportServer();
                // Declared as the base SOLRITRAParamsProc because a ref argument must match the
                // parameter type exactly.
                SOLRITRAParamsProc p = new SOLRITRAParamsDocumentExport { DataSource = new FonteTeste(), FileName = "ztjobsc", FileType = ExportFileType.TXT, ExportDestination = ExportDestination.LocalMachine, Context = Contexto };
                server.Execute(ref p);

                var relogio = System.Diagnostics.Stopwatch.StartNew();
                // Polls every 100 ms for up to 5 seconds for the event.
                while (criado == null && relogio.Elapsed.TotalSeconds < 5)
                    Thread.Sleep(100);
            }
            Assert.Equal(System.IO.Path.GetFullPath(arquivo), criado);
            // Created and then gone: the export removes the file when it finishes.
            Assert.False(System.IO.File.Exists(arquivo));
        }

        #endregion

        #region Versão do banco

        [Fact]
        public void Versao_DoBanco_VemDeGParams()
        {
            using (var server = SOLRITRABroker.CreateServer<IRMSVersionServer>("SOLRITRAVersionServer"))
                Assert.Equal(Convert.ToString(_dbs.QueryValue(null, "SELECT VERSAOBASE FROM GPARAMS")), server.GetRMVersionFromDB());
        }

        #endregion

        #region Servidor de arquivos

        [Fact]
        public void Arquivo_GravadoEmPartes_VoltaInteiroEDepoisDeExcluidoSome()
        {
            // Adds a catalog entry for SOLRITRALocalizationServer if absent, through
            // JobsBTests.Registrar.
            JobsBTests.Registrar(typeof(GARMEREL.Lib.Server.SOLRITRALocalizationServer));
            using (var files = SOLRITRABroker.CreateObject<IRMSFileServerModule>("SOLRITRAFileServerModule"))
            {
                Guid id = files.GetNewFile();
                files.Write(id, new byte[] { 1, 2, 3 }, 3);
                // Only 2 of the 3 bytes are written, so the file holds 1 2 3 4 5, size 5. Reading
                // up to 10 bytes from offset 1 gives the 4 bytes 2 3 4 5.
                files.Write(id, new byte[] { 4, 5, 9 }, 2);

                Assert.Equal(5, files.GetFileSize(id));
                Assert.Equal(new byte[] { 2, 3, 4, 5 }, files.Read(id, 1L, 10));

                files.DeleteFile(id);
                Assert.False(System.IO.File.Exists(files.GetFilePath(id, false)));
            }
        }


        /// <summary> Locale do banco (GPARAMS.PAIS) e cache por banco; PAIS e SIMBOLOMOEDA ficam fora do CRC do GPARAMS. </summary>
        private void LimpaCachesDoLocale()
        {
            // Private static cache on SOLRITRALocaleModule, keyed by database name, '@' and data
            // source of the connection, opened around the read.
            var cache = (GARMEREL.Lib.Cache.IRMSCacheService)typeof(SOLRITRALocaleModule).GetField("LocaleCache", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            _dbs.OpenConnection();
            cache.Remove(_dbs.Connection.Database + "@" + _dbs.Connection.DataSource);
            _dbs.CloseConnection();
            // PAIS and SIMBOLOMOEDA are stored in GPARAMS, so its cache is cleared too.
            using (var gparams = new GARMEREL.Lib.GParams.GParamsModule())
            {
                gparams.SetDbServices(_dbs);
                gparams.ClearGParamsCache();
            }
        }

        [Fact]
        public void Locale_PortugalSemSimboloDeMoeda_UsaEuro()
        {
            _dbs.QueryExec("UPDATE GPARAMS SET PAIS = 'PTG', SIMBOLOMOEDA = NULL");
            LimpaCachesDoLocale();
            try
            {
                string localeId, moeda;
                using (var locale = SOLRITRABroker.CreateObject<IRMSLocaleModule>("SOLRITRALocaleModule"))
                    locale.GetLocale(_dbs, out localeId, out moeda);
                Assert.Equal("PTG", localeId);
                // With no currency symbol set, Portugal yields EUR.
                Assert.Equal("EUR", moeda);
            }
            finally
            {
                // Runs even on failure; PAIS goes back to NULL, SIMBOLOMOEDA stays NULL, and both
                // caches are cleared again.
                _dbs.QueryExec("UPDATE GPARAMS SET PAIS = NULL");
                LimpaCachesDoLocale();
            }
        }

        #endregion
    }
}
