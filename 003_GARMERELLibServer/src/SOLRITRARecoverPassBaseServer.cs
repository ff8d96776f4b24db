/*
 * Implements a two-step password recovery on the server. SendRecoverPassMail checks the e-mail the
 * caller typed against a stored confirmation value, makes a random key, stores only its hash
 * through SetValidationKey and mails a link carrying the plain key. RecoverPassword later checks
 * that the new password matches its confirmation, reads the stored hash through GetValidationKey,
 * verifies the caller's key against it, and only then calls UpdatePassword. Both public methods
 * first ensure a principal exists and then call InitServer. Reading and writing user data is left
 * to subclasses, since the base virtual methods throw.
 */
using System;
using System.Net;
using GARMEREL.Lib.Configuration;
using GARMEREL.Lib.Criptografia;
using GARMEREL.Lib.LoginAsService.IService;
using GARMEREL.Lib.Server.CrcBase;
using GARMEREL.Lib.Server.Properties;

namespace GARMEREL.Lib.Server
{
    [SOLRITRAServerInfo("", "")]
    public class SOLRITRARecoverPassBaseServer : SOLRITRAServer, IRMSRecoverPassBaseServer
    {
        #region IRMSRecoverPassBaseServer members

        /// <summary>
        /// RecoverPassword compares the key the caller supplies against the value returned here; a
        /// null or empty result stops recovery.
        /// </summary>
        protected virtual string GetValidationKey(SOLRITRARecoverPassArgs RecoverPassArgs)
        {
            throw new SOLRITRAApplicationException(string.Format(Properties.Resources.MetodNotOverrided.ToString(), "GetCorrectKey"));
        }

        protected virtual void UpdatePassword(SOLRITRAContext context, SOLRITRARecoverPassArgs RecoverPassArgs, string newPass, string confirmation)
        {
            throw new SOLRITRAApplicationException(string.Format(Properties.Resources.MetodNotOverrided.ToString(), "updatePassword"));
        }
        
        /// <summary>
        /// The password confirmation is checked before GetValidationKey runs, so a mismatch fails
        /// before any key is read.
        /// </summary>
        public void RecoverPassword(SOLRITRAContext context, SOLRITRARecoverPassArgs RecoverPassArgs, string newPassword, string confirmation)
        {
            CorporePrincipal principal = SOLRITRAContextManager.GetPrincipal();
            // With no principal set, one is obtained for the alias through the login-as-service
            // module and stored both as Principal and in the context data, so later remote calls
            // run under it.
            if (principal == null)
            {
                using (IRMSLoginAsServiceModule solritraLogin = SOLRITRABroker.CreateRemoteObject<IRMSLoginAsServiceModule>("SOLRITRALoginAsServiceModule"))
                {
                    principal = solritraLogin.ExecuteService(RecoverPassArgs.Alias, "RMEsqueciMinhaSenha");
                    SOLRITRAContextManager.Principal = principal;
                    SOLRITRAContextManager.SetContextData(SOLRITRAContextManager.Principal);
                }
            }



            InitServer();

            ConfirmatePassword(newPassword, confirmation);
            string Key = GetValidationKey(RecoverPassArgs);
            if (String.IsNullOrEmpty(Key))
            {
                throw new SOLRITRAApplicationException(Properties.Resources.UserNotAlterPass.ToString());
            }
            // The first argument is the stored value and the second is the plain key taken from
            // the caller's arguments.
            if (!crypto.CheckPassword(Key, RecoverPassArgs.Key))
            {
                throw new SOLRITRAApplicationException(Properties.Resources.KeyNotConfer.ToString());
            }
            UpdatePassword(context, RecoverPassArgs, newPassword, confirmation);
        }

        protected virtual string GetUserMail(SOLRITRARecoverPassArgs RecoverPassArgs)
        {
            throw new SOLRITRAApplicationException(string.Format(Properties.Resources.MetodNotOverrided.ToString(), "GetUserMail"));
        }

