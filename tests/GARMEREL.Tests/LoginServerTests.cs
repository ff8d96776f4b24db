/*
 * Integration tests for the login server against MariaDB, with the Host running on port 18051.
 * LoginServerFixture starts the Host and seeds the parameters, the company, the global system, a
 * database access entry and one user per scenario. Each seeded row has its CONTROLE check value
 * computed by the product's CRC code, so the login accepts the rows as untampered. Tests call the
 * login server in two ways: in-process through SOLRITRABroker.CreateServerLogin, or as an
 * anonymous WCF client through GetServerInstance, which lets password change, expired-password and
 * forgot-password flows run without a session. The mail flows point GSERVIDOREMAIL at
 * SmtpListener, clear the mail cache, and read the token or link back out of the received message
 * body.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using GARMEREL.Lib;
using GARMEREL.Lib.Criptografia;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.GParams;
using GARMEREL.Lib.Server;
using GARMEREL.Lib.Server.CrcBase;
using GARMEREL.Lib.Update;
using GARMEREL.Lib.Version;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Testes que sobem o Host na porta 18051: rodam sozinhos (o broker e os hosts publicados são estáticos).
    /// </summary>
    [CollectionDefinition("Host", DisableParallelization = true)]
    public class HostCollection
    {
    }

    /// <summary>
    /// Sobe o Host (o broker monta as entradas dos servidores e módulos) e grava no MariaDB os usuários de teste,
    /// com o hash da senha e o CRC (CONTROLE) calculados pelo próprio código do produto.
    /// </summary>
    public class LoginServerFixture : IDisposable
    {
        /// <summary>
        /// The database alias that every login call in these tests passes.
        /// </summary>
        internal const string Alias = "CorporeRM";
        /// <summary>
        /// The initial password of every seeded user. It is hashed once in Semear.
        /// </summary>
        internal const string Senha = "Senha#123";
        /// <summary>
        /// Audit columns appended to every INSERT. Valores supplies their values in the same order.
        /// </summary>
        private const string Controle = "RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON";
        private const string Valores = "'teste', $DATE, 'teste', $DATE";
        private readonly SOLRITRAAzureHostService _host;

        public LoginServerFixture()
        {
            // The Host is started before seeding, and seeding runs once for the whole test class.
            _host = new SOLRITRAAzureHostService("127.0.0.1");
            Semear();
        }

        /// <summary>
        /// Grava os parâmetros, o sistema, a coligada, o acesso e os usuários de teste, com o CRC do produto.
        /// </summary>
        internal static void Semear()
        {
            using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices("MySql.Data.MySqlClient", MariaDbTests.ConnectionString))
            {
                // Each helper gets the same IDbServices, so the CRC and hash code read the rows
                // that this method writes.
                var crc = new SOLRITRACrcSecurity();
                crc.SetDbServices(dbs);
                var hash = new SOLRITRAHashModule();
                hash.SetDbServices(dbs);
                var crypt = new SOLRITRACriptografia();
                SemearParametros(dbs);

                // Sistema global (sem o slot da base de teste) e acesso ao banco com o usuário do MariaDB
                dbs.QueryExec("INSERT IGNORE INTO GSISTEMA (CODSISTEMA, NOMESISTEMA, " + Controle + ") VALUES ('G', 'Global', " + Valores + ")");
                Recalcular(dbs, "GSISTEMA", "SELECT * FROM GSISTEMA", crc.CalcCRCSistema);
                // The access row is deleted and inserted again, so each run starts with the same
                // encrypted login.
                dbs.QueryExec("DELETE FROM GACESSO WHERE CODACESSO = 'ZTLOGIN'");
                // The :1 and :2 placeholders are filled in order by the trailing arguments, here
                // the encrypted database user name and password.
                dbs.QueryExec("INSERT INTO GACESSO (CODACESSO, DESCRICAO, DBUSERNAME, DBPASSWORD, " + Controle + ") VALUES ('ZTLOGIN', 'Teste', :1, :2, " + Valores + ")",
                    crypt.EncryptCorporeLogin("garmerel"), crypt.EncryptCorporeLogin("garmerel"));
                Recalcular(dbs, "GACESSO", "SELECT * FROM GACESSO WHERE CODACESSO = 'ZTLOGIN'", crc.CalcCRCAcesso);

                // All users get the same stored hash, made by the product's own algorithm, so
                // Senha logs in for every user.
                string senha = hash.GeneratePasswordWithDefinedHashAlgorithm(Senha);
                // ztlogin_expirada: senha com validade de 30 dias, vencida (o login responde SenhaExpirada)
                foreach (string usuario in new[] { "ztlogin_ok", "ztlogin_vencido", "ztlogin_troca", "ztlogin_expirada", "ztlogin_esqueci", "ztlogin_email", "ztlogin_recupera" })
                {
                    // Permissions and password history are cleared along with the user, so
                    // leftovers from an earlier run cannot change the outcome.
                    dbs.QueryExec("DELETE FROM GUSUARIO WHERE CODUSUARIO = :1", usuario);
                    dbs.QueryExec("DELETE FROM GPERMIS WHERE CODUSUARIO = :1", usuario);
                    dbs.QueryExec("DELETE FROM GHISTORICOSENHA WHERE CODUSUARIO = :1", usuario);
                    bool expirada = usuario == "ztlogin_expirada";
                    dbs.QueryExec(@"INSERT INTO GUSUARIO (CODUSUARIO, NOME, SENHA, STATUS, DATAINICIO, DATAEXPIRACAO, CODACESSO, EMAIL, NUMLOGININVALIDO, DIASEXPSENHA, DTAEXPSENHA, " + Controle + @")
                                    VALUES (:1, :2, :3, 1, '2000-01-01', :4, 'ZTLOGIN', :5, 0, :6, :7, " + Valores + ")",
                        usuario, "Usuário " + usuario, senha,
                        usuario == "ztlogin_vencido" ? (object)new DateTime(2001, 1, 1) : DBNull.Value, usuario + "@exemplo.com",
                        expirada ? 30 : 0, expirada ? (object)DateTime.Today.AddDays(-1) : DBNull.Value);
                    // CONTROLE is computed from the row as read back after the insert, so it
                    // covers every value the database stored.
                    Recalcular(dbs, "GUSUARIO", "SELECT * FROM GUSUARIO WHERE CODUSUARIO = '" + usuario + "'", crc.CalcCRCUsuario);
                    // Non-supervisor permission in company 1 for the global system G, which the
                    // CRC for GPERMIS then covers.
                    dbs.QueryExec("INSERT INTO GPERMIS (CODCOLIGADA, CODSISTEMA, CODUSUARIO, SUPERVISOR, " + Controle + ") VALUES (1, 'G', :1, 0, " + Valores + ")", usuario);
                    Recalcular(dbs, "GPERMIS", "SELECT * FROM GPERMIS WHERE CODUSUARIO = '" + usuario + "'", crc.CalcCRCUsrPermis);
                }
            }
        }

        /// <summary>
        /// Grava a coligada 1 ativa e a linha de GPARAMS (versão da base = versão do produto) com o CRC recalculado pelo
        /// GParamsModule (que limpa o cache dos parâmetros): toda classe que lê a coligada ou GPARAMS chama na sua fixture.
        /// </summary>
        internal static void SemearParametros(IDbServices dbs)
        {
            var crc = new SOLRITRACrcSecurity();
            crc.SetDbServices(dbs);

            // Coligada 1 ativa (entra no CRC dos parâmetros gerais, calculado depois)
            dbs.QueryExec("INSERT IGNORE INTO GCOLIGADA (CODCOLIGADA, NOME, NOMEFANTASIA, CGC, ATIVO, " + Controle + ") " +
                          "VALUES (1, 'Coligada de teste', 'Coligada de teste', '11.111.111/0001-91', 'T', " + Valores + ")");
            // CRC values are recomputed for every company row, not just company 1, because the
            // general parameters' CRC is computed over the companies later.
            DataTable coligadas = dbs.QuerySelect("GCOLIGADA", "SELECT * FROM GCOLIGADA");
            foreach (DataRow row in coligadas.Rows)
            {
                short c1 = 0, c2 = 0, c3 = 0;
                // CalcCRCColig returns three values through ref parameters, which go into
                // CONTROLE1 to CONTROLE3.
                crc.CalcCRCColig(row, ref c1, ref c2, ref c3);
                dbs.QueryExec("UPDATE GCOLIGADA SET CONTROLE1 = :1, CONTROLE2 = :2, CONTROLE3 = :3, RECMODIFIEDBY = 'teste', RECMODIFIEDON = $DATE " +
                              "WHERE CODCOLIGADA = :4", c1, c2, c3, row["CODCOLIGADA"]);
            }

            // Parâmetros gerais: versão da base = versão do produto; CRC pelo GParamsModule
            if (Convert.ToInt32(dbs.QueryValue(0, "SELECT COUNT(*) FROM GPARAMS")) == 0)
                dbs.QueryExec("INSERT INTO GPARAMS (CONTROLE, MAXACESSOS, " + Controle + ") VALUES (0, 0, " + Valores + ")");
            // The database version is set to the product version, so the version check at login
            // passes.
            dbs.QueryExec("UPDATE GPARAMS SET VERSAOBASE = :1, RECMODIFIEDBY = 'teste', RECMODIFIEDON = $DATE", SOLRITRAVersion.CorporeVersion);
            using (var gparams = new GParamsModule())
            {
                gparams.SetDbServices(dbs);
                ((IGParamsCRCManagement)gparams).UpdateCRC();
            }
        }

        /// <summary>
        /// For each row selected by sql, computes the CRC and stores it in CONTROLE. The row is
        /// matched by the first column of the result.
        /// </summary>
        private static void Recalcular(IDbServices dbs, string tabela, string sql, Func<DataRow, short> calcCrc)
        {
            DataTable dt = dbs.QuerySelect(tabela, sql);
            foreach (DataRow row in dt.Rows)
            {
                string chave = dt.Columns[0].ColumnName;
                dbs.QueryExec("UPDATE " + tabela + " SET CONTROLE = :1, RECMODIFIEDBY = 'teste', RECMODIFIEDON = $DATE WHERE " + chave + " = :2" +
                              (tabela == "GPERMIS" ? " AND CODUSUARIO = '" + row["CODUSUARIO"] + "'" : string.Empty),
                    calcCrc(row), row[0]);
            }
        }

        public void Dispose()
        {
            // Stops the Host first, then clears the authenticated flag so later test classes do
            // not start from a logged-in state.
            _host.Dispose();
            SOLRITRAContextManager.SetAuthenticated(false);
        }
    }

    /// <summary>
    /// Login no MariaDB pelo servidor de login ("SOLRITRALoginServer") que o broker do Host cria, como o cliente o chama.
    /// </summary>
    [Collection("Host")]
    public class LoginServerTests : IClassFixture<LoginServerFixture>
    {
        /// <summary>
        /// Opens a login server through the broker for a single call and disposes it. A refused
        /// login returns null and sets codigo.
        /// </summary>
        private static CorporePrincipal Login(string usuario, string senha, out SOLRITRALoginErrorCode codigo)
        {
            string mensagem;
            using (IRMSLoginServer server = SOLRITRABroker.CreateServerLogin())
                return server.ExecuteWeb(LoginServerFixture.Alias, usuario, senha, "127.0.0.1", out codigo, out mensagem);
        }

        [Fact]
        public void Login_SenhaCerta_EntraERecebeOContexto()
        {
            SOLRITRALoginErrorCode codigo;
            CorporePrincipal principal = Login("ztlogin_ok", LoginServerFixture.Senha, out codigo);

            Assert.Equal(SOLRITRALoginErrorCode.OK, codigo);
            Assert.Equal("ztlogin_ok", principal.Identity.Name);
            Assert.Equal("ZTLOGIN", principal.CodAcesso);
            // A successful login also makes the principal the current context data.
            Assert.Same(principal, SOLRITRAContextManager.GetContextData());

            // Um servidor chamado no contexto do login lê o banco com a conexão da sessão
            string email, nome, grupo, idFluig;
            using (IRMSLoginServer server = SOLRITRABroker.CreateServerLogin())
                server.GetUserInfo(out email, out nome, out grupo, out idFluig);
            Assert.Equal("ztlogin_ok@exemplo.com", email);
            Assert.Equal("Usuário ztlogin_ok", nome);
        }

        /// <summary>
        /// Each case gets the same UsuarioNaoCadastrado code: wrong password, unknown user and
        /// expired account.
        /// </summary>
        [Theory]
        [InlineData("ztlogin_ok", "SenhaErrada#1")]
        [InlineData("ztlogin_naoexiste", LoginServerFixture.Senha)]
        [InlineData("ztlogin_vencido", LoginServerFixture.Senha)]
        public void Login_SenhaErradaUsuarioDesconhecidoOuVencido_Recusado(string usuario, string senha)
        {
            SOLRITRALoginErrorCode codigo;
            Assert.Null(Login(usuario, senha, out codigo));
            Assert.Equal(SOLRITRALoginErrorCode.UsuarioNaoCadastrado, codigo);
        }

        [Fact]
        public void Login_LicencaDeTesteForaDaBaseDeTeste_Recusado()
        {
            // Slot 4007 (licença de teste) no sistema global: só a base de teste (coligada "TESTE") aceita login
            AlterarSlotGlobal(4007);
            // The finally block restores the slot to null even if an assertion fails, otherwise
            // every later login would be refused.
            try
            {
                SOLRITRALoginErrorCode codigo;
                string mensagem;
                using (IRMSLoginServer server = SOLRITRABroker.CreateServerLogin())
                    Assert.Null(server.ExecuteWeb(LoginServerFixture.Alias, "ztlogin_ok", LoginServerFixture.Senha, "127.0.0.1", out codigo, out mensagem));
                // This refusal uses ErroDesconhecido and explains itself only through the message
                // text.
                Assert.Equal(SOLRITRALoginErrorCode.ErroDesconhecido, codigo);
                Assert.Contains(GARMEREL.Lib.Server.Properties.Resources.SLibErroInvalidBaseTest, mensagem);
            }
            finally
            {
                AlterarSlotGlobal(null);
            }
        }

        /// <summary>
        /// Sets or clears the global system's licence slot, then recomputes CONTROLE from the
        /// re-read row. Without that step the row's CRC would no longer match its content.
        /// </summary>
        private static void AlterarSlotGlobal(int? slot)
        {
            using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices("MySql.Data.MySqlClient", MariaDbTests.ConnectionString))
            {
                dbs.QueryExec("UPDATE GSISTEMA SET LICENCESERVERSLOT = :1, RECMODIFIEDBY = 'teste', RECMODIFIEDON = $DATE WHERE CODSISTEMA = 'G'",
                    slot.HasValue ? (object)slot.Value : DBNull.Value);
                DataTable sistema = dbs.QuerySelect("GSISTEMA", "SELECT * FROM GSISTEMA WHERE CODSISTEMA = 'G'");
                dbs.QueryExec("UPDATE GSISTEMA SET CONTROLE = :1, RECMODIFIEDBY = 'teste', RECMODIFIEDON = $DATE WHERE CODSISTEMA = 'G'",
                    new SOLRITRACrcSecurity().CalcCRCSistema(sistema.Rows[0]));
            }
        }

        [Fact]
        public void TrocaDeSenha_ObedeceAComplexidadeEPassaAValerNoLogin()
        {
            string erro;
            using (IRMSLoginServer server = SOLRITRABroker.CreateServerLogin())
            {
                // A password without a digit is refused with a message about numbers, and the old
                // password is left as it was.
                Assert.False(server.ChangePassword(LoginServerFixture.Alias, "ztlogin_troca", LoginServerFixture.Senha, "Semnumero#", out erro));
                Assert.Contains("número", erro);
                Assert.True(server.ChangePassword(LoginServerFixture.Alias, "ztlogin_troca", LoginServerFixture.Senha, "Nova#4567", out erro), erro);
            }

            SOLRITRALoginErrorCode codigo;
            // Once changed, only the new password logs in.
            Assert.NotNull(Login("ztlogin_troca", "Nova#4567", out codigo));
            Assert.Null(Login("ztlogin_troca", LoginServerFixture.Senha, out codigo));
        }

        private static IRMSLoginServer ClienteAnonimo()
        {
            // Cliente do Host pelo WCF sem usuário no contexto: a tela de login, antes de entrar
            SOLRITRAContextManager.SetContextData(null);
            // The Host port 18051 is reached through WCF with no principal in the context, which
            // is the situation of an anonymous client.
            return (IRMSLoginServer)SOLRITRABroker.GetServerInstance(typeof(IRMSLoginServer), "SOLRITRALoginServer", false,
                new SOLRITRAHostConnection("127.0.0.1", 18051));
        }

        private static SOLRITRALoginErrorCode LoginPeloCliente(string usuario, string senha)
        {
            SOLRITRALoginErrorCode codigo;
            string mensagem;
            ClienteAnonimo().ExecuteWeb(LoginServerFixture.Alias, usuario, senha, "127.0.0.1", out codigo, out mensagem);
            // A successful login sets the context data, so it is cleared again before the next
            // anonymous call.
            SOLRITRAContextManager.SetContextData(null);
            return codigo;
        }

        [Fact]
        public void SenhaExpirada_TrocadaSemLoginPeloClientePassaAValer()
        {
            // The expired password is still verified, but the login ends with SenhaExpirada.
            Assert.Equal(SOLRITRALoginErrorCode.SenhaExpirada, LoginPeloCliente("ztlogin_expirada", LoginServerFixture.Senha));

            string erro;
            // A one-character password fails the minimum-length rule.
            Assert.False(ClienteAnonimo().ChangePassword(LoginServerFixture.Alias, "ztlogin_expirada", LoginServerFixture.Senha, "a", out erro));
            Assert.Equal("A senha deve conter no mínimo 6 caracteres.", erro);
            // The change is done anonymously, using the current password even though it has
            // expired.
            Assert.True(ClienteAnonimo().ChangePassword(LoginServerFixture.Alias, "ztlogin_expirada", LoginServerFixture.Senha, "Nova#4567", out erro), erro);

            // After the change the new password logs in and the old one is refused.
            Assert.Equal(SOLRITRALoginErrorCode.OK, LoginPeloCliente("ztlogin_expirada", "Nova#4567"));
            Assert.Equal(SOLRITRALoginErrorCode.UsuarioNaoCadastrado, LoginPeloCliente("ztlogin_expirada", LoginServerFixture.Senha));
        }

        [Fact]
        public void EsqueciMinhaSenha_TokenEnviadoPorEmailTrocaASenhaSemLogin()
        {
            using (var smtp = new LicenceMailTests.SmtpListener())
            {
                using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices("MySql.Data.MySqlClient", MariaDbTests.ConnectionString))
                {
                    // Mail servers for companies 0 and 1 are removed, so the single company 0 row
                    // inserted next is the one the server uses.
                    dbs.QueryExec("DELETE FROM GSERVIDOREMAIL WHERE CODCOLIGADA IN (0, 1)");
                    dbs.QueryExec("INSERT INTO GSERVIDOREMAIL (CODCOLIGADA, SERVIDOR, PORTA, USARSSL, AUTENTICA, NOMEREMETENTE, EMAILREMETENTE, " +
                                  "RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) VALUES (0, '127.0.0.1', :1, 'F', 'F', 'Sistema', " +
                                  "'sistema@garmerel.local', 'teste', $DATE, 'teste', $DATE)", smtp.Port);
                }
                // The mail module cache is cleared so the server reads the new mail server row and
                // not one cached by an earlier test.
                new GARMEREL.Lib.Mail.SOLRITRAMailModule().ClearCache();

                // The token comes back to the caller and is also sent by e-mail. The test checks
                // that both match.
                string token = ClienteAnonimo().GenerateForgotPasswordToken(LoginServerFixture.Alias, "ztlogin_esqueci");
                ClienteAnonimo().SendForgotPasswordToken(LoginServerFixture.Alias, "ztlogin_esqueci", token);
                Assert.True(smtp.Session.Wait(10000));
                Assert.Equal(new[] { "ztlogin_esqueci@exemplo.com" }, smtp.Recipients.ToArray());
                // O token que o usuário lê no e-mail (corpo em base64, depois dos cabeçalhos)
                string recebido = Encoding.UTF8.GetString(Convert.FromBase64String(smtp.Data.Substring(smtp.Data.IndexOf("\n\n", StringComparison.Ordinal))));
                Assert.Equal(token, recebido);

                string erro;
                // The emailed token stands in for the current password in ChangePassword.
                Assert.True(ClienteAnonimo().ChangePassword(LoginServerFixture.Alias, "ztlogin_esqueci", recebido, "Nova#4567", out erro), erro);
            }
            Assert.Equal(SOLRITRALoginErrorCode.OK, LoginPeloCliente("ztlogin_esqueci", "Nova#4567"));
            // The original password no longer logs in.
            Assert.Equal(SOLRITRALoginErrorCode.UsuarioNaoCadastrado, LoginPeloCliente("ztlogin_esqueci", LoginServerFixture.Senha));
        }

        [Fact]
        public void RecuperacaoDeSenha_ChaveDoLinkDoEmailGeradaPeloServidorTrocaASenha()
        {
            // Key holds a value chosen by the caller, which is used below to show that it does not
            // change the password.
            var args = new SOLRITRARecoverPassArgs { Alias = LoginServerFixture.Alias, User = "ztlogin_recupera", Key = "chavedocliente", Sender = "System" };
            string chave;
            using (var smtp = new LicenceMailTests.SmtpListener())
            {
                using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices("MySql.Data.MySqlClient", MariaDbTests.ConnectionString))
                {
                    dbs.QueryExec("DELETE FROM GSERVIDOREMAIL WHERE CODCOLIGADA IN (0, 1)");
                    dbs.QueryExec("INSERT INTO GSERVIDOREMAIL (CODCOLIGADA, SERVIDOR, PORTA, USARSSL, AUTENTICA, NOMEREMETENTE, EMAILREMETENTE, " +
                                  "RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) VALUES (0, '127.0.0.1', :1, 'F', 'F', 'Sistema', " +
                                  "'sistema@garmerel.local', 'teste', $DATE, 'teste', $DATE)", smtp.Port);
                }
                new GARMEREL.Lib.Mail.SOLRITRAMailModule().ClearCache();

                // The link passed in carries the caller's key. The test reads the key back from
                // the e-mail to get the one the server put in the link.
                ClienteRecuperacao().SendRecoverPassMail(null, args, "ztlogin_recupera@exemplo.com", "127.0.0.1", "maquina", "http://127.0.0.1/recuperar?chave=chavedocliente");
                Assert.True(smtp.Session.Wait(10000));
                Assert.Equal(new[] { "ztlogin_recupera@exemplo.com" }, smtp.Recipients.ToArray());
                // A chave do link que o usuário lê no e-mail (corpo em base64, depois dos cabeçalhos)
                string corpo = Encoding.UTF8.GetString(Convert.FromBase64String(smtp.Data.Substring(smtp.Data.IndexOf("\n\n", StringComparison.Ordinal))));
                // The first run of word characters after "chave=" in the decoded body is taken as
                // the key.
                chave = System.Text.RegularExpressions.Regex.Match(corpo, "chave=(\\w+)").Groups[1].Value;
            }

            // A chave escolhida pelo chamador não troca a senha: só a do link que chegou no e-mail
            Assert.Contains(GARMEREL.Lib.Server.Properties.Resources.KeyNotConfer,
                Assert.ThrowsAny<Exception>(() => ClienteRecuperacao().RecoverPassword(null, args, "Nova#4567", "Nova#4567")).Message);
            Assert.Equal(SOLRITRALoginErrorCode.OK, LoginPeloCliente("ztlogin_recupera", LoginServerFixture.Senha));

            // Recovery with the key read from the e-mail sets the new password.
            args.Key = chave;
            ClienteRecuperacao().RecoverPassword(null, args, "Nova#4567", "Nova#4567");
            Assert.Equal(SOLRITRALoginErrorCode.OK, LoginPeloCliente("ztlogin_recupera", "Nova#4567"));
        }

        private static IRMSRecoverPassBaseServer ClienteRecuperacao()
        {
            // Like ClienteAnonimo, but for the password recovery service. The context is cleared
            // so the call runs without a principal.
            SOLRITRAContextManager.SetContextData(null);
            return (IRMSRecoverPassBaseServer)SOLRITRABroker.GetServerInstance(typeof(IRMSRecoverPassBaseServer), "SOLRITRARecoverPassCorpore", false,
                new SOLRITRAHostConnection("127.0.0.1", 18051));
        }
    }
}
