/*
 * Calls the FrameHTML REST endpoints with WebClient over the Host's HTTP port. A static
 * SenhaAdapter is registered once in Settings.Default and replaces the FrameHTMLPassword setting
 * with a wrong value while Ativo is true. Each test's constructor seeds the login data and deletes
 * the saved last context of ztlogin_ok, so the context test starts with nothing stored. Erro runs
 * a call that is expected to fail and returns its HTTP status, handing back the parsed JSON body
 * through the out parameter.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using GARMEREL.Lib;
using GARMEREL.Lib.ConfigOptions;
using GARMEREL.Lib.Data;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// REST do FrameHTML pelo HTTP do Host: o contexto do usuário do login de serviço (FrameHTMLUser/FrameHTMLPassword)
    /// e os erros, que respondem com status HTTP e corpo JSON sem derrubar o Host.
    /// </summary>
    [Collection("HostRest")]
    public class FrameHtmlRestTests
    {
        /// <summary>
        /// Base URLs of the context service and the data-server service. Each test appends the
        /// operation and its query string.
        /// </summary>
        private static readonly string Contexto = "http://127.0.0.1:" + HostRestFixture.Porta + "/rest/SOLRITRARestContext/";
        private static readonly string Dados = "http://127.0.0.1:" + HostRestFixture.Porta + "/rest/SOLRITRARestDataServer/";
        private static readonly SenhaAdapter _senha = new SenhaAdapter();

        /// <summary>
        /// The static constructor runs once per type, so the shared adapter is registered a single
        /// time rather than once per test instance.
        /// </summary>
        static FrameHtmlRestTests()
        {
            Settings.Default.RegisterAdapter(_senha);
        }

        public FrameHtmlRestTests()
        {
            LoginServerFixture.Semear();
            using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices("MySql.Data.MySqlClient", MariaDbTests.ConnectionString))
                dbs.QueryExec("DELETE FROM GULTIMOCONTEXTOUSUARIO WHERE CODUSUARIO = 'ztlogin_ok'");
        }

        /// <summary> Status e corpo JSON da resposta de erro da chamada. </summary>
        private static HttpStatusCode Erro(Func<WebClient, string> chamada, out JObject corpo)
        {
            using (WebClient cliente = new WebClient())
            {
                // WebClient throws WebException on an error status, but the HTTP response stays on
                // the exception, so the status and body are read from it.
                WebException erro = Assert.Throws<WebException>(() => chamada(cliente));
                using (StreamReader leitor = new StreamReader(erro.Response.GetResponseStream()))
                    corpo = JObject.Parse(leitor.ReadToEnd());
                return ((HttpWebResponse)erro.Response).StatusCode;
            }
        }

        [Fact]
        public void Contexto_SalvaOItemELeDeVoltaOUltimoContexto()
        {
            using (WebClient cliente = new WebClient())
            {
                // Posts a JSON array with one name/value item. The reply is an object keyed by the
                // item name, so the saved value is read back under "codFilial".
                JObject salvo = JObject.Parse(cliente.UploadString(Contexto + "setContextItem?user=x&item=codFilial", "[{\"name\":\"codFilial\",\"value\":7}]"));
                Assert.Equal(7, (int)salvo["codFilial"]["value"]);

                JObject lido = JObject.Parse(cliente.DownloadString(Contexto + "?user=x"));
                // The query says user=x, yet the context belongs to ztlogin_ok. The user comes
                // from the service login, not from the query parameter.
                Assert.Equal("ztlogin_ok", (string)lido["codUsuario"]["value"]);
                Assert.Equal(7, (int)lido["codFilial"]["value"]);
            }
        }

        [Fact]
        public void Erros_EntradaInvalidaESenhaDeServicoErrada_RespondemJsonEOHostContinua()
        {
            JObject corpo;
            // Parâmetro da URL que não converte (a falha SOAP derrubava o Host) e corpo que não é JSON
            Assert.Equal(HttpStatusCode.BadRequest, Erro(c => c.DownloadString(Dados + "rest/SOLRITRARestTesteServer?start=abc"), out corpo));
            // Error bodies carry a "messages" array whose first entry has type "error".
            Assert.Equal("error", (string)corpo["messages"][0]["type"]);
            Assert.Equal(HttpStatusCode.BadRequest, Erro(c => c.UploadString(Contexto + "setContextItem?user=x&item=codFilial", "não é json"), out corpo));
            Assert.Equal(HttpStatusCode.BadRequest, Erro(c => c.UploadString(Dados + "rest/SOLRITRAPartsServer", "não é json"), out corpo));

            // Ativo stays true only inside the try block and is reset in finally. The adapter is
            // static and shared, so leaving it on would break every later REST call in the
            // collection.
            _senha.Ativo = true;
            try
            {
                Assert.Equal(HttpStatusCode.Unauthorized, Erro(c => c.DownloadString(Dados + "app/getUserData"), out corpo));
                // The 401 detail names the FrameHTMLUser setting, which points at the service
                // login that failed.
                Assert.Contains("FrameHTMLUser", (string)corpo["messages"][0]["detail"]);
            }
            finally
            {
                _senha.Ativo = false;
            }

            // Once the password is restored, the same call succeeds as login "framework". This
            // shows the Host is still serving after the earlier failures.
            using (WebClient cliente = new WebClient())
                Assert.Equal("framework", (string)JObject.Parse(cliente.DownloadString(Dados + "app/getUserData"))["login"]);
        }

        [Fact]
        public void Servicos_ListaRespeitaInicioELimite()
        {
            using (WebClient cliente = new WebClient())
            {
                // Dois serviços na lista (GLB e SOLRITRA): o limite corta e o início sem limite traz o resto
                JArray primeiro = JArray.Parse(cliente.DownloadString(Dados + "GetAvailableServices?start=0&limit=1"));
                // start=0 with limit=1 returns only the first of the two services, "GLB".
                Assert.Equal(new[] { "GLB" }, primeiro.Select(s => (string)s["name"]).ToArray());
                // limit=0 applies no cap, so start=1 returns everything after the first entry,
                // here "SOLRITRA".
                JArray resto = JArray.Parse(cliente.DownloadString(Dados + "GetAvailableServices?start=1&limit=0"));
                Assert.Equal(new[] { "SOLRITRA" }, resto.Select(s => (string)s["name"]).ToArray());
            }
        }

        /// <summary> Senha de serviço errada enquanto ativo. </summary>
        private class SenhaAdapter : ISettingsAdapter
        {
            public bool Ativo { get; set; }

            public void RegisterSetting(object data)
            {
            }

            public object GetValue(string key)
            {
                // Returns "errada" only for FrameHTMLPassword while Ativo is true. Every other
                // key, and every key while inactive, gets null.
                return Ativo && key == "FrameHTMLPassword" ? "errada" : null;
            }

            public string[] All
            {
                get { return new string[0]; }
            }
        }
    }
}