        /// <summary>
        /// SendRecoverPassMail compares the trimmed result, ignoring case, with the e-mail the
        /// caller typed.
        /// </summary>
        protected virtual string GetConfirmationValue(SOLRITRARecoverPassArgs RecoverPassArgs)
        {
            throw new SOLRITRAApplicationException(string.Format(Properties.Resources.MetodNotOverrided.ToString(), "GetUserMail"));
        }

        /// <summary>
        /// The returned sender is used by SendMail only when RecoverPassArgs.SenderMail is empty.
        /// </summary>
        protected virtual SOLRITRAMailSender GetSenderMail(SOLRITRARecoverPassArgs RecoverPassArgs)
        {
            throw new SOLRITRAApplicationException(string.Format(Properties.Resources.MetodNotOverrided.ToString(), "GetUserToSendMail"));
        }

        /// <summary>
        /// SendRecoverPassMail passes the hash of the generated key here, never the plain key.
        /// </summary>
        protected virtual void SetValidationKey(SOLRITRARecoverPassArgs RecoverPassArgs, string internalValue)
        {
            throw new SOLRITRAApplicationException(string.Format(Properties.Resources.MetodNotOverrided.ToString(), "SetUserInternalField"));
        }

        /// <summary>
        /// A non-empty sender string is sent with an empty string in the sender-object slot;
        /// otherwise the mailSender object is used instead.
        /// </summary>
        protected virtual void SendMail(string codSystem, int codColigada, string UserCode, string sender, string email, string subject, string Body, SOLRITRAMailSender mailSender)
        {
            using (IRMSMailServer server = SOLRITRABroker.CreateRemoteObject<IRMSMailServer>("SOLRITRAMailServer"))
            {
                if (!String.IsNullOrEmpty(sender))
                    server.Send("G", codColigada, UserCode, "", sender, email, subject, Body, true);
                else
                    server.Send("G", codColigada, UserCode, mailSender, email, subject, Body, true);
            }
        }

        /// <summary>
        /// Picks one of two templates from isLoginLdap, which SendRecoverPassMail sets before
        /// calling this; only the non-LDAP template gets the link. User and URL are HTML-encoded
        /// because they are placed inside markup.
        /// </summary>
        protected virtual string GetMailBody(SOLRITRARecoverPassArgs RecoverPassArgs, string IP, string MacName, string urlMailComplete)
        {
            string p = isLoginLdap ? 
                String.Format(Properties.Resources.MailSendLogonLdapIntegration.ToString(), WebUtility.HtmlEncode(RecoverPassArgs.User), DateTime.Now.ToString()) : 
                String.Format(Properties.Resources.MailRecoverPassKeyBody.ToString(), WebUtility.HtmlEncode(RecoverPassArgs.User), DateTime.Now.ToString(), "<a href='" + WebUtility.HtmlEncode(urlMailComplete) + "'>" + Properties.Resources.SLibInfoCliqueAqui + "</a>", WebUtility.HtmlEncode(urlMailComplete));
            return p;
        }

        protected virtual string GetMailSubject()
        {
            return Properties.Resources.MailRecoverPassKeySubject.ToString();
        }

