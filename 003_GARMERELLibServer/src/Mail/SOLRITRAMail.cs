/*
 * Builds and sends SMTP mail through System.Net.Mail, using settings fixed at construction. Every
 * Send overload normalises its arguments and ends in the twelve-parameter Send. That method calls
 * BuildMessage and then CreateClient, and sends either synchronously or, when _assync is set, in
 * the background. Address strings are split on ';' or ',' and de-duplicated case-insensitively,
 * and attachments travel as a name-to-bytes dictionary. An alternate view is copied for each
 * message, so disposing the message leaves the caller's view untouched. SetTimeout and the public
 * credential and _assync fields are read at send time, so they must be set before Send is called.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;

namespace GARMEREL.Lib.Mail
{
    /// <summary>
    /// Envia e-mails por SMTP (System.Net.Mail) ao servidor dos parâmetros de e-mail.
    /// </summary>
    public class SOLRITRAMail
    {
        #region Campos

        private readonly bool _auth;
        private readonly bool _useMailUserAsSender;
        private readonly string _server;
        private readonly string _domain;
        private readonly int _port;
        private readonly bool _ssl;
        /// <summary>
        /// Zero, the default, leaves the SmtpClient timeout unchanged; CreateClient only applies a
        /// positive value.
        /// </summary>
        private int _timeout;

        /// <summary> Usuário da autenticação SMTP. </summary>
        public string _userName;

        /// <summary> Senha da autenticação SMTP. </summary>
        public string _password;

        /// <summary> Envia sem aguardar a resposta do servidor SMTP. </summary>
        public bool _assync;

        #endregion

        #region Construtores

        /// <param name="auth">O servidor SMTP exige autenticação.</param>
        /// <param name="useMailUserAsSender">O remetente é o usuário da autenticação (o remetente informado vai em Responder a).</param>
        /// <param name="server">Endereço do servidor SMTP.</param>
        /// <param name="user">Usuário da autenticação.</param>
        /// <param name="pass">Senha da autenticação.</param>
        /// <param name="domain">Domínio da autenticação.</param>
        /// <param name="port">Porta do servidor SMTP (0 = 25).</param>
        /// <param name="ssl">Usa SSL/TLS.</param>
        public SOLRITRAMail(bool auth, bool useMailUserAsSender, string server, string user, string pass, string domain, int port, bool ssl)
        {
            _auth = auth;
            _useMailUserAsSender = useMailUserAsSender;
            _server = server;
            _userName = user;
            _password = pass;
            _domain = domain;
            // A non-positive port falls back to 25, so 0 or -1 gives 25, while 587 stays 587.
            _port = port > 0 ? port : 25;
            _ssl = ssl;
        }

        #endregion

        #region Configuração

        /// <summary> Tempo limite do envio em milissegundos; zero ou negativo mantém o padrão do SmtpClient. </summary>
        public void SetTimeout(int timeout)
        {
            _timeout = timeout;
        }

        #endregion

        #region Envio

        public void Send(string senderName, string senderAddr, string to, string subject, string body, bool html)
        {
            // The null is cast so that overload resolution picks the dictionary overload rather
            // than the StringCollection one, which would otherwise be ambiguous.
            Send(senderName, senderAddr, to, string.Empty, string.Empty, subject, body, (Dictionary<string, byte[]>)null, html);
        }

        public void Send(string senderName, string senderAddr, string to, string cc, string bcc,
                         string subject, string body, StringCollection attachs, bool html)
        {
            // Each address string is split into a list first, so "a; b" becomes two recipients;
            // only then are the attachment file paths read.
            Send(senderName, senderAddr, SplitAddresses(to), SplitAddresses(cc), SplitAddresses(bcc), subject, body, attachs, html);
        }

        public void Send(string senderName, string senderAddr, string to, string cc, string bcc,
                         string subject, string body, byte[] fileBytes, string attachName, bool html)
        {
            var attachments = new Dictionary<string, byte[]>();
            // A null attachName gives an empty dictionary and fileBytes is ignored. A name with
            // null bytes is kept here, but BuildMessage drops it because it skips null values.
            if (attachName != null)
                attachments.Add(attachName, fileBytes);
            Send(senderName, senderAddr, to, cc, bcc, subject, body, attachments, html);
        }

        public void Send(string senderName, string senderAddr, string to, string cc, string bcc,
                         string subject, string body, Dictionary<string, byte[]> attachments, bool html)
        {
            Send(senderName, senderAddr, SplitAddresses(to), SplitAddresses(cc), SplitAddresses(bcc), subject, body, attachments, html);
        }

        public void Send(string senderName, string senderAddr, List<string> to, List<string> cc, List<string> bcc,
                         string subject, string body, Dictionary<string, byte[]> attachments, bool html)
        {
            Send(senderName, senderAddr, to, cc, bcc, subject, body, attachments, null, html, DeliveryNotificationOptions.None, false);
        }

        /// <summary> Anexos lidos de arquivos (caminhos). </summary>
        public void Send(string senderName, string senderAddr, List<string> to, List<string> cc, List<string> bcc,
                         string subject, string body, StringCollection attachs, bool html)
        {
            var attachments = new Dictionary<string, byte[]>();
            if (attachs != null)
            {
                foreach (string path in attachs)
                {
                    // Blank paths are skipped. The full path is the key, so a repeated path
                    // overwrites the same entry. A missing or unreadable file makes
                    // File.ReadAllBytes throw before anything is sent.
                    if (!string.IsNullOrWhiteSpace(path))
                        attachments[path] = File.ReadAllBytes(path);
                }
            }
            Send(senderName, senderAddr, to, cc, bcc, subject, body, attachments, html);
        }

        /// <summary>
        /// Monta e envia o e-mail.
        /// </summary>
        /// <param name="alternateView">Corpo HTML com os recursos embutidos (imagens inline); quando informado, é o corpo enviado.</param>
        public void Send(string senderName, string senderAddr, List<string> to, List<string> cc, List<string> bcc,
                         string subject, string body, Dictionary<string, byte[]> attachments, AlternateView alternateView,
                         bool html, DeliveryNotificationOptions deliveryNotificationOptions, bool returnReceipt)
        {
            // The message is built before the client, so a missing recipient or a malformed sender
            // throws without an SmtpClient being created.
            var message = BuildMessage(senderName, senderAddr, to, cc, bcc, subject, body, attachments, alternateView,
                                       html, deliveryNotificationOptions, returnReceipt);
            var client = CreateClient();

            if (_assync)
            {
                // o envio segue em segundo plano; a mensagem e o cliente são descartados ao final
                client.SendCompleted += (s, e) => { message.Dispose(); client.Dispose(); };
                // The method returns before delivery, so SMTP failures do not come back as
                // exceptions from this call; they arrive in the SendCompleted event arguments
                // instead.
                client.SendAsync(message, null);
                return;
            }

            // On the synchronous path, both objects are disposed when Send returns or throws,
            // which also disposes the attachment and view streams.
            using (message)
            using (client)
                client.Send(message);
        }

        #endregion

        #region Auxiliares

        private MailMessage BuildMessage(string senderName, string senderAddr, List<string> to, List<string> cc, List<string> bcc,
                                         string subject, string body, Dictionary<string, byte[]> attachments, AlternateView alternateView,
                                         bool html, DeliveryNotificationOptions deliveryNotificationOptions, bool returnReceipt)
        {
            // The three lists are combined only to check that at least one recipient exists. For
            // example, an empty to with a non-blank cc passes, but all three null or blank throws.
            var recipients = Clean(to).Concat(Clean(cc)).Concat(Clean(bcc));
            if (!recipients.Any())
                throw new SOLRITRAApplicationException("Nenhum destinatário informado para o envio do e-mail.");

            var message = new MailMessage();
            // MailAddress parses senderAddr here, so an empty or malformed sender throws even when
            // the authenticated user is about to become From.
            var sender = new MailAddress(senderAddr, senderName ?? string.Empty);

            // Substitution needs both the flag and a user name containing '@'; otherwise the given
            // sender stays From. When it applies, From is the user name shown under the sender's
            // display name, and replies go to the given sender.
            if (_useMailUserAsSender && !string.IsNullOrWhiteSpace(_userName) && _userName.Contains("@"))
            {
                // o servidor só aceita o usuário autenticado como remetente
                message.From = new MailAddress(_userName, senderName ?? string.Empty);
                message.ReplyToList.Add(sender);
            }
            else
                message.From = sender;

            // Clean runs on each list separately, so duplicates are removed within a list but not
            // across lists; the same address in To and Cc is added to both.
            foreach (var address in Clean(to)) message.To.Add(address);
            foreach (var address in Clean(cc)) message.CC.Add(address);
            foreach (var address in Clean(bcc)) message.Bcc.Add(address);

            message.Subject = subject ?? string.Empty;
            message.SubjectEncoding = Encoding.UTF8;
            message.Body = body ?? string.Empty;
            message.BodyEncoding = Encoding.UTF8;
            message.IsBodyHtml = html;

            // Only a copy is attached, which leaves the caller's view and its streams open for
            // reuse in later messages.
            if (alternateView != null)
                message.AlternateViews.Add(CopyView(alternateView));

            if (attachments != null)
            {
                // Entries with null bytes are skipped, and a path key is reduced to its file name
                // for the attachment name. The MemoryStreams belong to the message and are closed
                // when it is disposed.
                foreach (var attachment in attachments.Where(a => a.Value != null))
                    message.Attachments.Add(new Attachment(new MemoryStream(attachment.Value), Path.GetFileName(attachment.Key)));
            }

            message.DeliveryNotificationOptions = deliveryNotificationOptions;
            // The read-receipt header points to From, which is the authenticated user whenever the
            // substitution above applied.
            if (returnReceipt)
                message.Headers.Add("Disposition-Notification-To", message.From.Address);

            return message;
        }

        /// <summary> Cópia da visão (com os recursos), para que cada mensagem descarte a sua. </summary>
        private static AlternateView CopyView(AlternateView view)
        {
            // The content and every linked resource are copied into new MemoryStreams, and each
            // ContentId is kept so that cid references in the HTML still resolve.
            var copy = new AlternateView(Copy(view.ContentStream), view.ContentType);
            copy.TransferEncoding = view.TransferEncoding;
            foreach (var resource in view.LinkedResources)
            {
                var linked = new LinkedResource(Copy(resource.ContentStream), resource.ContentType) { ContentId = resource.ContentId };
                copy.LinkedResources.Add(linked);
            }
            return copy;
        }

        private static Stream Copy(Stream stream)
        {
            var copy = new MemoryStream();
            // Seekable sources are rewound before and after copying so the original can be read
            // again. A non-seekable source is copied from its current position and left at its
            // end.
            if (stream.CanSeek)
                stream.Position = 0;
            stream.CopyTo(copy);
            if (stream.CanSeek)
                stream.Position = 0;
            // The copy is rewound so the message reads it from the start.
            copy.Position = 0;
            return copy;
        }

        private SmtpClient CreateClient()
        {
            var client = new SmtpClient(_server, _port)
            {
                EnableSsl = _ssl,
                DeliveryMethod = SmtpDeliveryMethod.Network
            };

            if (_timeout > 0)
                client.Timeout = _timeout;

            if (_auth)
            {
                client.UseDefaultCredentials = false;
                // The domain is passed only when it is non-empty; otherwise the credential holds
                // just the user and password.
                client.Credentials = string.IsNullOrEmpty(_domain)
                    ? new NetworkCredential(_userName, _password)
                    : new NetworkCredential(_userName, _password, _domain);
            }

            return client;
        }

        private static IEnumerable<string> Clean(IEnumerable<string> addresses)
        {
            // A null sequence counts as empty. Each element is split again, so a list element
            // holding "a;b" yields two addresses, and duplicates that differ only by case collapse
            // to the first one.
            return (addresses ?? Enumerable.Empty<string>())
                .SelectMany(SplitAddresses)
                .Distinct(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary> Endereços separados por ';' ou ','. </summary>
        private static List<string> SplitAddresses(string addresses)
        {
            // Pieces are trimmed and empty ones dropped, so " a ; ,b, " gives ["a", "b"]; null or
            // empty input gives an empty list.
            return (addresses ?? string.Empty)
                .Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(a => a.Trim())
                .Where(a => a.Length > 0)
                .ToList();
        }

        #endregion
    }
}
