/*
 * Queues an outgoing email as a background job. Each public method copies its arguments into one
 * shared SOLRITRAMailProcessParams object and then calls Submit. Submit stamps process, server,
 * user and host names on that object and hands it to SOLRITRAJobClient.SubmitJob, scheduled one
 * minute after the call. The overloads differ in how the sender, recipients and attachments
 * arrive: as a SOLRITRAMailSender or a name and address, as single strings or lists, and as a
 * StringCollection or a name-to-bytes dictionary. The same Params instance lives as long as the
 * object, so any field an overload does not assign keeps the value from an earlier call on that
 * instance.
 */
using System;
using System.Collections.Generic;
using GARMEREL.Lib.Jobs;

namespace GARMEREL.Lib {
    public class SOLRITRAMailProcess {
        /// <summary>
        /// Context passed to SubmitJob. Within this class only SendServer assigns it, so the Send
        /// overloads reuse whatever the caller or an earlier SendServer call left here.
        /// </summary>
        public SOLRITRAContext Contexto { get; set; }

        /// <summary>
        /// Created once in the constructor and overwritten field by field on every send. Values
        /// such as Sender, SenderName, SenderMail, scAttachs and dcAttachs persist across calls
        /// whenever an overload does not touch them.
        /// </summary>
        private SOLRITRAMailProcessParams Params;

        public SOLRITRAMailProcess () {
            Params = new SOLRITRAMailProcessParams();
        }

        /// <summary>
        /// Schedules the job for DateTime.Now plus one minute and returns the ID that SubmitJob
        /// gives back. UserName is copied from CodUsuario, so callers must assign CodUsuario before
        /// this runs; every overload here does. HostName is read from
        /// SOLRITRAContextManager.Principal at submit time. When Contexto is null, the SubmitJob
        /// overload without a context argument is used; otherwise Contexto is passed as the last
        /// argument.
        /// </summary>
        private SOLRITRAJobID Submit () {

            Params.ProcessName = "SOLRITRAMailProcess";
            Params.ServerName = "SOLRITRAMailProcessServer";
            Params.UserName = Params.CodUsuario;
            Params.HostName = SOLRITRAContextManager.Principal.HostName;

            if (Contexto == null)
                return SOLRITRAJobClient.SubmitJob(Params, DateTime.Now.AddMinutes(1), null, SOLRITRAProcessType.Normal);
            else
                return SOLRITRAJobClient.SubmitJob(Params, DateTime.Now.AddMinutes(1), null, SOLRITRAProcessType.Normal, Contexto);
        }

        /// <summary>
        /// Sends with an explicit sender name and address and at most one byte-array attachment. It
        /// is the only method here that records the context on both Params and the Contexto
        /// property before submitting.
        /// </summary>
        public SOLRITRAJobID SendServer (
            string codSistema,
            int codColigada,
            string codUsuario,
            string sender,
            string senderAddr,
            string to,
            string cc,
            string bcc,
            string subject,
            string body,
            byte[] fileBytes,
            string attachName,
            bool html,
            SOLRITRAContext contexto
            ) {

            Params.CodSistema = codSistema;
            Params.CodColigada = codColigada;
            Params.CodUsuario = codUsuario;
            Params.SenderName = sender;
            Params.SenderMail = senderAddr;
            Params.To = new List<string>() { to };
            // A null or empty cc gives an empty list, so cc "" yields Cc with Count 0. The Send
            // overloads that take a single string cc wrap it even when it is empty. Bcc below
            // follows the same rule.
            if (!string.IsNullOrEmpty(cc)) {
                Params.Cc = new List<string>() { cc };
            } else {
                Params.Cc = new List<string>();
            }
            if (!string.IsNullOrEmpty(bcc)) {
                Params.Bcc = new List<string>() { bcc };
            } else {
                Params.Bcc = new List<string>();
            }
            Params.Subject = subject;
            Params.Body = body;
            Params.html = html;
            // A fresh dictionary replaces any attachments from a previous call. With a null
            // attachName it stays empty and fileBytes is ignored. A non-null name is added even
            // when fileBytes is null. scAttachs is not cleared here.
            Params.dcAttachs = new Dictionary<string, byte[]>();
            if (attachName != null)
                Params.dcAttachs.Add(attachName, fileBytes);

            Params.Context = contexto;
            // Also stored on the property, so Submit takes the SubmitJob overload that accepts a
            // context.
            Contexto = contexto;

            // The returned ID comes straight from SubmitJob.
            return this.Submit();
        }

