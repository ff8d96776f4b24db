using System.ServiceModel;
using GARMEREL.Lib;
using GARMEREL.Lib.Server;
using GARMEREL.Lib.Update;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Início do Host como o programa o faz: SOLRITRAAzureHostService monta o broker a partir dos assemblies da pasta,
    /// publica os servidores por WCF/HTTP em 127.0.0.1 (porta HTTPPORT do App.config) e fecha tudo ao parar.
    /// </summary>
    [Collection("Host")]
    public class HostTests
    {
        private const string Endereco = "http://127.0.0.1:18051/SOLRITRAActionDataSetServer";

        private static bool ServidorResponde()
        {
            ChannelFactory<IRMSActionDataSetServer> factory = new ChannelFactory<IRMSActionDataSetServer>(new BasicHttpBinding(), Endereco);
            try
            {
                return factory.CreateChannel().CheckServiceActivity();
            }
            finally
            {
                factory.Abort();
            }
        }

        [Fact]
        public void Host_PublicaOsServidoresPorWcfEFechaAoParar()
        {
            using (new SOLRITRAAzureHostService("127.0.0.1"))
            {
                Assert.True(ServidorResponde());

                // No Host, o broker cria o servidor pela entrada que o arquivo do broker montou a partir do assembly
                using (IRMSActionDataSetServer servidor = SOLRITRABroker.CreateServer<IRMSActionDataSetServer>("SOLRITRAActionDataSetServer"))
                    Assert.IsType<SOLRITRAActionDataSetServer>(servidor);
                Assert.Throws<SOLRITRABrokerException>(() => SOLRITRABroker.CreateServer<IRMSActionDataSetServer>("SOLRITRAServidorInexistente"));
            }

            // Parado o Host, o servidor não responde mais (o Mono ainda aceita a conexão e responde 400)
            Assert.ThrowsAny<System.Exception>(() => ServidorResponde());
        }

        [Fact]
        public void Host_LoginPorWcfEChamadaQueLeOBanco()
        {
            using (new SOLRITRAAzureHostService("127.0.0.1"))
            {
                LoginServerFixture.Semear();
                SOLRITRAContextManager.SetContextData(null);
                var host = new SOLRITRAHostConnection("127.0.0.1", 18051);
                try
                {
                    // Login pelo canal WCF do cliente (ClientMsgInspector), como SOLRITRABroker.CreateServer faz no cliente
                    var login = (IRMSLoginServer)SOLRITRABroker.GetServerInstance(typeof(IRMSLoginServer), "SOLRITRALoginServer", false, host);
                    SOLRITRALoginErrorCode codigo;
                    string mensagem;
                    CorporePrincipal principal = login.ExecuteWeb(LoginServerFixture.Alias, "ztlogin_ok", LoginServerFixture.Senha, "127.0.0.1", out codigo, out mensagem);
                    Assert.True(SOLRITRALoginErrorCode.OK == codigo, mensagem);
                    SOLRITRAContextManager.SetContextData(principal);

                    // Outro servidor publicado, chamado com o principal no cabeçalho, consulta GPERMIS e GCOLIGADA no MariaDB
                    var contexto = (IRMSContextServer)SOLRITRABroker.GetServerInstance(typeof(IRMSContextServer), "SOLRITRAContextServer", false, host);
                    Assert.Equal(1, contexto.GetFirstAllowedCol(new SOLRITRAContext { CodUsuario = "ztlogin_ok" }));
                }
                finally
                {
                    SOLRITRAContextManager.SetContextData(null);
                }
            }
        }

        [Fact]
        public void ContextoDaChamada_LidoDeVolta()
        {
            CorporePrincipal principal = SOLRITRAContextManager.CreateContextData("mestre", "CorporeRM", "Server=127.0.0.1", "MySql.Data.MySqlClient", "teste", false, false);
            try
            {
                Assert.Same(principal, SOLRITRAContextManager.GetContextData());
                Assert.True(SOLRITRAContextManager.IsAuthenticated());
            }
            finally
            {
                SOLRITRAContextManager.SetAuthenticated(false);
            }
            Assert.False(SOLRITRAContextManager.IsAuthenticated());
        }
    }
}
