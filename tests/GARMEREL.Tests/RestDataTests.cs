using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Net;
using GARMEREL.Lib;
using GARMEREL.Lib.ConfigOptions;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Data.ORM;
using GARMEREL.Lib.Interfaces.ORM;
using GARMEREL.Lib.Interfaces.RestService;
using GARMEREL.Lib.Server;
using GARMEREL.Lib.Server.FrameHTML;
using GARMEREL.Lib.Server.NotifyServer.Domain;
using GARMEREL.Lib.Server.NotifyServer.Infra;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Os testes que sobem um Host próprio rodam sozinhos (o broker e os hosts publicados são estáticos).
    /// </summary>
    [CollectionDefinition("HostRest", DisableParallelization = true)]
    public class HostRestCollection : ICollectionFixture<HostRestFixture>
    {
    }

    /// <summary>
    /// Host próprio, na porta <see cref="Porta"/> (não a 18051 do App.config), como o SOLRITRAAzureHostService o sobe.
    /// </summary>
    public class HostRestFixture : IDisposable
    {
        public const int Porta = 18077;

        private readonly PortaAdapter _porta = new PortaAdapter();

        public HostRestFixture()
        {
            AppDomain.CurrentDomain.SetData("$BROKER$SERVER", "2");
            SOLRITRAAppConfigAdapter configAdapter = new SOLRITRAAppConfigAdapter();
            configAdapter.RegisterSetting(ConfigurationManager.AppSettings);
            Settings.Default.RegisterAdapter(configAdapter);
            Settings.Default.RegisterAdapter(_porta);
            SOLRITRABroker.Params.LoadConfig();
            SOLRITRABrokerModule.IPAddress = "127.0.0.1";
            SOLRITRABroker.StartHost();
        }

        public void Dispose()
        {
            SOLRITRABroker.StopHost();
            // Volta à porta do App.config (registrar um adapter descarta os valores já lidos)
            _porta.Ativo = false;
            Settings.Default.RegisterAdapter(new PortaAdapter { Ativo = false });
        }

        private class PortaAdapter : ISettingsAdapter
        {
            public bool Ativo { get; set; } = true;

            public void RegisterSetting(object data)
            {
            }

            public object GetValue(string key)
            {
                return Ativo && key == RMSCONFIGOPTIONSENUM.HTTPPORT.ToString() ? Porta.ToString() : null;
            }

            public string[] All
            {
                get { return new string[0]; }
            }
        }
    }

    /// <summary>
    /// Data server de teste sobre a tabela ZRESTTESTE; a regra dele recusa um nome vazio na alteração.
    /// </summary>
    [SOLRITRAServerInfo("SOLRITRARestTesteServer", "G")]
    public class SOLRITRARestTesteServer : SOLRITRADataServer
    {
        private const string Colunas = "SELECT ID, NOME, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON FROM ZRESTTESTE";

        /// <summary>
        /// DataSet tipado, como o dos data servers do produto: a API converte o JSON recebido pelos tipos das colunas.
        /// </summary>
        public class ZRestTesteDataSet : DataSet
        {
            public ZRestTesteDataSet()
            {
                DataTable table = Tables.Add("ZRESTTESTE");
                table.Columns.Add("ID", typeof(int));
                table.Columns.Add("NOME", typeof(string));
                table.Columns.Add("RECCREATEDBY", typeof(string));
                table.Columns.Add("RECCREATEDON", typeof(DateTime));
                table.Columns.Add("RECMODIFIEDBY", typeof(string));
                table.Columns.Add("RECMODIFIEDON", typeof(DateTime));
                table.PrimaryKey = new[] { table.Columns["ID"] };
            }
        }

        protected override void DoGetDataSet(out DataSet dataSet)
        {
            dataSet = new ZRestTesteDataSet();
        }

        /// <summary>
        /// Só o usuário autenticado e a conexão dele (a base de teste não tem GPARAMS nem o CRC do login).
        /// </summary>
        protected override void InitServer()
        {
            if (!SOLRITRAContextManager.IsAuthenticated())
                throw new SOLRITRAApplicationException("Usuário não autenticado.");
            if (DBS == null)
                DBS = SOLRITRAFluentFactory.Current.DbServices(SOLRITRAContextManager.GetContextData().DriverType, SOLRITRAContextManager.GetContextData().ConnectionString);
        }

        protected override void DoReadView(DataSet dataSet, object[] filter, object ownerData)
        {
            DBS.QueryFill(dataSet, "ZRESTTESTE", Colunas + " /*WHERE*/", 0, 0, filter);
        }

        protected override void DoReadRecord(DataSet dataSet, object[] primaryKey, object ownerData)
        {
            DBS.QueryFill(dataSet, "ZRESTTESTE", Colunas + " WHERE ID = :ID", Convert.ToInt32(primaryKey[0]));
        }

        protected override void ValidateRowUpdated(DataRow row)
        {
            if (string.IsNullOrWhiteSpace(Convert.ToString(row["NOME"])))
                throw new SOLRITRAValidateException("O nome é obrigatório.");
        }
    }

    /// <summary>
    /// API REST de dados do FrameHTML (SOLRITRARestDataServer -> SOLRITRARestBaseDataServer -> data server), publicada pelo
    /// Host no WebHttpBinding; paginação do dialeto MySQL e ida e volta de um modelo ORM no MariaDB.
    /// </summary>
    [Collection("HostRest")]
    public class RestDataTests : IDisposable
    {
        private const string Servidor = "SOLRITRARestTesteServer";
        private readonly string _url = "http://127.0.0.1:" + HostRestFixture.Porta + "/rest/SOLRITRARestDataServer/";
        private readonly BrokerItem _entrada;

        public RestDataTests()
        {
            // Usuário do login de serviço do FrameHTML (FrameHTMLUser do App.config)
            LoginServerFixture.Semear();
            SOLRITRAContextManager.CreateContextData("mestre", "CorporeRM", MariaDbTests.ConnectionString, "MySql.Data.MySqlClient", "teste", false, false);

            using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices("MySql.Data.MySqlClient", MariaDbTests.ConnectionString))
            {
                dbs.QueryExec("CREATE TABLE IF NOT EXISTS ZRESTTESTE (ID INT NOT NULL PRIMARY KEY, NOME VARCHAR(40), RECCREATEDBY VARCHAR(50), " +
                              "RECCREATEDON DATETIME, RECMODIFIEDBY VARCHAR(50), RECMODIFIEDON DATETIME)");
                dbs.QueryExec("DELETE FROM ZRESTTESTE");
                dbs.QueryExec("DELETE FROM GPARTSUSR WHERE CODUSUARIO = 'ztlogin_ok'");
                dbs.QueryExec("INSERT INTO ZRESTTESTE (ID, NOME, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                              "VALUES (:ID, :NOME, 'teste', $DATE, 'teste', $DATE)", 1, "primeiro");
            }

            // O data server de teste entra no broker como os do produto (o arquivo do broker pode ser anterior a ele)
            _entrada = new BrokerItem
            {
                LocaleId = "BRA", Id = Servidor, FullClassName = typeof(SOLRITRARestTesteServer).FullName,
                Assembly = System.IO.Path.GetFileName(typeof(SOLRITRARestTesteServer).Assembly.Location), Type = "S", SubType = ""
            };
            SOLRITRABrokerModule.AllBrokerEntries.Insert(0, _entrada);
        }

        public void Dispose()
        {
            SOLRITRABrokerModule.AllBrokerEntries.Remove(_entrada);
            SOLRITRAContextManager.SetAuthenticated(false);
        }

        private static string ComoJson(SOLRITRAFrameHtmlResponse resposta)
        {
            // Como o SOLRITRARestDataServer escreve a resposta
            return SOLRITRAJsonSerializer.Serialize(resposta, new SOLRITRAJsonSerializerSettings() { UseCustomConverters = true });
        }

        [Fact]
        public void RestApi_RetornaORegistroEmJsonEIdInexistenteComMensagem()
        {
            using (SOLRITRARestBaseDataServer rest = new SOLRITRARestBaseDataServer())
            {
                JObject registro = JObject.Parse(ComoJson(rest.Get(null, Servidor, "1")));
                Assert.Equal(1, (int)registro["length"]);
                // Um registro vem como objeto, com o id da API (as chaves separadas por "$_$")
                Assert.Equal("1", (string)registro["data"]["id"]);
                Assert.Equal("primeiro", (string)registro["data"]["NOME"]);

                SOLRITRAFrameHtmlResponse inexistente = rest.Get(null, Servidor, "99");
                JObject json = JObject.Parse(ComoJson(inexistente));
                Assert.Equal(0, (int)json["length"]);
                Assert.Equal(SOLRITRAFrameHtmlErrors.Instance.MSG_0001.Code, (string)json["messages"][0]["code"]);
                Assert.Equal("info", (string)json["messages"][0]["type"]);
            }
        }

        [Fact]
        public void RestApi_AlteracaoQueQuebraARegraERecusadaENaoGrava()
        {
            using (SOLRITRARestBaseDataServer rest = new SOLRITRARestBaseDataServer())
            {
                SOLRITRAFrameHtmlResponse resposta = rest.Update(null, "{\"ID\":1,\"NOME\":\" \"}", Servidor, "1");
                Assert.Equal("error", resposta.Messages.Single().Type);
                Assert.Contains("O nome é obrigatório.", resposta.Messages.Single().Detail);

                resposta = rest.Get(null, Servidor, "1");
                Assert.Equal("primeiro", resposta.Data.Tables["ZRESTTESTE"].Rows[0]["NOME"]);
            }
        }

        [Fact]
        public void Host_RestDeDadosComLoginDeServico_LeCriaAlteraEApagaUmCenarioDosPaineis()
        {
            using (WebClient cliente = new WebClient())
            {
                JObject usuario = JObject.Parse(cliente.DownloadString(_url + "app/getUserData"));
                Assert.Equal("framework", (string)usuario["login"]);

                // Pelo HTTP, o login de serviço (FrameHTMLUser/FrameHTMLPassword do App.config) cria, lê, altera e apaga um
                // cenário dos painéis do usuário (SOLRITRAPartsServer lê os da coligada e do usuário do contexto)
                string servidor = _url + "rest/SOLRITRAPartsServer";
                string registro = servidor + "/1$_$ztlogin_ok$_$7";
                JObject criado = JObject.Parse(cliente.UploadString(servidor, "POST", "{\"CODCOLIGADA\":1,\"CODUSUARIO\":\"ztlogin_ok\",\"CODGUIA\":7,\"NOME\":\"Cenario\",\"VERSAO\":\"1\"}"));
                Assert.Equal("1$_$ztlogin_ok$_$7", (string)criado["data"]["id"]);
                cliente.UploadString(registro, "PUT", "{\"CODCOLIGADA\":1,\"CODUSUARIO\":\"ztlogin_ok\",\"CODGUIA\":7,\"NOME\":\"alterado\",\"VERSAO\":\"1\"}");
                // A leitura confere o CRC (CONTROLE) que a gravação calculou
                Assert.Equal("alterado", (string)JObject.Parse(cliente.DownloadString(registro))["data"]["NOME"]);
                cliente.UploadString(registro, "DELETE", "{}");
                Assert.Equal(0, (int)JObject.Parse(cliente.DownloadString(registro))["length"]);
            }
        }

        [Fact]
        public void OrmEDialetoMySql_ModeloVaiATabelaEVoltaPaginado()
        {
            using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices("MySql.Data.MySqlClient", MariaDbTests.ConnectionString))
            {
                dbs.QueryExec("DELETE FROM GNOTIFYSERVEREXECUTION WHERE NOTIFYSERVERNAME = 'ZTESTEREST'");
                SOLRITRADapperORMAdapter orm = new SOLRITRADapperORMAdapter(dbs, false);
                DateTime data = new DateTime(2024, 5, 6, 7, 8, 9);
                for (int i = 1; i <= 5; i++)
                    orm.Insert(new ControllerModel { NotifyServerName = "ZTESTEREST", ExecutorName = "E" + i, ServerName = "S" + i, LastPoolDate = data });

                ControllerModel lido = orm.Get<ControllerModel>(new Dictionary<string, object> { { "NotifyServerName", "ZTESTEREST" }, { "ExecutorName", "E3" } });
                Assert.Equal("S3", lido.ServerName);
                Assert.Equal(data, lido.LastPoolDate);

                // Segunda página de 2 (LIMIT/OFFSET do dialeto MySQL) na ordem da chave
                IEnumerable<ControllerModel> pagina = orm.GetPage<ControllerModel>(
                    "SELECT NotifyServerName, ExecutorName, ServerName, LastPoolDate FROM GNOTIFYSERVEREXECUTION " +
                    "WHERE NotifyServerName = 'ZTESTEREST' ORDER BY ExecutorName", 2, 2);
                Assert.Equal(new[] { "E3", "E4" }, pagina.Select(c => c.ExecutorName).ToArray());

                // Coluna de ordenação do mapeamento: pedida crescente vem crescente; com "-", decrescente
                var mapa = new ControllerClassMapper();
                mapa.CustomOrderColumnsDictionary["servidor"] = new[] { new OrderByProperty(mapa.GetPropertyMap("ServerName")) };
                var filtro = new NameValueCollection { { "NotifyServerName", "ZTESTEREST" } };
                string sql = orm.SqlBuilder.SqlSelectFieldsAndOrdered(mapa, null, new[] { "servidor" }, filtro, out IDictionary<string, object> args);
                Assert.Equal(new[] { "S1", "S2", "S3", "S4", "S5" }, orm.GetList<ControllerModel>(sql, 0, 10, args).Select(c => c.ServerName).ToArray());
                sql = orm.SqlBuilder.SqlSelectFieldsAndOrdered(mapa, null, new[] { "-servidor" }, filtro, out args);
                Assert.Equal(new[] { "S5", "S4", "S3", "S2", "S1" }, orm.GetList<ControllerModel>(sql, 0, 10, args).Select(c => c.ServerName).ToArray());

                dbs.QueryExec("DELETE FROM GNOTIFYSERVEREXECUTION WHERE NOTIFYSERVERNAME = 'ZTESTEREST'");
            }
        }
    }
}
