/*
 * Sends e-mail and records each sent message through a mail module that is created on first use,
 * and looks up the sender names and addresses configured for the user, the company and the system.
 * Each send path runs in the same order: initialise the server, resolve the sender unless it is
 * supplied directly, get a mailer for the company code, send, then copy the attachments into a
 * name-to-bytes dictionary and log. Logging runs only after the send returns. For HTML bodies, the
 * parameter-object Send empties script elements and finds inline base64 images and local image
 * files by splitting the HTML on double quotes. It then swaps their src values for cid: references
 * and embeds them as linked resources of an HTML alternate view. The obsolete overloads repeat the
 * send-then-log sequence with loose arguments, and one of them builds its own mailer from explicit
 * SMTP settings and a decrypted password.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.ServiceModel;
using System.Runtime.Serialization;
using System.Web.Services;
using GARMEREL.Lib.Criptografia;
using GARMEREL.Lib.Mail;
using GARMEREL.Lib.SmartX.Intf;
using GARMEREL.Lib.Data;
using System.Net.Mail;
using System.Net;
using System.IO;
using System.Drawing.Imaging;

using HtmlAgilityPack;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Mail server exposed through IRMSMailServer. The module it delegates to is created on first
    /// use and reused for the life of the instance, and most public methods call InitServer before
    /// they use it.
    /// </summary>
    [SOLRITRAServerInfo("", "")]
    [Serializable]
    [DataContract(Namespace = "http://www.vendor.example/")]
    public class SOLRITRAMailServer : SOLRITRAServer, IRMSMailServer
    {
        /// <summary>
        /// Backing field for mailModule; it stays null until the property is first read.
        /// </summary>
        SOLRITRAMailModule _mailModule;

        /// <summary>
        /// Creates the module through CreateModule the first time it is read and returns that same
        /// instance on every later read.
        /// </summary>
        SOLRITRAMailModule mailModule
        {
            get
            {
                if (_mailModule == null)
                    _mailModule = CreateModule<SOLRITRAMailModule>();
                return _mailModule;
            }
        }

        /// <summary>
        /// Initialises the server before clearing the module's cache; the module itself is created
        /// here if nothing has touched it yet.
        /// </summary>
        public void ClearCache()
        {
            InitServer();
            
            mailModule.ClearCache();
        }

        /// <summary>
        /// Passes the company code carried in the parameters, so mailer selection and sender lookup
        /// use the same company.
        /// </summary>
        public void Send( SOLRITRAMailParams mailParams )
        {   
            Send(mailParams, mailParams.CodColigada);         
        }

        /// <summary>
        /// Main send path. It resolves the sender, gets the mailer for mailParams.CodColigada,
        /// applies the optional SMTP credentials, the timeout and the async flag, rewrites an HTML
        /// body, sends, then logs. The codColigada argument reaches only GetSenderValues; the
        /// mailer is always chosen by mailParams.CodColigada. If mailer.Send throws, nothing is
        /// logged.
        /// </summary>
        public void Send( SOLRITRAMailParams mailParams, int codColigada )
        {
            InitServer();

            // Starts from the caller's sender name and address, which survive only for a Custom
            // sender; for any other type GetSenderValues overwrites both through its out
            // parameters.
            string strSenderName = mailParams.Sender.SenderName,
                   strSenderAddr = mailParams.Sender.SenderAddress;
            
            // For a non-Custom sender type, the name and address come from the module, looked up
            // by sender type, company and user, and whatever the caller put in SenderName and
            // SenderAddress is ignored.
            if (mailParams.Sender.SenderType != SOLRITRAMailSender.Custom)
                mailModule.GetSenderValues(mailParams.Sender.SenderType, mailParams.CodColigada, mailParams.CodUsuario,
                    out strSenderName, out strSenderAddr, codColigada);

            // carrega o objeto de envio de email com os usuários do parâmetros
            SOLRITRAMail mailer = mailModule.GetMailer(mailParams.CodColigada);

            // Carrega credencial de autenticação de acordo com os parametros SMTP.
            if ( mailParams.SMTPSettings != null &&
                 !String.IsNullOrEmpty( mailParams.SMTPSettings.Password?.Trim() ) &&
                 !String.IsNullOrEmpty( mailParams.SMTPSettings.Username?.Trim() ) )
            {
                // Credentials replace the mailer's own only when both password and username are
                // non-blank after trimming, and the untrimmed values are stored. For example,
                // Username "smtp" with Password "   " leaves the mailer's credentials unchanged.
                mailer._password = mailParams.SMTPSettings.Password;
                mailer._userName = mailParams.SMTPSettings.Username;
            }

            // The timeout from the parameters is applied on every call; how a zero or negative
            // value behaves is decided inside SetTimeout.
            mailer.SetTimeout(mailParams.Timeout);

            // Only a true Assync changes the mailer; a false value leaves whatever asynchronous
            // setting the mailer already has.
            if (mailParams.Assync)
                mailer._assync = true;

            // Stays null for plain-text bodies, so mailer.Send then gets no alternate view.
            AlternateView alterHTML = null;

            if (mailParams.IsHTMLBody)
            {
                // Scripts are emptied before the image scan, so the scan, the sent body and the
                // logged body all see the cleaned HTML. The result is written back into
                // mailParams.Body, so the caller's parameter object ends up holding the rewritten
                // HTML.
                mailParams.Body = RemoveScriptsFromHtml(mailParams.Body);
                List<object[]> imagens = BuscaImagensNoHTML(mailParams.Body);
                string body = mailParams.Body;
                // BuscaImagensNoHTML always returns a list, so an alternate view is built for
                // every HTML body, even one with no embeddable images. The image src values in
                // body are replaced with cid: references and handed back through ref.
                alterHTML = AdicionaImagensNoCorpo(ref body, imagens);
                mailParams.Body = body;
            }

            // envia o e-mail
            mailer.Send(strSenderName, strSenderAddr, mailParams.To, mailParams.CC, mailParams.BCC,
                                           mailParams.Subject, mailParams.Body, mailParams.Attachments, alterHTML, mailParams.IsHTMLBody, mailParams.DeliveryNotificationOptions, mailParams.ReturnReceipt);

            // Copies the attachments into a new dictionary for the log. Dictionary.Add throws
            // ArgumentException if the source yields the same key twice; that would happen after
            // the message had already gone out, leaving it unlogged.
            Dictionary<string, byte[]> dicAttachs = new Dictionary<string, byte[]>();
            if (mailParams.Attachments != null)
            {
                foreach (KeyValuePair<string, byte[]> content in mailParams.Attachments)
                    dicAttachs.Add(content.Key, content.Value);
            }

            // The logged body is the rewritten one, with cid: references in place of inline image
            // data or file paths.
            mailModule.LogMail(mailParams.CodSistema, strSenderName, strSenderAddr,
                                           mailParams.To, mailParams.CC, mailParams.BCC,
                                           mailParams.Subject, mailParams.Body, dicAttachs, mailParams.IsHTMLBody);
        }       

        /// <summary>
        /// Records a message without sending it. Unlike Send, the sender is taken verbatim from
        /// SenderName and SenderAddress whatever the SenderType is, and the body is logged as
        /// given, without script removal.
        /// </summary>
        public void LogMail(SOLRITRAMailParams mailParams )
        {
            InitServer();

            Dictionary<string, byte[]> dicAttachs = new Dictionary<string, byte[]>();
            if (mailParams.Attachments != null)
            {
                foreach (KeyValuePair<string, byte[]> content in mailParams.Attachments)
                    dicAttachs.Add(content.Key, content.Value);
            }

            mailModule.LogMail(mailParams.CodSistema, mailParams.Sender.SenderName, mailParams.Sender.SenderAddress,
                                           mailParams.To, mailParams.CC, mailParams.BCC,
                                           mailParams.Subject, mailParams.Body, dicAttachs, mailParams.IsHTMLBody);
        }

        /// <summary>
        /// Sends with the alternate view the caller put in mailParams.alternateView instead of
        /// building one. It differs from Send in two ways: SMTP credentials in the parameters are
        /// not applied, and the sender lookup always uses mailParams.CodColigada.
        /// </summary>
        public void SendMailWithAlternateView( SOLRITRAMailParams mailParams )
        {   

            InitServer();
            string strSenderName = mailParams.Sender.SenderName,
                   strSenderAddr = mailParams.Sender.SenderAddress;

            if (mailParams.Sender.SenderType != SOLRITRAMailSender.Custom)
                mailModule.GetSenderValues(mailParams.Sender.SenderType, mailParams.CodColigada, mailParams.CodUsuario,
                    out strSenderName, out strSenderAddr, mailParams.CodColigada);
            // carrega o objeto de envio de email com os usuários do parâmetros
            SOLRITRAMail mailer = mailModule.GetMailer(mailParams.CodColigada);

            mailer.SetTimeout(mailParams.Timeout);

            if (mailParams.Assync)
                mailer._assync = true;

            // Script removal runs on every body here, whether or not IsHTMLBody is set, so a
            // plain-text body also passes through the HTML parser and is re-serialised. The
            // caller's alternate view is sent exactly as given.
            mailParams.Body = RemoveScriptsFromHtml(mailParams.Body);

            // envia o e-mail
            mailer.Send(strSenderName, strSenderAddr, mailParams.To, mailParams.CC, mailParams.BCC,
                                           mailParams.Subject, mailParams.Body, mailParams.Attachments, mailParams.alternateView, mailParams.IsHTMLBody, mailParams.DeliveryNotificationOptions, mailParams.ReturnReceipt);

            // Same attachment copy and after-send logging as in Send.
            Dictionary<string, byte[]> dicAttachs = new Dictionary<string, byte[]>();
            if (mailParams.Attachments != null)
            {
                foreach (KeyValuePair<string, byte[]> content in mailParams.Attachments)
                    dicAttachs.Add(content.Key, content.Value);
            }

            mailModule.LogMail(mailParams.CodSistema, strSenderName, strSenderAddr,
                                           mailParams.To, mailParams.CC, mailParams.BCC,
                                           mailParams.Subject, mailParams.Body, dicAttachs, mailParams.IsHTMLBody);
        }

        /// <summary>
        /// Parses the body with HtmlAgilityPack, empties every script element, then serialises the
        /// document back into a string through an in-memory stream.
        /// </summary>
        private string RemoveScriptsFromHtml(string body)
        {
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(body);

            // Esvazia todos os elementos <script>
            var scriptNodes = doc.DocumentNode.SelectNodes("//script");
            // SelectNodes returns null rather than an empty collection when nothing matches, hence
            // the check.
            if (scriptNodes != null)
            {
                foreach (var scriptNode in scriptNodes)
                {
                    // RemoveAll drops the element's children and attributes but leaves the tag
                    // itself, so <script src="a.js">code</script> becomes <script></script>.
                    scriptNode.RemoveAll();
                }
            }

            // Salvar o HTML modificado em uma string em memória
            using (MemoryStream ms = new MemoryStream())
            {
                // The document is written into memory and decoded back with the same UTF-8
                // encoding.
                doc.Save(ms, System.Text.Encoding.UTF8); // Salva o HTML modificado
                return System.Text.Encoding.UTF8.GetString(ms.ToArray()); // Retorna a string modificada
            }
        }

        /// <summary>
        /// Finds embeddable images by splitting the HTML on double quotes, so the text inside each
        /// quoted attribute lands in its own part. Each image found is an object array: a base64
        /// image gives {src value, decoded bytes, "img" plus an index}, and a local file gives
        /// {path, file bytes}.
        /// </summary>
        private List<object[]> BuscaImagensNoHTML(string HTML)
        {
            List<object[]> imagens = new List<object[]>();

            // For <img src="data:image/png;base64,XYZ" /> the split gives ["<img src=",
            // "data:image/png;base64,XYZ", " />"], so the tag start and src= sit in part 0 and the
            // value sits in part 1.
            string[] partes = HTML.Split('"');

            for (int i = 0; i < partes.Length; i++)
            {
                // A part containing "<img " starts a scan that moves forward until it reaches a
                // part containing "/>" or the end of the array. A tag closed with a plain >
                // therefore lets the scan run on into later parts until some "/>" appears.
                if (partes[i].Contains("<img "))
                {
                    do
                    {
                        // When the current part holds src=, the next part is its value.
                        if (partes[i].Contains("src="))
                        {
                            // Any exception in here is swallowed and the scan just moves on one
                            // part, so a bad image is skipped rather than failing the send.
                            // Examples are reading past the end of the array, invalid base64, a
                            // rejected path or an unreadable file.
                            try
                            {
                                // Remote URLs are not collected. The value part is skipped and
                                // break ends the scan of this tag, so such images keep their
                                // original src and are not embedded.
                                if (partes[i + 1].Contains("http"))
                                {
                                    i++;
                                    break;
                                }
                                else if (partes[i + 1].Contains("base64"))
                                {
                                    string base64 = "";
                                    // IndexOf finds the "base64," marker, and adding its length of
                                    // 7 moves to the first data character. In the example the
                                    // marker starts at 15, so the data starts at 22.
                                    int indice = partes[i + 1].IndexOf("base64,");
                                    if (indice >= 0)
                                    {
                                        indice += 7;
                                        // Obtém a substring com o que está depois do base64
                                        base64 = partes[i + 1].Substring(indice);
                                        base64 = base64.Substring(0, base64.Length);
                                        // An empty payload, like a missing marker, falls through
                                        // to i++, and the loop keeps scanning without adding an
                                        // item.
                                        if (!string.IsNullOrEmpty(base64))
                                        {
                                            byte[] imgBytes = Convert.FromBase64String(base64);

                                            // The id is "img" plus the index of the value part,
                                            // img1 in the example. Two images in one document get
                                            // different ids because their value parts sit at
                                            // different indexes.
                                            imagens.Add(new object[] { partes[i + 1], imgBytes, "img" + SOLRITRAConvert.ToString(i + 1) });
                                            break;
                                        }
                                    }
                                    i++;
                                }
                                else
                                {
                                    // imagem de arquivo: somente de dentro da pasta do servidor
                                    if (!Path.GetFullPath(partes[i + 1]).StartsWith(Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory), StringComparison.Ordinal))
                                        throw new FileNotFoundException(partes[i + 1]);

                                    // Only files whose full path lies under the application's base
                                    // directory are read. The check resolves relative paths
                                    // against the process's current directory and compares
                                    // ordinally; a rejection throws FileNotFoundException, which
                                    // the catch turns into a skip.
                                    byte[] data = File.ReadAllBytes(partes[i + 1]);

                                    // File items have two elements, and AdicionaImagensNoCorpo
                                    // uses that length to tell them apart from base64 items.
                                    imagens.Add(new object[] { partes[i + 1], data });
                                    break;
                                }


                            }
                            catch { i++; }
                        }
                        else
                            i++;

                    } while (i < partes.Length && !partes[i].Contains("/>"));
                }
            }

            // Items come back in document order; when no image qualifies, the list is empty, never
            // null.
            return imagens;
        }

        /// <summary>
        /// Works in two passes. First, each image's src value is replaced throughout the body with
        /// cid:name. Then an HTML alternate view is built from the rewritten body, and each image
        /// is attached as a linked resource whose ContentId is that same name, which lets mail
        /// clients resolve the cid: references. Returns null only when the list is null.
        /// </summary>
        private AlternateView AdicionaImagensNoCorpo(ref string body, List<object[]> imagens)
        {
            if (imagens != null)
            {
                foreach (object[] item in imagens)
                {
                    // Base64 items use their stored img id; file items use the file name after the
                    // last backslash. For C:\app\img\logo.png the src becomes cid:logo.png.
                    string nomeArquivo = PegarNomeArquivo(item.Length == 3 ? item[2].ToString() : item[0].ToString());

                    // Replace swaps every occurrence of the value, not just the one in the src
                    // attribute, so the same path or data elsewhere in the body is rewritten too.
                    body = body.Replace(item[0].ToString(), "cid:" + nomeArquivo);
                }

                // Built only after all replacements, so the view carries the cid: references.
                AlternateView HTMLView = AlternateView.CreateAlternateViewFromString(body, Encoding.UTF8, "text/html");

                foreach (object[] item in imagens)
                {
                    // The name is derived again the same way, so each ContentId matches what was
                    // written into the body.
                    string nomeArquivo = PegarNomeArquivo(item.Length == 3 ? item[2].ToString() : item[0].ToString());
                    Stream myResourceStream = null;

                    // File items are reopened from disk; the bytes read during the scan are not
                    // used.
                    if (TestarArquivoDeImagem(item[0].ToString()))
                    {
                        myResourceStream = new FileStream(item[0].ToString(), System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    }
                    else
                    {
                        byte[] data = null;
                        // A base64 item's key is its data: value, which contains "base64", so its
                        // decoded bytes are used.
                        if (item[0].ToString().Contains("base64"))
                        {
                            data = (byte[])item[1];
                        }
                        else
                        {
                            // Any other value is downloaded through the system proxy with the
                            // process's default credentials. DownloadData throws on failure, and
                            // nothing here catches it, so the send fails.
                            WebClient webClient = new WebClient();

                            webClient.Proxy = WebRequest.GetSystemWebProxy();
                            webClient.Proxy.Credentials = CredentialCache.DefaultCredentials;

                            data = webClient.DownloadData(item[0].ToString());
                        }

                        myResourceStream = new MemoryStream(data);
                    }

                    // Every image is declared as image/jpeg whatever its real format is, and the
                    // stream is handed to the LinkedResource without being disposed here.
                    LinkedResource imagem = new LinkedResource(myResourceStream, "image/jpeg");
                    imagem.ContentId = nomeArquivo;

                    HTMLView.LinkedResources.Add(imagem);
                }

                return HTMLView;
            }
            else
                return null;
        }

        /// <summary>
        /// Returns the text after the last backslash, or the whole string when there is no
        /// backslash, because LastIndexOf gives -1 and -1 + 1 is 0. A forward-slash path like
        /// img/logo.png is returned unchanged, and so is an id like img1.
        /// </summary>
        private string PegarNomeArquivo(string pCaminhoArquivo)
        {
            return pCaminhoArquivo.Substring(pCaminhoArquivo.LastIndexOf("\\") + 1);
        }

        /// <summary>
        /// File.Exists returns false rather than throwing for null, empty or malformed paths.
        /// </summary>
        private bool TestarArquivoDeImagem(string pCaminhoArquivoDeImagem)
        {
            if (File.Exists(pCaminhoArquivoDeImagem))
                return true;
            else
                return false;
        }


        /// <summary>
        /// Shorthand for the next overload, with empty CC and BCC and an empty attachment list.
        /// </summary>
        [Obsolete("Utilize o método send que recebe como parâmetro a classe de parâmetros do e-mail")]
        public void Send(string codSistema, int codColigada, string codUsuario, SOLRITRAMailSender sender, string to, string subject, string body, bool html)
        {
            Send(codSistema, codColigada, codUsuario, sender, to, "", "", subject, body, new StringCollection(), html);
        }

        /// <summary>
        /// Resolves the sender through the five-argument GetSenderValues, which takes no separate
        /// company code, then sends and logs. Attachments are logged by name only, with null
        /// content, and a repeated name throws after the mail has been sent.
        /// </summary>
        [Obsolete("Utilize o método send que recebe como parâmetro a classe de parâmetros do e-mail")]
        public void Send(string codSistema, int codColigada, string codUsuario, SOLRITRAMailSender sender, 
                         string to, string cc, string bcc, string subject, 
                         string body, StringCollection attachs, bool html)
        {
            InitServer();

            string strSenderName, strSenderAddr;
            mailModule.GetSenderValues(sender, codColigada, codUsuario,
                                       out strSenderName, out strSenderAddr);

            // carrega o objeto de envio de email com os usuários do parâmetros
            SOLRITRAMail mailer = mailModule.GetMailer(codColigada);

            // envia o e-mail
            mailer.Send(strSenderName, strSenderAddr, to, cc, bcc,
                                           subject, body, attachs, html);

            Dictionary<string, byte[]> dicAttachs = new Dictionary<string, byte[]>();
            if (attachs != null)
            {
                foreach (string attachName in attachs)
                    dicAttachs.Add(attachName, null);
            }

            mailModule.LogMail(codSistema, strSenderName, strSenderAddr, 
                                           to, cc, bcc,  
                                           subject, body, dicAttachs, html);
        }

        /// <summary>
        /// Shorthand for the next overload, with empty CC and BCC and an empty attachment list.
        /// </summary>
        [Obsolete("Utilize o método send que recebe como parâmetro a classe de parâmetros do e-mail")]
        public void Send(string codSistema, int codColigada, string codUsuario,
                         string sender, string senderAddr, string to,
                         string subject, string body, bool html)
        {
            Send(codSistema, codColigada, codUsuario, sender, senderAddr, to, "", "", subject, body, new StringCollection(), html);
        }

        /// <summary>
        /// The sender name and address are used exactly as passed; no lookup is made.
        /// </summary>
        [Obsolete("Utilize o método send que recebe como parâmetro a classe de parâmetros do e-mail")]
        public void Send(string codSistema, int codColigada, string codUsuario,
                         string sender, string senderAddr, string to, string cc, string bcc,
                         string subject, string body, StringCollection attachs, bool html)
        {
            InitServer();

            // carrega o objeto de envio de email com os usuários do parâmetros
            SOLRITRAMail mailer = mailModule.GetMailer(codColigada);

            // envia o e-mail
            mailer.Send(sender, senderAddr, to, cc, bcc,
                                           subject, body, attachs, html);

            Dictionary<string, byte[]> dicAttachs = new Dictionary<string, byte[]>();
            if (attachs != null)
            {
                foreach (string attachName in attachs)
                    dicAttachs.Add(attachName, null);
            }

            mailModule.LogMail(codSistema, sender, senderAddr, to, cc, bcc,
                                           subject, body, dicAttachs, html);
        }

        /// <summary>
        /// Does not use the module's mailer: a new SOLRITRAMail is built from the explicit server,
        /// port, SSL, domain and authentication arguments. The module is still used for the
        /// sender-as-user flag and for logging.
        /// </summary>
        [Obsolete("Utilize o método send que recebe como parâmetro a classe de parâmetros do e-mail")]
        public void Send(string server, string user, string pass, bool auth, string domain, 
                         int port, bool SSL, string codSistema, int codColigada, string codUsuario,
                         string sender, string senderAddr, string to, 
                         string cc, string bcc, string subject, string body, 
                         StringCollection attachs, bool html)
        {
            InitServer();

            string mailUser = user;
            string mailPass = "";
            // pass arrives encrypted and is decrypted with DecryptStringConn; a null or empty pass
            // gives an empty password with no decrypt call.
            if (!String.IsNullOrEmpty(pass))
            {
                SOLRITRACriptografia cript = new SOLRITRACriptografia();
                mailPass = cript.DecryptStringConn(pass);
            }

            // GetUseMailUserAsSender does not initialise anything itself; InitServer has already
            // run at the top of this method.
            var mailer = new SOLRITRAMail(auth, GetUseMailUserAsSender(),
                                     server, mailUser, mailPass, domain, port, SSL);

            // envia o e-mail
            mailer.Send(sender, senderAddr, to, cc, bcc, subject, body, attachs, html);

            Dictionary<string, byte[]> dicAttachs = new Dictionary<string, byte[]>();
            if (attachs != null)
            {
                foreach (string attachName in attachs)
                    dicAttachs.Add(attachName, null);
            }

            mailModule.LogMail(codSistema, sender, senderAddr, to, cc, bcc,
                                           subject, body, dicAttachs, html);

        }

        /// <summary>
        /// A single in-memory attachment, recorded in the log only when attachName is non-null.
        /// </summary>
        [Obsolete("Utilize o método send que recebe como parâmetro a classe de parâmetros do e-mail")]
        public void Send(string codSistema, int codColigada, string codUsuario,
                         string sender, string senderAddr, string to, string cc, string bcc,
                         string subject, string body, byte[] fileBytes, string attachName,
                         bool html)
        {
            InitServer();

            // carrega o objeto de envio de email com os usuários do parâmetros
            SOLRITRAMail mailer = mailModule.GetMailer(codColigada);

            // envia o e-mail
            mailer.Send(sender, senderAddr, to, cc, bcc,
                        subject, body, fileBytes, attachName, html);

            Dictionary<string, byte[]> dicAttachs = new Dictionary<string, byte[]>();
            if (attachName != null) // se enviar o array, o attachName tb deve ser
                dicAttachs.Add(attachName, fileBytes);

            mailModule.LogMail(codSistema, sender, senderAddr, to, cc, bcc,
                                            subject, body, dicAttachs, html);
        }

        /// <summary>
        /// Same as the previous overload, except that the sender comes from the module by sender
        /// type.
        /// </summary>
        [Obsolete("Utilize o método send que recebe como parâmetro a classe de parâmetros do e-mail")]
        public void Send(string codSistema, int codColigada, string codUsuario, SOLRITRAMailSender sender,
                         string to, string cc, string bcc,
                         string subject, string body, byte[] fileBytes, string attachName, 
                         bool html)
        {
            InitServer();

            string strSenderName, strSenderAddr;
            mailModule.GetSenderValues(sender, codColigada, codUsuario,
                                       out strSenderName, out strSenderAddr);

            // carrega o objeto de envio de email com os usuários do parâmetros
            SOLRITRAMail mailer = mailModule.GetMailer(codColigada);

            // envia o e-mail
            mailer.Send(strSenderName, strSenderAddr, to, cc, bcc,
                                            subject, body, fileBytes, attachName, html);

            Dictionary<string, byte[]> dicAttachs = new Dictionary<string, byte[]>();
            if (attachName != null)
                dicAttachs.Add(attachName, fileBytes);

            mailModule.LogMail(codSistema, strSenderName, strSenderAddr, to, cc, bcc,
                                            subject, body, dicAttachs, html);
        }

        /// <summary>
        /// Sends with a caller-given sender and one optional byte attachment through the company's
        /// mailer, with no sender lookup.
        /// </summary>
        [Obsolete("Utilize o método send que recebe como parâmetro a classe de parâmetros do e-mail")]
        public void SendCustom(string codSistema, int codColigada, string codUsuario,
                               string senderMailAddress, string senderName, string to, 
                               string cc, string bcc, string subject, string body, 
                               byte[] fileBytes, string attachName, bool html)
        {
            InitServer();

            SOLRITRAMail mailer = mailModule.GetMailer(codColigada);

            mailer.Send(senderName, senderMailAddress, to, cc, bcc, subject, body,
                        fileBytes, attachName, html);

            Dictionary<string, byte[]> dicAttachs = new Dictionary<string, byte[]>();
            if (attachName != null)
                dicAttachs.Add(attachName, fileBytes);

            mailModule.LogMail(codSistema, senderMailAddress, senderName, to, cc, bcc,
                               subject, body, dicAttachs, html);
        }

        /// <summary>
        /// Sends with no attachments; the log gets empty CC and BCC and an empty attachment
        /// dictionary.
        /// </summary>
        [Obsolete("Utilize o método send que recebe como parâmetro a classe de parâmetros do e-mail")]
        public void SendCustom(string codSistema, int codColigada, string codUsuario,
                       string senderMailAddress, string senderName, string to,
                       string subject, string body, bool html)
        {
            InitServer();

            SOLRITRAMail mailer = mailModule.GetMailer(codColigada);

            mailer.Send(senderName, senderMailAddress, to, subject, body, html);

            Dictionary<string, byte[]> dicAttachs = new Dictionary<string, byte[]>();
            mailModule.LogMail(codSistema, senderMailAddress, senderName, to, "", "", 
                               subject, body, dicAttachs, html);
        }

        /// <summary>
        /// The attachment dictionary is passed unchanged to both send and log, so the log sees the
        /// same names and bytes.
        /// </summary>
        [Obsolete("Utilize o método send que recebe como parâmetro a classe de parâmetros do e-mail")]
        public void Send(string codSistema, int codColigada, string codUsuario, SOLRITRAMailSender sender, 
                 string to, string cc, string bcc, string subject, 
                 string body, Dictionary<string, byte[]> lstFilesAttach, 
                 bool html)
        {
            InitServer();

            string strSenderName, strSenderAddr;
            mailModule.GetSenderValues(sender, codColigada, codUsuario,
                                       out strSenderName, out strSenderAddr);

            // carrega o objeto de envio de email com os usuários do parâmetros
            SOLRITRAMail mailer = mailModule.GetMailer(codColigada);

            // envia o e-mail
            mailer.Send(strSenderName, strSenderAddr, to, cc, bcc,
                                           subject, body, lstFilesAttach, html);

            mailModule.LogMail(codSistema, strSenderName, strSenderAddr,
                               to, cc, bcc,
                               subject, body, lstFilesAttach, html);
        }

        /// <summary>
        /// Takes recipient lists instead of strings; otherwise it works as the dictionary overload
        /// before it.
        /// </summary>
        [Obsolete("Utilize o método send que recebe como parâmetro a classe de parâmetros do e-mail")]
        public void Send(string codSistema, int codColigada, string codUsuario, SOLRITRAMailSender sender,
                         List<string> to, List<string> cc, List<string> bcc, string subject,
                         string body, Dictionary<string, byte[]> lstFilesAttach,
                         bool html)
        {
            InitServer();

            string strSenderName, strSenderAddr;
            mailModule.GetSenderValues(sender, codColigada, codUsuario,
                                       out strSenderName, out strSenderAddr);

            // carrega o objeto de envio de email com os usuários do parâmetros
            SOLRITRAMail mailer = mailModule.GetMailer(codColigada);

            // envia o e-mail
            mailer.Send(strSenderName, strSenderAddr, to, cc, bcc,
                                           subject, body, lstFilesAttach, html);

            mailModule.LogMail(codSistema, strSenderName, strSenderAddr,
                               to, cc, bcc,
                               subject, body, lstFilesAttach, html);
        }

        /// <summary>
        /// Caller-given sender with recipient lists and byte attachments; no lookup is made.
        /// </summary>
        [Obsolete("Utilize o método send que recebe como parâmetro a classe de parâmetros do e-mail")]
        public void Send(string codSistema, int codColigada, string codUsuario,
                         string sender, string senderAddr, List<string> to,
                         List<string> cc, List<string> bcc,
                         string subject, string body, Dictionary<string, byte[]> lstFilesAttach,
                         bool html)
        {
            InitServer();

            // carrega o objeto de envio de email com os usuários do parâmetros
            SOLRITRAMail mailer = mailModule.GetMailer(codColigada);

            // envia o e-mail
            mailer.Send(sender, senderAddr, to, cc, bcc,
                        subject, body, lstFilesAttach, html);

            mailModule.LogMail(codSistema, sender, senderAddr,
                          to, cc, bcc,
                          subject, body, lstFilesAttach, html);
        }

        /// <summary>
        /// Caller-given sender with recipient lists and attachment names, which are logged with
        /// null content.
        /// </summary>
        [Obsolete("Utilize o método send que recebe como parâmetro a classe de parâmetros do e-mail")]
        public void Send(string codSistema, int codColigada, string codUsuario,
                         string sender, string senderAddr, List<string> to, 
                         List<string> cc, List<string> bcc,
                         string subject, string body, StringCollection attachs, bool html)
        {
            InitServer();

            // carrega o objeto de envio de email com os usuários do parâmetros
            SOLRITRAMail mailer = mailModule.GetMailer(codColigada);

            // envia o e-mail
            mailer.Send(sender, senderAddr, to, cc, bcc,
                        subject, body, attachs, html);

            Dictionary<string, byte[]> dicAttachs = new Dictionary<string, byte[]>();
            if (attachs != null)
            {
                foreach (string attachName in attachs)
                    dicAttachs.Add(attachName, null);
            }

            mailModule.LogMail(codSistema, sender, senderAddr,
                               to, cc, bcc,
                               subject, body, dicAttachs, html);
        }

        /// <summary>
        /// Sender resolved by type, recipient lists, and attachment names logged with null content.
        /// </summary>
        [Obsolete("Utilize o método send que recebe como parâmetro a classe de parâmetros do e-mail")]
        public void Send(string codSistema, int codColigada, string codUsuario, SOLRITRAMailSender sender,
                         List<string> to, List<string> cc, List<string> bcc, string subject,
                         string body, StringCollection attachs,
                         bool html)
        {
            InitServer();

            string strSenderName, strSenderAddr;
            mailModule.GetSenderValues(sender, codColigada, codUsuario,
                                       out strSenderName, out strSenderAddr);

            // carrega o objeto de envio de email com os usuários do parâmetros
            SOLRITRAMail mailer = mailModule.GetMailer(codColigada);

            // envia o e-mail
            mailer.Send(strSenderName, strSenderAddr, to, cc, bcc,
                        subject, body, attachs, html);

            Dictionary<string, byte[]> dicAttachs = new Dictionary<string, byte[]>();
            if (attachs != null)
            {
                foreach (string attachName in attachs)
                    dicAttachs.Add(attachName, null);
            }
            
            mailModule.LogMail(codSistema, strSenderName, strSenderAddr,
                                           to, cc, bcc,
                                           subject, body, dicAttachs, html);
        }

        /// <summary>
        /// Método responsável por pegar o email do usuário do sistema, da coligada e de todo o sistema.
        /// </summary>
        /// <param name="userCode">Código do usuário do Sistema que executará a ação.</param>
        /// <param name="coligadaCode">Código da Coligada atual do sistema.</param>
        /// <returns>
        /// Dictionary que contem três chaves com as listas de emails pesquisados, como a de usuário, coligada e sistema.
        /// Cada lista tem dois(2) items, o primeiro é o nome, o segundo é o email pesquisado:
        /// Key: InfoUserEmail;
        /// Key: InfoCompanyEmail;
        /// Key: InfoSystemEmail.
        /// </returns>
        public Dictionary<string, List<string>> GetEmailsUserAndCompanyAndSystem(string userCode, int coligadaCode)
        {
            // The lookups run in the order user, company, system. The first two call InitServer
            // when DBS is null, and GetSystemMail, which never does, runs after them. The empty
            // initial values are always overwritten by the out parameters.
            var userNameMail = "";
            var userAddrMail = "";
            GetUserMail(userCode, out userNameMail, out userAddrMail);

            // Each list holds the name at index 0 and the address at index 1.
            var listUser = new List<string>() { userNameMail, userAddrMail };

            var coligadaNameMail = "";
            var coligadaAddrMail = "";
            GetCompanyMail(coligadaCode, out coligadaNameMail, out coligadaAddrMail);
            var listColigada = new List<string> { coligadaNameMail, coligadaAddrMail };

            var systemNameMail = "";
            var systemAddrMail = "";
            GetSystemMail(out systemNameMail, out systemAddrMail);

            var listSystem = new List<string> { systemNameMail, systemAddrMail };

            // The keys are the three names documented in the summary.
            var dict = new Dictionary<string, List<string>>
            {
                { "InfoUserEmail",    listUser   },
                { "InfoCompanyEmail", listColigada },
                { "InfoSystemEmail",  listSystem }
            };

            return dict;
        }

        /// <summary>
        /// Initialises only when DBS is null, so once the server is set up, later calls skip
        /// InitServer.
        /// </summary>
        public void GetUserMail(string codUsuario, out string senderName, out string senderAddr)
        {
            if (DBS == null)
                InitServer();

            mailModule.GetUserMail(codUsuario, out senderName, out senderAddr);
        }

        /// <summary>
        /// Same lazy initialisation as GetUserMail, keyed by company code.
        /// </summary>
        public void GetCompanyMail(int coligada, out string senderName, out string senderAddr)
        {
            if (DBS == null)
                InitServer();

            mailModule.GetCompanyMail(coligada, out senderName, out senderAddr);
        }

        /// <summary>
        /// Unlike the user and company lookups, this one never calls InitServer itself.
        /// </summary>
        public void GetSystemMail(out string senderName, out string senderAddr)
        {
            mailModule.GetSystemMail(out senderName, out senderAddr);
        }

        /// <summary>
        /// Always initialises before asking the module.
        /// </summary>
        public SOLRITRAMailSender GetMailSender()
        {
            InitServer();

            return mailModule.GetMailSender();
        }

        /// <summary>
        /// No InitServer here; its only caller in this class calls it after InitServer has run.
        /// </summary>
        private bool GetUseMailUserAsSender()
        {
            return mailModule.GetUseMailUserAsSender();
        }
    }
}