        /// <summary>
        /// The same principal setup as RecoverPassword runs first, because the LDAP check below
        /// reads SOLRITRAContextManager.Principal.ConnectionId.
        /// </summary>
        public void SendRecoverPassMail(SOLRITRAContext context, SOLRITRARecoverPassArgs RecoverPassArgs, string email, string IP, string NameMac, string url)
        {
            CorporePrincipal principal = SOLRITRAContextManager.GetPrincipal();
            if (principal == null)
            {
                using (IRMSLoginAsServiceModule solritraLogin = SOLRITRABroker.CreateRemoteObject<IRMSLoginAsServiceModule>("SOLRITRALoginAsServiceModule"))
                {
                    principal = solritraLogin.ExecuteService(RecoverPassArgs.Alias, "RMEsqueciMinhaSenha");
                    SOLRITRAContextManager.Principal = principal;
                    SOLRITRAContextManager.SetContextData(SOLRITRAContextManager.Principal);
                }
            }

            InitServer();
            // Must run before GetMailBody, since it sets isLoginLdap.
            this.IsLogonLdapWithoutIntegration(RecoverPassArgs.User);

            string userMail = GetUserMail(RecoverPassArgs);
            string confirmationValue = GetConfirmationValue(RecoverPassArgs);
            // Both failure branches throw the same message, so the caller cannot tell a missing
            // user mail from a wrong e-mail.
            if (!String.IsNullOrEmpty(userMail))
            {
                if (confirmationValue.Trim().Equals(email?.Trim(), StringComparison.InvariantCultureIgnoreCase))
                {
                    using (IRMSHashModule Hash = CreateModule<IRMSHashModule>("SOLRITRAHashModule"))
                    {
                        //A chave é gerada pelo servidor e só segue no link do e-mail, no lugar da que o chamador pôs no link
                        string key = Guid.NewGuid().ToString("N");
                        // Only this hash is kept; the plain key exists only in the URL built
                        // below.
                        string internalValue = Hash.GeneratePasswordWithDefinedHashAlgorithm(key);
                        SetValidationKey(RecoverPassArgs, internalValue);
                        // Replaces every occurrence of the caller's key in url. For example,
                        // "...?k=abc" with Key "abc" becomes "...?k=" followed by the 32 hex
                        // digits of the new Guid.
                        url = url.Replace(RecoverPassArgs.Key, key);
                    }

                    string Body = GetMailBody(RecoverPassArgs, IP, NameMac, url);

                    string subject = GetMailSubject();

                    //GetSenderMail altera o Alias da Coligada e o Email que faz o envio do e-mail dependendo do que for definido pelo construtor do form no cliente 
                    SOLRITRAMailSender type = GetSenderMail(RecoverPassArgs);


                    //Envia o e-mail com as alterações feitas dependendo do que for definido pelo construtor do form no cliente
                    SendMail("W", RecoverPassArgs.CodColigada, RecoverPassArgs.User, RecoverPassArgs.SenderMail, userMail, subject, Body, type);
                }
                else
                {
                    throw new SOLRITRAApplicationException(Properties.Resources.SLibEMailSendTokenEmailNoUser.ToString());
                }
            }
            else
            {
                throw new SOLRITRAApplicationException(Properties.Resources.SLibEMailSendTokenEmailNoUser.ToString());
            }
        }

        /// <summary>		
        /// Retorna se o login é com LDAP sem integraçao
        /// </summary>
        private void IsLogonLdapWithoutIntegration(string userCode)
        {
            // The result is stored in the field instead of returned, so GetMailBody can read it.
            using (IRMSLoginServer SOLRITRALogin = SOLRITRABroker.CreateRemoteObject<IRMSLoginServer>("SOLRITRALoginServer"))
            {
                this.isLoginLdap = SOLRITRALogin.IsLogonLdapWithoutIntegration(SOLRITRAContextManager.Principal.ConnectionId, userCode, true);
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// string.Equals here is ordinal and case-sensitive, so "Abc" and "abc" do not match.
        /// </summary>
        private void ConfirmatePassword(string pass, string confirm)
        {
            if (!pass.Equals(confirm))
                throw new SOLRITRAApplicationException(Resources.SLibNovaSenhaEConfirmacaoDevemSerIguais);
        }

        #endregion

        #region private fields

        /// <summary>
        /// One instance per server object, used only to check recovery keys in RecoverPassword.
        /// </summary>
        private readonly SOLRITRACriptografia crypto = new SOLRITRACriptografia();
        /// <summary>
        /// Starts false, so GetMailBody uses the link template unless the LDAP check has set it.
        /// </summary>
        private bool isLoginLdap = false;

        #endregion
    }
}
