/*
 * Reads SMTP and sender settings for a company (coligada) and logs sent e-mail. GetSmtpRow loads
 * the company's and the global (coligada 0) rows from GSERVIDOREMAIL and caches them per
 * connection and company. GetMailer, GetCompanyMail and GetSystemMail all take the first row of
 * that table. GetSenderValues chooses the user, company or system sender and rejects a blank
 * address. LogMail writes to GLOGEMAIL only when GPARAMS.GRAVALOGEMAIL is 1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GARMEREL.Lib.Cache;
using GARMEREL.Lib.Criptografia;
using GARMEREL.Lib.GParams;
using GARMEREL.Lib.Server;

namespace GARMEREL.Lib.Mail
{
    /// <summary>
    /// Parâmetros e log de e-mail: o servidor SMTP da coligada (ou o global, coligada 0), o remetente do usuário,
    /// da coligada e do sistema, e o registro dos e-mails enviados quando GPARAMS.GRAVALOGEMAIL está ligado.
    /// </summary>
    public class SOLRITRAMailModule : SOLRITRAModule
    {
        #region Constantes

        /// <summary> Coligada dos parâmetros globais (sistema). </summary>
        private const int ColigadaGlobal = 0;

        /// <summary>
        /// Descending order puts the company's own row before the global row 0, so Rows[0] is the
        /// company's when it has one. For coligada 3 with rows 3 and 0, row 3 is used; with only
        /// row 0, the global settings are used.
        /// </summary>
        private const string QuerySmtp =
            "SELECT CODCOLIGADA, SERVIDOR, PORTA, USARSSL, AUTENTICA, USUARIO, SENHA, DOMINIO, NOMEREMETENTE, EMAILREMETENTE " +
            "FROM GSERVIDOREMAIL (NOLOCK) WHERE CODCOLIGADA IN (:1, 0) ORDER BY CODCOLIGADA DESC";

        #endregion

        #region Campos

        /// <summary>
        /// Static, so every module instance shares it; entries expire after 30 minutes or when
        /// ClearCache runs.
        /// </summary>
        private static readonly IRMSCacheService smtpCache =
            CacheService.CreateTimedCache(typeof(SOLRITRAMailModule), "smtpCache", TimeSpan.FromMinutes(30));

        #endregion

        #region Parâmetros

        /// <summary>
        /// Each read creates a GParams module, and callers only read CachedGParams from it.
        /// </summary>
        private IGParamsModule GParams
        {
            get { return CreateModule<IGParamsModule>("GParamsModule"); }
        }

        /// <summary> Parâmetros SMTP da coligada, ou os globais se ela não tiver os seus. </summary>
        private DataRow GetSmtpRow(int codColigada)
        {
            // The connection id keeps different connections apart. With no principal that segment
            // is empty, e.g. "SMTP__5".
            var key = string.Join("_", "SMTP", SOLRITRAContextManager.Principal?.ConnectionId, codColigada);
            var table = smtpCache.Get<DataTable>(key);
            if (table == null)
            {
                // An empty result is cached too, so a company with neither its own nor a global
                // row keeps failing until the entry expires or the cache is cleared.
                table = DBS.QuerySelectUnSec("GSERVIDOREMAIL", QuerySmtp, codColigada);
                smtpCache.Put(key, table);
            }

            // Reached only when neither the company row nor the global row exists.
            if (table.Rows.Count == 0)
                throw new SOLRITRAApplicationException(string.Format("Parâmetros do servidor de e-mail (SMTP) não informados para a coligada {0}.", codColigada));

            return table.Rows[0];
        }

        public void ClearCache()
        {
            smtpCache.Clear<DataTable>();
        }

        /// <summary> Cliente SMTP com os parâmetros da coligada. </summary>
        public SOLRITRAMail GetMailer(int codColigada)
        {
            var row = GetSmtpRow(codColigada);

            // The password is stored encrypted; an empty one is passed on without decrypting.
            string password = SOLRITRAConvert.ToString(row["SENHA"], string.Empty);
            if (!string.IsNullOrEmpty(password))
                password = new SOLRITRACriptografia().DecryptStringConn(password);

            // AUTENTICA and USARSSL are "T"/"F" flags, and null counts as "F", i.e. false.
            return new SOLRITRAMail(
                SOLRITRAConvert.ToString(row["AUTENTICA"], "F") == "T",
                GetUseMailUserAsSender(),
                SOLRITRAConvert.ToString(row["SERVIDOR"], string.Empty),
                SOLRITRAConvert.ToString(row["USUARIO"], string.Empty),
                password,
                SOLRITRAConvert.ToString(row["DOMINIO"], string.Empty),
                SOLRITRAConvert.ToInt32(row["PORTA"]),
                SOLRITRAConvert.ToString(row["USARSSL"], "F") == "T");
        }

        /// <summary> GPARAMS.USARUSUARIOCOMOREMETENTEEMAIL. </summary>
        public bool GetUseMailUserAsSender()
        {
            // Only the value 1 turns this on; null or any other value gives false.
            return GParams.CachedGParams.Usarusuariocomoremetenteemail == 1;
        }

        /// <summary> Remetente padrão (GPARAMS.DEFAULTSENDERMAIL); sem ele, o sistema. </summary>
        public SOLRITRAMailSender GetMailSender()
        {
            int? sender = GParams.CachedGParams.Defaultsendermail;
            // A null value, or a number outside the enum, falls back to the system sender.
            return sender.HasValue && Enum.IsDefined(typeof(SOLRITRAMailSender), sender.Value)
                ? (SOLRITRAMailSender)sender.Value
                : SOLRITRAMailSender.System;
        }

        #endregion

        #region Remetentes

        public void GetUserMail(string codUsuario, out string senderName, out string senderAddr)
        {
            // When the user has no row, name and address come back empty, and GetSenderValues then
            // rejects the blank address.
            DataTable user = DBS.QuerySelectUnSec("GUSUARIO", "SELECT NOME, EMAIL FROM GUSUARIO (NOLOCK) WHERE CODUSUARIO = :1", codUsuario);
            senderName = user.Rows.Count > 0 ? SOLRITRAConvert.ToString(user.Rows[0]["NOME"], string.Empty) : string.Empty;
            senderAddr = user.Rows.Count > 0 ? SOLRITRAConvert.ToString(user.Rows[0]["EMAIL"], string.Empty) : string.Empty;
        }

        public void GetCompanyMail(int coligada, out string senderName, out string senderAddr)
        {
            var row = GetSmtpRow(coligada);
            senderName = SOLRITRAConvert.ToString(row["NOMEREMETENTE"], string.Empty);
            senderAddr = SOLRITRAConvert.ToString(row["EMAILREMETENTE"], string.Empty);
        }

        public void GetSystemMail(out string senderName, out string senderAddr)
        {
            // The system sender is the sender configured on the global row (coligada 0).
            GetCompanyMail(ColigadaGlobal, out senderName, out senderAddr);
        }

        public void GetSenderValues(SOLRITRAMailSender sender, int codColigada, string codUsuario, out string senderName, out string senderAddr)
        {
            // This overload also uses the record's company as the company whose mail settings give
            // the sender.
            GetSenderValues(sender, codColigada, codUsuario, out senderName, out senderAddr, codColigada);
        }

        /// <summary> Nome e endereço do remetente do tipo informado. </summary>
        /// <param name="codColigadaMailer">Coligada cujos parâmetros de e-mail dão o remetente da coligada.</param>
        public void GetSenderValues(SOLRITRAMailSender sender, int codColigada, string codUsuario, out string senderName, out string senderAddr, int codColigadaMailer)
        {
            // Company reads the sender from codColigadaMailer, while GlobalCompany and System both
            // read the coligada 0 row.
            switch (sender)
            {
                case SOLRITRAMailSender.User:
                    GetUserMail(codUsuario, out senderName, out senderAddr);
                    break;
                case SOLRITRAMailSender.Company:
                    GetCompanyMail(codColigadaMailer, out senderName, out senderAddr);
                    break;
                case SOLRITRAMailSender.GlobalCompany:
                case SOLRITRAMailSender.System:
                    GetSystemMail(out senderName, out senderAddr);
                    break;
                default:
                    throw new SOLRITRAApplicationException(string.Format("Remetente de e-mail '{0}' sem endereço.", sender));
            }

            // Checked after every sender type, so a missing user e-mail or company sender address
            // raises an error instead of returning empty.
            if (string.IsNullOrWhiteSpace(senderAddr))
                throw new SOLRITRAApplicationException(string.Format("O remetente de e-mail '{0}' não tem endereço cadastrado.", sender));
        }

        #endregion

        #region Log

        public void LogMail(string codSistema, string senderName, string senderAddr, string to, string cc, string bcc,
                            string subject, string body, Dictionary<string, byte[]> attachments, bool html)
        {
            // Logging stays off unless the flag is exactly 1, including when it is null.
            if (GParams.CachedGParams.Gravalogemail != 1)
                return;

            // Without a principal the user is empty; the same value fills CODUSUARIO and the
            // created/modified-by columns.
            string codUsuario = SOLRITRAContextManager.Principal?.Identity?.Name ?? string.Empty;
            // Nulls are stored as empty strings, and attachments are logged only by file name,
            // joined with ";" (e.g. "a.pdf;b.xml"), never by content.
            DBS.QueryExec(
                "INSERT INTO GLOGEMAIL (CODSISTEMA, CODUSUARIO, DATAENVIO, NOMEREMETENTE, EMAILREMETENTE, PARA, CC, CCO, ASSUNTO, CORPO, ANEXOS, HTML, " +
                "RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                "VALUES (:1, :2, :3, :4, :5, :6, :7, :8, :9, :10, :11, :12, :RECCREATEDBY, $DATE, :RECMODIFIEDBY, $DATE)",
                codSistema ?? string.Empty,
                codUsuario,
                DateTime.Now,
                senderName ?? string.Empty,
                senderAddr ?? string.Empty,
                to ?? string.Empty,
                cc ?? string.Empty,
                bcc ?? string.Empty,
                subject ?? string.Empty,
                body ?? string.Empty,
                string.Join(";", (attachments ?? new Dictionary<string, byte[]>()).Keys),
                html ? "T" : "F",
                codUsuario,
                codUsuario);
        }

        public void LogMail(string codSistema, string senderName, string senderAddr, List<string> to, List<string> cc, List<string> bcc,
                            string subject, string body, Dictionary<string, byte[]> attachments, bool html)
        {
            // The list overload flattens each list with Join and then shares the string overload's
            // flag check and insert.
            LogMail(codSistema, senderName, senderAddr, Join(to), Join(cc), Join(bcc), subject, body, attachments, html);
        }

        private static string Join(IEnumerable<string> addresses)
        {
            // Blank entries are dropped and a null list gives "", e.g. ["a@x", "", null, "b@y"]
            // becomes "a@x;b@y".
            return string.Join(";", (addresses ?? Enumerable.Empty<string>()).Where(a => !string.IsNullOrWhiteSpace(a)));
        }

        #endregion
    }
}
