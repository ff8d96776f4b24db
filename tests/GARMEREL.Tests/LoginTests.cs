/*
 * Unit tests for login pieces that need no database. They cover password complexity rules and the
 * change-password factory, the forgot-password token round trip, the login exception, e-mail
 * validation, the anonymous-login attribute lookup and OAuth2 client creation. Each test builds
 * its own objects. The one outside resource is a loopback HttpListener, which the user-info test
 * starts on a port from FreePort, uses for one request and disposes at the end.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using GARMEREL.Lib;
using GARMEREL.Lib.Interfaces.ExternalApplication;
using GARMEREL.Lib.Login.OAuth2.Clients;
using GARMEREL.Lib.Server;
using GARMEREL.Lib.Server.ChangePassword;
using Nemiro.OAuth;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Login: complexidade de senha, token de "esqueci minha senha", exceção de login,
    /// validação de e-mail, login anônimo de serviço e cliente OAuth2. Os testes de login no
    /// MariaDB (senha certa/errada, usuário desconhecido, DATAEXPIRACAO) aguardam IDbServices.
    /// </summary>
    public class LoginTests
    {
        #region Complexidade de senha

        [Fact]
        public void Complexidade_AceitaSenhaQueCumpreTodasAsRegras()
        {
            var rules = new SOLRITRAPasswordComplexityRules();
            // Validate takes the current password first and the new one second, and returns
            // string.Empty when the new one passes. With default settings, a six-character
            // password that mixes upper case, lower case, digit and symbol passes.
            Assert.Equal(string.Empty, rules.Validate(string.Empty, "Abc12#"));
        }

        [Fact]
        public void Complexidade_RecusaSenhaCurta()
        {
            var rules = new SOLRITRAPasswordComplexityRules { MinLength = 8 };
            // Checks the MinLength 8 boundary: seven characters give a message that contains the
            // limit, and eight characters pass, so the minimum is inclusive.
            string erro = rules.Validate(string.Empty, "Ab1#xyz");
            Assert.Contains("8", erro);
            Assert.Equal(string.Empty, rules.Validate(string.Empty, "Ab1#xyzw"));
        }

        [Theory]
        [InlineData("abc12#", "maiúscula")]
        [InlineData("ABC12#", "minúscula")]
        [InlineData("Abcde#", "número")]
        [InlineData("Abc123", "símbolo")]
        public void Complexidade_RecusaSenhaSemCadaTipoDeCaractere(string senha, string falta)
        {
            // Each case drops exactly one character class from an otherwise valid password, so the
            // message must contain the word in the second column.
            string erro = new SOLRITRAPasswordComplexityRules().Validate(string.Empty, senha);
            Assert.Contains(falta, erro);
        }

        [Fact]
        public void Complexidade_RegrasDesligadasAceitamSenhaSimples()
        {
            var rules = new SOLRITRAPasswordComplexityRules
            {
                MinLength = 3,
                RequireUpperCase = false,
                RequireLowerCase = false,
                RequireDigit = false,
                RequireSymbol = false
            };
            // With every class requirement off, only the length rule is left: three characters
            // pass and two fail.
            Assert.Equal(string.Empty, rules.Validate(string.Empty, "abc"));
            Assert.NotEqual(string.Empty, rules.Validate(string.Empty, "ab"));
        }

        [Fact]
        public void Complexidade_RecusaSenhaVaziaEIgualAAtual()
        {
            var rules = new SOLRITRAPasswordComplexityRules();
            // An empty new password fails, and so does a new password equal to the current one;
            // the same password passes when the current one differs.
            Assert.NotEqual(string.Empty, rules.Validate(string.Empty, string.Empty));
            Assert.NotEqual(string.Empty, rules.Validate("Abc12#", "Abc12#"));
            Assert.Equal(string.Empty, rules.Validate("Xyz98$", "Abc12#"));
        }

        [Fact]
        public void ChangePasswordFactory_CriaOServicoPedidoERecusaOutros()
        {
            // After the leading null, the constructor arguments become LastPassword, Password and
            // CodUsuario, as the last three asserts check.
            var p = new ChangePassParams(null, "Velha1#", "Nova12#", "mestre");
            Assert.IsAssignableFrom<IRMSComplexityPasswordService>(SOLRITRAChangePasswordFactory.Create<IRMSComplexityPasswordService>(p));
            Assert.IsAssignableFrom<IRMSHistoryPasswordService>(SOLRITRAChangePasswordFactory.Create<IRMSHistoryPasswordService>(p));
            // Create<T> throws ArgumentException for any type other than the two supported
            // interfaces, and ArgumentNullException for null parameters.
            Assert.Throws<ArgumentException>(() => SOLRITRAChangePasswordFactory.Create<IDisposable>(p));
            Assert.Throws<ArgumentNullException>(() => SOLRITRAChangePasswordFactory.Create<IRMSComplexityPasswordService>(null));
            Assert.Equal("mestre", p.CodUsuario);
            Assert.Equal("Nova12#", p.Password);
            Assert.Equal("Velha1#", p.LastPassword);
        }

        #endregion

        #region Token de "esqueci minha senha"

        [Fact]
        public void Token_ValeParaOUsuarioDentroDeUmDia()
        {
            var geradoEm = new DateTime(2026, 12, 10, 8, 0, 0);
            // The generation time is passed in rather than read from the clock, so the validity
            // window can be tested with fixed offsets.
            string token = SOLRITRAForgotPassword.GenerateToken("mestre", geradoEm);

            Assert.True(SOLRITRAForgotPassword.IsToken(token));
            DateTime dataToken;
            // The user is matched without regard to case, and 23 hours after generation is still
            // inside the window. The out parameter returns the generation time held in the token.
            Assert.True(SOLRITRAForgotPassword.IsValidToken("MESTRE", geradoEm.AddHours(23), token, out dataToken));
            Assert.Equal(geradoEm, dataToken);
        }

        [Fact]
        public void Token_RecusaOutroUsuarioTokenVencidoEAdulterado()
        {
            var geradoEm = new DateTime(2026, 12, 10, 8, 0, 0);
            string token = SOLRITRAForgotPassword.GenerateToken("mestre", geradoEm);
            DateTime dataToken;

            // Three rejections of a genuine token: the wrong user; one day plus one minute after
            // generation, just past the window; and one minute before generation.
            Assert.False(SOLRITRAForgotPassword.IsValidToken("outro", geradoEm.AddHours(1), token, out dataToken));
            Assert.False(SOLRITRAForgotPassword.IsValidToken("mestre", geradoEm.AddDays(1).AddMinutes(1), token, out dataToken));
            Assert.False(SOLRITRAForgotPassword.IsValidToken("mestre", geradoEm.AddMinutes(-1), token, out dataToken));

            char[] chars = token.ToCharArray();
            // Takes the sixth character after the prefix and swaps it between 'A' and 'B', so it
            // always differs from the original. The altered token must fail, and the out value
            // falls back to DateTime.MinValue.
            int i = SOLRITRAForgotPassword.TokenPrefix.Length + 5;
            chars[i] = chars[i] == 'A' ? 'B' : 'A';
            Assert.False(SOLRITRAForgotPassword.IsValidToken("mestre", geradoEm.AddHours(1), new string(chars), out dataToken));
            Assert.Equal(DateTime.MinValue, dataToken);
        }

        [Fact]
        public void Token_SenhaComumNaoEToken()
        {
            DateTime dataToken;
            Assert.False(SOLRITRAForgotPassword.IsToken("Abc12#"));
            // Neither a plain password nor the bare prefix counts as a token, and the prefix
            // followed by arbitrary text fails validation.
            Assert.False(SOLRITRAForgotPassword.IsToken(SOLRITRAForgotPassword.TokenPrefix));
            Assert.False(SOLRITRAForgotPassword.IsValidToken("mestre", DateTime.Now, SOLRITRAForgotPassword.TokenPrefix + "lixo", out dataToken));
        }

        #endregion

        #region Exceção, validação e atributos

        [Fact]
        public void LoginException_GuardaOCodigoETrazAMensagemDoRecurso()
        {
            var e = new SOLRITRALoginException(SOLRITRALoginErrorCode.UsuarioNaoCadastrado);
            Assert.Equal(SOLRITRALoginErrorCode.UsuarioNaoCadastrado, e.Error);
            // The message is the resource entry for the error code, and the code itself stays
            // readable through Error.
            Assert.Equal(GARMEREL.Lib.Server.Properties.Resources.SLibErrorLoginMessage_UsuarioNaoCadastrado, e.Message);

            var inner = new InvalidOperationException("x");
            var e2 = new SOLRITRALoginException(SOLRITRALoginErrorCode.DBVersionNaoCompativel, inner);
            Assert.Equal(SOLRITRALoginErrorCode.DBVersionNaoCompativel, e2.Error);
            Assert.Same(inner, e2.InnerException);
        }

        [Theory]
        [InlineData("mestre@empresa.com.br", true)]
        [InlineData(" fulano@x.io ", true)]
        [InlineData("mestre", false)]
        [InlineData("mestre@empresa", false)]
        [InlineData("a b@c.com", false)]
        [InlineData("", false)]
        [InlineData(null, false)]
        public void ValidEmail_DistingueEmailDeCodigoDeUsuario(string valor, bool esperado)
        {
            // Surrounding spaces are accepted. A bare user code, a domain with no dot, an inner
            // space, empty and null are all rejected.
            Assert.Equal(esperado, SOLRITRAValidation.ValidEmail(valor));
        }

        /// <summary>
        /// The attribute is declared only on this base class; ServerDerivado inherits it and
        /// declares none of its own.
        /// </summary>
        [SOLRITRALoginAnonimo("RMServices")]
        private class ServerComLoginAnonimo { }

        private class ServerDerivado : ServerComLoginAnonimo { }

        [Fact]
        public void LoginAnonimo_AchaOServicoNoTipoENoDerivado()
        {
            // GetInstanceAttribute finds the attribute on the type and through inheritance, and
            // returns null for a type without it.
            Assert.Equal("RMServices", SOLRITRALoginAnonimo.GetInstanceAttribute(typeof(ServerComLoginAnonimo)).ServiceId);
            Assert.Equal("RMServices", SOLRITRALoginAnonimo.GetInstanceAttribute(typeof(ServerDerivado)).ServiceId);
            Assert.Null(SOLRITRALoginAnonimo.GetInstanceAttribute(typeof(LoginTests)));
        }

        [Fact]
        public void OAuth2MatchField_UpnEOUserPrincipalName()
        {
            Assert.Equal(OAuth2MatchFieldsProvider.UserPrincipalName, OAuth2MatchFieldsProvider.UPN);
        }

        #endregion

        #region Cliente OAuth2

        [Fact]
        public void OAuth2ClientFactory_AzureAdTemClienteProprio()
        {
            var azure = new OAuth2ProviderEntity { ProviderType = OAuth2ProviderType.AzureAD, UPNEndpoint = "https://graph/me" };
            var google = new OAuth2ProviderEntity { ProviderType = OAuth2ProviderType.Google };

            // Only the AzureAD type gives an AzureAdClient, which carries the provider's
            // UPNEndpoint.
            var clienteAzure = Assert.IsType<AzureAdClient>(OAuth2ClientFactory.CreateClient(azure));
            Assert.Equal("https://graph/me", clienteAzure.UPNEndpoint);
            Assert.IsNotType<AzureAdClient>(OAuth2ClientFactory.CreateClient(google));
        }

        [Fact]
        public void OAuth2Client_LeUsuarioDoTokenNoUserInfo()
        {
            int port = FreePort();
            string prefix = "http://127.0.0.1:" + port + "/";
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                string authorization = null;
                // The background task accepts a single request, records its Authorization header
                // and answers with a fixed JSON body.
                Task server = Task.Run(() =>
                {
                    HttpListenerContext ctx = listener.GetContext();
                    authorization = ctx.Request.Headers["Authorization"];
                    byte[] body = Encoding.UTF8.GetBytes("{\"sub\":\"u-42\",\"email\":\"fulano@empresa.com\",\"name\":\"Fulano\"}");
                    ctx.Response.ContentType = "application/json";
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                });

                var provider = new OAuth2ProviderEntity { ProviderType = OAuth2ProviderType.Custom, UserInfoEndpoint = prefix + "userinfo" };
                UserInfo user = OAuth2ClientFactory.CreateClient(provider).GetUserInfo(new OAuth2AccessToken("tok123", string.Empty, "Bearer"));

                // Waiting for the server task, up to ten seconds, before reading authorization
                // makes sure the handler has finished writing it.
                Assert.True(server.Wait(TimeSpan.FromSeconds(10)));
                // The header joins the token type and the access token: "Bearer" plus "tok123".
                Assert.Equal("Bearer tok123", authorization);
                Assert.Equal("u-42", user.UserId);
                Assert.Equal("fulano@empresa.com", user.Email);
            }
        }

        private static int FreePort()
        {
            // Binding to port 0 lets the operating system pick a free port. The listener is
            // stopped at once, so HttpListener can then take that port.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        #endregion
    }
}
