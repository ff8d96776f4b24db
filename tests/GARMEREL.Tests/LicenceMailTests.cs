/*
 * Tests for licence checks and for sending e-mail. The licence tests call a License Server client
 * on this machine and expect refusals: error codes and messages for licence requests, a total of
 * zero, and exceptions for calls that would return a balance or dates. They also check how
 * SOLRITRALicenseConsumeRule turns a refusal into an exception, how it skips the request when the
 * licence is ignorable, and when a child action inherits its parent's licence. The mail tests run
 * SOLRITRAMail against SmtpListener, which accepts one SMTP session over TCP and records the
 * envelope recipients and the DATA text for assertions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GARMEREL.Lib;
using GARMEREL.Lib.LicenceServer;
using GARMEREL.Lib.Mail;
using Newtonsoft.Json;
using VALRELIN.Licence.LSCloud;
using Xunit;
using LibResources = GARMEREL.Lib.Properties.Resources;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Licença (o stand-in do License Server sempre recusa; as regras de consumo continuam valendo) e e-mail (SMTP real
    /// para um servidor SMTP mínimo em 127.0.0.1).
    /// </summary>
    public class LicenceMailTests
    {
        #region Licença

        /// <summary>
        /// Builds a client aimed at a License Server on this machine. Each test disposes it in a
        /// using block.
        /// </summary>
        private static LSCloudClientSocket LocalLicenceServer()
        {
            return new LSCloudClientSocket("127.0.0.1", 5555, "127.0.0.1", 8051, 1, 1, "mestre", null);
        }

        [Fact]
        public void LicenceServer_PedidoDeLicencaERecusadoComErroLS000()
        {
            using (var client = LocalLicenceServer())
            {
                // The answer is JSON text and not an object, so it is deserialized into LSResponse
                // before its fields are checked.
                string json = client.LSGetLicense(new LSRequest { moduleId = "507", userId = "mestre", routine = "Teste" });
                var response = JsonConvert.DeserializeObject<LSResponse>(json);

                Assert.False(response.sucessful);
                // A refusal is marked both by sucessful being false and by a negative error code,
                // and the Portuguese description carries the code text.
                Assert.True(response.error.errorCode < 0);
                Assert.Contains("LS000", response.error.description.pt);
            }
        }

        [Fact]
        public void LicenceServer_NenhumaOperacaoConcedeLicencaOuSaldo()
        {
            using (var client = LocalLicenceServer())
            {
                Assert.True(client.LSGetVersion() < 0);          // versão: erro -> SOLRITRALicenseServerConnectionException no servidor
                Assert.True(client.LSRenewLicense() <= 0);       // renovação não confirmada
                Assert.Equal(0, client.LSGetTotal(507));         // nenhuma licença contratada
                // ValidateOnDemand compara recordCount >= saldo: o saldo não pode vir, a chamada falha
                Assert.Throws<LSCloudClientSocketException>(() => client.LSGetOnDemand(new LSOnDemandRequest { moduleId = "507", required = 1 }));
                Assert.Throws<LSCloudClientSocketException>(() => client.LSGetContractDate());
                Assert.Throws<LSCloudClientSocketException>(() => client.LSGetInfo(new LSGetInfoRequest { method = "getInfo", information = "fullDeterminado" }));

                // The CSRT call returns an error object and no value, not an exception.
                var csrt = JsonConvert.DeserializeObject<LSgetCSRTResponse>(client.LSGetCSRT("RJ"));
                Assert.NotNull(csrt.error);
                Assert.Null(csrt.csrt);

                // SetInfo is refused the same way as GetLicense, but with its own code in the
                // description.
                var setInfo = JsonConvert.DeserializeObject<LSResponse>(client.LSSetInfo(new LSSetInfoLS001Request { User = new User { id = "mestre" } }));
                Assert.False(setInfo.sucessful);
                Assert.Contains("LS001", setInfo.error.description.pt);
            }
        }

        [Fact]
        public void LicenceServer_EnderecoForaDestaMaquinaNaoEContatado()
        {
            // An address outside this machine gives an LSCloudClientSocketException instead of a
            // connection attempt.
            using (var client = new LSCloudClientSocket("203.0.113.10", 5555, "127.0.0.1", 8051, 1, 1, "mestre", null))
            {
                Assert.Throws<LSCloudClientSocketException>(() => client.LSGetLicense(new LSRequest { moduleId = "507" }));
                Assert.Throws<LSCloudClientSocketException>(() => client.LSGetVersion());
            }
        }

        [Fact]
        public void ConsumeRule_LicencaRecusadaLancaErroComCodigoEMensagemDoLicenseServer()
        {
            using (var client = LocalLicenceServer())
            {
                // A real refusal from the server feeds the delegate below, so the rule is tested
                // with an error code and text exactly as the server returns them.
                var refused = JsonConvert.DeserializeObject<LSResponse>(client.LSGetLicense(new LSRequest { moduleId = "7005" }));
                var args = new SOLRITRAConsumeOrIgnoreLicenseArgs
                {
                    Coligada = 1,
                    Usuario = "mestre",
                    SlotConsumeLicense = 7005,
                    SlotSetInfo = 7005,
                    ActionName = "HealthCheck",
                    // como o SOLRITRALicenseServerCloud.GetLicense devolve a recusa do License Server
                    GetLicenseFunction = (c, u, s, a) => new SOLRITRALicenseInfo(new SOLRITRALicenseError(refused.error.errorCode, refused.error.description.pt)),
                    GetIgnorableLicenseFunction = (c, u, s, a) => throw new InvalidOperationException("não deveria ignorar a licença")
                };

                var ex = Assert.Throws<SOLRITRALicenseServerConnectionException>(() => new SOLRITRALicenseConsumeRule().ConsumeOrIgnoreLicense(args));

                // The numeric error code reaches the exception as its string form.
                Assert.Equal(refused.error.errorCode.ToString(), ex.ErrorCode);
                // The message is the resource template filled with the slot, the error code and
                // the description, in that order.
                Assert.Equal(string.Format(LibResources.LSGetLicenseError, 7005, refused.error.errorCode, refused.error.description.pt), ex.Message);
            }
        }

        [Fact]
        public void ConsumeRule_SlotQueNaoConsomeLicencaSegueSemPedirLicenca()
        {
            // Flag set by GetLicenseFunction, so the test can prove that function is never called.
            bool asked = false;
            var args = new SOLRITRAConsumeOrIgnoreLicenseArgs
            {
                IgnoreLicense = true,
                Coligada = 1,
                Usuario = "mestre",
                SlotSetInfo = 7005,
                ActionName = "HealthCheck",
                GetLicenseFunction = (c, u, s, a) => { asked = true; return new SOLRITRALicenseInfo(new SOLRITRALicenseError(-1, "sem licença")); },
                GetIgnorableLicenseFunction = (c, u, s, a) => new SOLRITRAIgnorableLicenseInfo { Slot = s, Routine = a, User = u, CodColigada = c }
            };

            var info = new SOLRITRALicenseConsumeRule().ConsumeOrIgnoreLicense(args);

            Assert.False(asked);
            Assert.False(info.HasError());
            // The returned slot is the one received by the ignorable-licence delegate, taken from
            // SlotSetInfo.
            Assert.Equal(7005, info.Slot);
        }

        /// <summary>
        /// Minimal action whose Module is chosen per instance. DoExecute is empty because the tests
        /// only build the execution context and never run the action.
        /// </summary>
        private class AcaoTeste : SOLRITRAAction
        {
            private readonly string _module;
            public AcaoTeste(string module) { _module = module; }
            public override string Module => _module;
            protected override void DoExecute(object[] parameters) { }
        }

        [Fact]
        public void AcaoFilha_SoDispensaLicencaDentroDoMesmoSistemaDaAcaoQueAAbriu()
        {
            var service = new SOLRITRANeedLicenceByActionChildService();
            // Each check wraps the action in a new execution context, so Parent is the only link
            // between the actions.
            Func<SOLRITRAAction, NeedConsumeLicenseResult> check = action =>
                service.NeedConsumeLicense(new NeedConsumeLicenseParams { ExecutionContextAction = SOLRITRAExecutionContextActionFactory.Create(action) });

            var raiz = new AcaoTeste(CodSistema.Fin);
            // An action without a parent always needs a licence.
            Assert.True(check(raiz).NeedConsumeLicence);

            var filhaMesmoSistema = new AcaoTeste(CodSistema.Fin) { Parent = raiz };
            var r = check(filhaMesmoSistema);
            Assert.False(r.NeedConsumeLicence);
            // The child under the same system reuses the parent's licence and reports that system
            // as the module to pass to SetInfo.
            Assert.Equal(CodSistema.Fin, r.ModuleSetInfo);

            var filhaOutroSistema = new AcaoTeste(CodSistema.Fop) { Parent = raiz };
            // A child under a different system needs its own licence even though it has a parent.
            Assert.True(check(filhaOutroSistema).NeedConsumeLicence);
        }

        #endregion

        #region E-mail

        /// <summary> Servidor SMTP mínimo em 127.0.0.1 que guarda o que recebe. </summary>
        internal sealed class SmtpListener : IDisposable
        {
            /// <summary>
            /// Port 0 lets the operating system choose a free port. Port reads the port actually
            /// bound, so tests can run in parallel without clashes.
            /// </summary>
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            public readonly List<string> Recipients = new List<string>();
            public string Data;
            public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;
            /// <summary>
            /// Completes when the single SMTP session ends, after QUIT or when the client closes
            /// the connection.
            /// </summary>
            public Task Session { get; }

            public SmtpListener()
            {
                _listener.Start();
                // Listening starts before Serve is queued, so a client that connects right after
                // construction is not refused.
                Session = Task.Run(() => Serve());
            }

            private void Serve()
            {
                // Only one client is accepted, so each instance serves exactly one mail. A second
                // send would wait for an accept that never comes.
                using (var tcp = _listener.AcceptTcpClient())
                using (var stream = tcp.GetStream())
                using (var reader = new StreamReader(stream, Encoding.ASCII))
                using (var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
                {
                    // The 220 greeting must come first, or the client waits before sending EHLO.
                    writer.WriteLine("220 localhost SMTP");
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        var cmd = line.ToUpperInvariant();
                        // Commands are matched on an upper-case copy, but the recipient is cut
                        // from the original line so its case is kept.
                        if (cmd.StartsWith("EHLO") || cmd.StartsWith("HELO")) writer.WriteLine("250 localhost");
                        else if (cmd.StartsWith("MAIL FROM")) writer.WriteLine("250 OK");
                        else if (cmd.StartsWith("RCPT TO")) { Recipients.Add(line.Substring(8).Trim().Trim('<', '>')); writer.WriteLine("250 OK"); }
                        else if (cmd == "DATA")
                        {
                            writer.WriteLine("354 fim com <CRLF>.<CRLF>");
                            var data = new StringBuilder();
                            // DATA lines are collected up to the lone dot that ends the message.
                            // Lines are stored as received, with no dot-unstuffing.
                            while ((line = reader.ReadLine()) != null && line != ".")
                                data.AppendLine(line);
                            Data = data.ToString();
                            writer.WriteLine("250 OK");
                        }
                        else if (cmd == "QUIT") { writer.WriteLine("221 tchau"); break; }
                        else writer.WriteLine("250 OK");
                    }
                }
            }

            /// <summary>
            /// Stopping the listener ends a pending AcceptTcpClient with an exception inside
            /// Session. A test that never connects does not leave Serve blocked.
            /// </summary>
            public void Dispose() { _listener.Stop(); }
        }

        [Fact]
        public void Mail_ComImagemInlineEAnexoChegaAoServidorSmtp()
        {
            using (var smtp = new SmtpListener())
            {
                // The mailer is pointed at the listener's port on this machine.
                var mailer = new SOLRITRAMail(false, false, "127.0.0.1", null, null, null, smtp.Port, false);
                // The timeout applies to the SMTP exchange, so a stuck session fails the test
                // instead of hanging it.
                mailer.SetTimeout(10000);

                // como o SOLRITRAMailServer monta o corpo HTML com a imagem embutida
                string body = "<html><body><p>Relatório</p><img src=\"cid:img1\" /></body></html>";
                var view = AlternateView.CreateAlternateViewFromString(body, Encoding.UTF8, "text/html");
                // The ContentId matches the cid reference in the HTML body, which makes this an
                // inline image and not an attachment.
                view.LinkedResources.Add(new LinkedResource(new MemoryStream(new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3 }), "image/jpeg") { ContentId = "img1" });
                var attachments = new Dictionary<string, byte[]> { { "relatorio.txt", Encoding.UTF8.GetBytes("conteúdo do anexo") } };

                // The three lists are To, Cc and Bcc. All of them must reach the server as RCPT
                // commands.
                mailer.Send("Sistema", "sistema@garmerel.local",
                    new List<string> { "ana@garmerel.local" }, new List<string> { "bia@garmerel.local" }, new List<string> { "caio@garmerel.local" },
                    "Aviso de teste", body, attachments, view, true, DeliveryNotificationOptions.None, false);

                // The session is waited on before Recipients and Data are read, because Serve
                // fills them on another thread.
                Assert.True(smtp.Session.Wait(10000));
                // Recipients are sorted before comparing because the order of the RCPT commands is
                // not part of the contract.
                Assert.Equal(new[] { "ana@garmerel.local", "bia@garmerel.local", "caio@garmerel.local" }, smtp.Recipients.OrderBy(r => r).ToArray());
                Assert.Contains("Aviso de teste", smtp.Data);
                Assert.Contains("sistema@garmerel.local", smtp.Data);
                Assert.Contains("ana@garmerel.local", smtp.Data);
                Assert.DoesNotContain("caio@garmerel.local", smtp.Data);     // cópia oculta não vai no cabeçalho
                // multipart/mixed is present because the message carries an attachment next to the
                // HTML view.
                Assert.Contains("multipart/mixed", smtp.Data);
                Assert.Contains("text/html", smtp.Data);
                Assert.Contains("image/jpeg", smtp.Data);
                Assert.Contains("img1", smtp.Data);                           // Content-ID da imagem inline
                Assert.Contains("relatorio.txt", smtp.Data);
            }
        }

        [Fact]
        public void Mail_SemDestinatarioERecusadoSemContatarOServidor()
        {
            using (var smtp = new SmtpListener())
            {
                var mailer = new SOLRITRAMail(false, false, "127.0.0.1", null, null, null, smtp.Port, false);

                // The recipient text " ; " splits into blanks only, so there is no address and
                // Send throws before opening a connection.
                Assert.Throws<SOLRITRAApplicationException>(() =>
                    mailer.Send("Sistema", "sistema@garmerel.local", " ; ", "", "", "Sem destino", "corpo", (Dictionary<string, byte[]>)null, false));

                // The session does not end within 500 ms because no client ever connected. Null
                // Data confirms no DATA was sent.
                Assert.False(smtp.Session.Wait(500));
                Assert.Null(smtp.Data);
            }
        }

        #endregion
    }
}