        /// <summary>
        /// One recipient from a SOLRITRAMailSender. No attachment field is assigned, so dcAttachs
        /// and scAttachs keep whatever an earlier call set.
        /// </summary>
        public SOLRITRAJobID Send (string codSistema, int codColigada, string codUsuario, SOLRITRAMailSender sender, string to, string subject, string body, bool html) {

            Params.Sender = sender;
            Params.CodSistema = codSistema;
            Params.CodColigada = codColigada;
            Params.CodUsuario = codUsuario;
            Params.To = new List<string>() { to };
            // Cc and Bcc are reset to empty lists so that recipients from a previous send on this
            // instance are not carried over.
            Params.Cc = new List<string>();
            Params.Bcc = new List<string>();
            Params.Subject = subject;
            Params.Body = body;
            Params.html = html;

            return this.Submit();
        }

        /// <summary>
        /// Sender object with single cc and bcc strings. The StringCollection is stored as
        /// scAttachs unchanged, while dcAttachs keeps its earlier value.
        /// </summary>
        public SOLRITRAJobID Send (
            string codSistema,
            int codColigada,
            string codUsuario,
            SOLRITRAMailSender sender,
            string to,
            string cc,
            string bcc,
            string subject,
            string body,
            System.Collections.Specialized.StringCollection attachs,
            bool html) {

            Params.Sender = sender;
            Params.CodSistema = codSistema;
            Params.CodColigada = codColigada;
            Params.CodUsuario = codUsuario;
            Params.To = new List<string>() { to };
            // cc and bcc are wrapped as given, so a null or empty argument becomes a list holding
            // one null or empty entry. Bcc below behaves the same way.
            Params.Cc = new List<string>() { cc };
            Params.Bcc = new List<string>() { bcc };
            Params.Subject = subject;
            Params.Body = body;
            Params.html = html;
            Params.scAttachs = attachs;

            return this.Submit();
        }

        /// <summary>
        /// Sender given by name and address with one recipient. Cc and Bcc are emptied and no
        /// attachment field is assigned. Sender keeps any value from an earlier call.
        /// </summary>
        public SOLRITRAJobID Send (
            string codSistema,
            int codColigada,
            string codUsuario,
            string senderName,
            string senderAddr,
            string to,
            string subject,
            string body,
            bool html) {

            Params.CodSistema = codSistema;
            Params.CodColigada = codColigada;
            Params.CodUsuario = codUsuario;
            Params.SenderName = senderName;
            Params.SenderMail = senderAddr;
            Params.To = new List<string>() { to };
            Params.Cc = new List<string>();
            Params.Bcc = new List<string>();
            Params.Subject = subject;
            Params.Body = body;
            Params.html = html;

            return this.Submit();
        }


        /// <summary>
        /// Name-and-address sender with single cc and bcc strings and a StringCollection of
        /// attachments stored as scAttachs.
        /// </summary>
        public SOLRITRAJobID Send (
            string codSistema,
            int codColigada,
            string codUsuario,
            string senderName,
            string senderAddr,
            string to,
            string cc,
            string bcc,
            string subject,
            string body,
            System.Collections.Specialized.StringCollection attachs,
            bool html) {

            Params.CodSistema = codSistema;
            Params.CodColigada = codColigada;
            Params.CodUsuario = codUsuario;
            Params.SenderName = senderName;
            Params.SenderMail = senderAddr;
            Params.To = new List<string>() { to };
            Params.Cc = new List<string>() { cc };
            Params.Bcc = new List<string>() { bcc };
            Params.Subject = subject;
            Params.Body = body;
            Params.html = html;
            Params.scAttachs = attachs;

            return this.Submit();
        }

        /// <summary>
        /// Envia email
        /// </summary>
        /// <param name="codSistema">Código do sistema enviando</param>
        /// <param name="codColigada">Código da coligada</param>
        /// <param name="codUsuario">Código do usuário</param>
        /// <param name="sender">Nome do remetente</param>
        /// <param name="senderAddr">Email do remetente</param>
        /// <param name="to">Email destino</param>
        /// <param name="cc">Email cópia</param>
        /// <param name="bcc">Email cópia oculta</param>
        /// <param name="subject">Assunto email</param>
        /// <param name="body">Corpo email</param>
        /// <param name="fileBytes">Arquivo anexo</param>
        /// <param name="attachName">Nome do arquivo anexo</param>
        /// <param name="html">Identificação se corpo do email é html</param>
        public SOLRITRAJobID Send (
            string codSistema,
            int codColigada,
            string codUsuario,
            string sender,
            string senderAddr,
            string to,
            string cc,
            string bcc,
            string subject,
            string body,
            byte[] fileBytes,
            string attachName,
            bool html) {

            // Only dcAttachs is replaced here, so scAttachs from any earlier call on this instance
            // stays set alongside it.
            Params.CodSistema = codSistema;
            Params.CodColigada = codColigada;
            Params.CodUsuario = codUsuario;
            Params.SenderName = sender;
            Params.SenderMail = senderAddr;
            Params.To = new List<string>() { to };
            Params.Cc = new List<string>() { cc };
            Params.Bcc = new List<string>() { bcc };
            Params.Subject = subject;
            Params.Body = body;
            Params.html = html;

            // New dictionary per call, so the single Add cannot collide with an earlier key. A
            // null attachName leaves it empty.
            Params.dcAttachs = new Dictionary<string, byte[]>();
            if (attachName != null)
                Params.dcAttachs.Add(attachName, fileBytes);

            return this.Submit();
        }

        /// <summary>
        /// Sender object with single cc and bcc strings and at most one byte-array attachment. It
        /// builds dcAttachs exactly as the name-and-address version above does.
        /// </summary>
        public SOLRITRAJobID Send (
            string codSistema,
            int codColigada,
            string codUsuario,
            SOLRITRAMailSender sender,
            string to,
            string cc,
            string bcc,
            string subject,
            string body,
            byte[] fileBytes,
            string attachName,
            bool html) {

            Params.Sender = sender;
            Params.CodSistema = codSistema;
            Params.CodColigada = codColigada;
            Params.CodUsuario = codUsuario;
            Params.To = new List<string>() { to };
            Params.Cc = new List<string>() { cc };
            Params.Bcc = new List<string>() { bcc };
            Params.Subject = subject;
            Params.Body = body;
            Params.html = html;

            // Same attachment handling as the previous overload: a new dictionary with at most one
            // entry, and nothing added when attachName is null.
            Params.dcAttachs = new Dictionary<string, byte[]>();
            if (attachName != null)
                Params.dcAttachs.Add(attachName, fileBytes);

            return this.Submit();
        }

        /// <summary>
        /// The caller supplies the complete attachment dictionary instead of one name and byte
        /// array.
        /// </summary>
        public SOLRITRAJobID Send (
            string codSistema,
            int codColigada,
            string codUsuario,
            SOLRITRAMailSender sender,
            string to,
            string cc,
            string bcc,
            string subject,
            string body,
            Dictionary<string, byte[]> lstFilesAttach,
            bool html) {

            Params.Sender = sender;
            Params.CodSistema = codSistema;
            Params.CodColigada = codColigada;
            Params.CodUsuario = codUsuario;
            Params.To = new List<string>() { to };
            Params.Cc = new List<string>() { cc };
            Params.Bcc = new List<string>() { bcc };
            Params.Subject = subject;
            Params.Body = body;
            Params.html = html;

            // The caller's dictionary is stored by reference with no copy and no null check.
            Params.dcAttachs = lstFilesAttach;

            return this.Submit();
        }

        /// <summary>
        /// Name-and-address sender, single recipient strings and a StringCollection of attachments.
        /// The fields it assigns match the name-and-address StringCollection overload above.
        /// </summary>
        public SOLRITRAJobID Send (
            string server,
            string user,
            string pass,
            bool auth,
            string domain,
            int port,
            bool SSL,
            string codSistema,
            int codColigada,
            string codUsuario,
            string sender,
            string senderAddr,
            string to,
            string cc,
            string bcc,
            string subject,
            string body,
            System.Collections.Specialized.StringCollection attachs,
            bool html) {

            Params.SenderMail = senderAddr;
            Params.SenderName = sender;
            Params.CodSistema = codSistema;
            Params.CodColigada = codColigada;
            Params.CodUsuario = codUsuario;
            Params.To = new List<string>() { to };
            Params.Cc = new List<string>() { cc };
            Params.Bcc = new List<string>() { bcc };
            Params.Subject = subject;
            Params.Body = body;
            Params.html = html;
            Params.scAttachs = attachs;

            return this.Submit();
        }

        /// <summary>
        /// Recipients arrive as lists, so several To, Cc and Bcc addresses can be queued in one
        /// job.
        /// </summary>
        public SOLRITRAJobID Send (
            string codSistema,
            int codColigada,
            string codUsuario,
            SOLRITRAMailSender sender,
            List<string> to,
            List<string> cc,
            List<string> bcc,
            string subject,
            string body,
            Dictionary<string, byte[]> lstFilesAttach,
            bool html) {

            Params.Sender = sender;
            Params.CodSistema = codSistema;
            Params.CodColigada = codColigada;
            Params.CodUsuario = codUsuario;
            // The caller's lists become Params.To, Cc and Bcc directly. Nothing here copies them
            // or replaces a null list with an empty one.
            Params.To = to;
            Params.Cc = cc;
            Params.Bcc = bcc;
            Params.Subject = subject;
            Params.Body = body;
            Params.html = html;

            // Stored by reference, with the same no-copy, no-null-check rule as the lists above.
            Params.dcAttachs = lstFilesAttach;

            return this.Submit();
        }

        /// <summary>
        /// Name-and-address sender, list recipients and a StringCollection of attachments. Lists
        /// and collection are all stored by reference.
        /// </summary>
        public SOLRITRAJobID Send (
            string server,
            string user,
            string pass,
            bool auth,
            string domain,
            int port,
            bool SSL,
            string codSistema,
            int codColigada,
            string codUsuario,
            string sender,
            string senderAddr,
            List<string> to,
            List<string> cc,
            List<string> bcc,
            string subject,
            string body,
            System.Collections.Specialized.StringCollection attachs,
            bool html) {

            Params.SenderMail = senderAddr;
            Params.SenderName = sender;
            Params.CodSistema = codSistema;
            Params.CodColigada = codColigada;
            Params.CodUsuario = codUsuario;
            // As in the other list overloads, a null argument leaves the corresponding Params list
            // null.
            Params.To = to;
            Params.Cc = cc;
            Params.Bcc = bcc;
            Params.Subject = subject;
            Params.Body = body;
            Params.html = html;
            Params.scAttachs = attachs;

            return this.Submit();
        }

        /// <summary>
        /// Sender object with list recipients and a StringCollection. dcAttachs is left as an
        /// earlier call set it.
        /// </summary>
        public SOLRITRAJobID Send (
            string codSistema,
            int codColigada,
            string codUsuario,
            SOLRITRAMailSender sender,
            List<string> to,
            List<string> cc,
            List<string> bcc,
            string subject,
            string body,
            System.Collections.Specialized.StringCollection Attachs,
            bool html) {

            Params.Sender = sender;
            Params.CodSistema = codSistema;
            Params.CodColigada = codColigada;
            Params.CodUsuario = codUsuario;
            Params.To = to;
            Params.Cc = cc;
            Params.Bcc = bcc;
            Params.Subject = subject;
            Params.Body = body;
            Params.html = html;
            // Only scAttachs is assigned, so a dictionary from an earlier dictionary-based call
            // remains in dcAttachs.
            Params.scAttachs = Attachs;

            return this.Submit();
        }

        /// <summary>
        /// Name-and-address sender, list recipients and a dictionary of attachments, submitted
        /// through the shared Params like every other overload.
        /// </summary>
        public SOLRITRAJobID Send (
              string server,
              string user,
              string pass,
              bool auth,
              string domain,
              int port,
              bool SSL,
              string codSistema,
              int codColigada,
              string codUsuario,
              string sender,
              string senderAddr,
              List<string> to,
              List<string> cc,
              List<string> bcc,
              string subject,
              string body,
              Dictionary<string, byte[]> Attachs,
            bool html) {

            Params.SenderMail = senderAddr;
            Params.SenderName = sender;
            Params.CodSistema = codSistema;
            Params.CodColigada = codColigada;
            Params.CodUsuario = codUsuario;
            Params.To = to;
            Params.Cc = cc;
            Params.Bcc = bcc;
            Params.Subject = subject;
            Params.Body = body;
            Params.html = html;
            // The caller's dictionary replaces dcAttachs, while scAttachs keeps any earlier value.
            Params.dcAttachs = Attachs;

            return this.Submit();
        }
    }
}
