/*
 * Serves LDAP requests: it authenticates users, checks groups, creates and deletes accounts,
 * manages passwords and reports account flags. Each public method gets an IRMSLdapProvider from
 * SOLRITRALdapProvider.GetProvider. The flag comes from the caller for Authenticate and from the
 * cached database parameter Ldapsenabled for the rest. Apart from Authenticate and VerifyGroup,
 * failures are caught and the exception message is returned, so an empty string means success. The
 * three account-status queries read the admin credentials from the cached parameters instead of
 * taking them as arguments.
 */
using System;
using System.Data;
using System.Collections.Generic;
using GARMEREL.Lib.GParams;
using GARMEREL.Lib.Criptografia;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Gerencia validações da autenticação com servidor Lightweight Directory Access Protocol
    /// </summary>
    [SOLRITRAServerInfo("", "")]
    public class SOLRITRALdapServer : SOLRITRAServer, IRMSLdapServer
    {
        /// <summary>
        /// Valida se o Login e a senha estão corretos com o servidor LDAP
        /// </summary>
        /// <param name="ldapPath">Caminho para o servidor</param>
        /// <param name="username">Usuário</param>
        /// <param name="password">Senha</param>
        /// <returns>String vazia caso ok, caso contrário mensagem de erro</returns>
        public string Authenticate(string ldapPath, string username, string password)
        {
            // This overload always uses the non-SSL provider and does not read the LDAPS
            // parameter.
            return this.InternalAuthenticate(ldapPath, username, password, false);
        }

		/// <summary>
		/// Valida se o Login e a senha estão corretos com o servidor LDAP
		/// </summary>
		/// <param name="ldapPath">Caminho para o servidor</param>
		/// <param name="username">Usuário</param>
		/// <param name="password">Senha</param>
		/// <param name="LDAPSEnabled">Enable LDAP with SSL Key</param>
		/// <returns>String vazia caso ok, caso contrário mensagem de erro</returns>
		public string Authenticate(string ldapPath, string username, string password, bool LDAPSEnabled)
        {
            return this.InternalAuthenticate(ldapPath, username, password, LDAPSEnabled);
        }

        /// <summary>
        /// A false result from the provider returns a resource message. An exception is rethrown as
        /// SOLRITRAApplicationException with the original message appended, unlike the other
        /// methods, which return the message.
        /// </summary>
        private string InternalAuthenticate(string ldapPath, string username, string password, bool LDAPSEnabled)
        {
            IRMSLdapProvider LdapProvider = SOLRITRALdapProvider.GetProvider(LDAPSEnabled);
            try
            {
                if (!LdapProvider.Authenticate(ldapPath, username, password))
                    return Properties.Resources.SLibValidLDAPErroDesconhecido;
                return string.Empty; //retornar nulo, mas retorna cadeia vazia para evitar que LCM sob Linux não funcione.
            }
            catch (Exception e)
            {
                throw new SOLRITRAApplicationException(Properties.Resources.SLibValidLDAPErroAutenticandoUsuario + e.Message);
            }
        }

        /// <summary>
        /// There is no try block here, so provider exceptions reach the caller, and the provider's
        /// string is returned unchanged.
        /// </summary>
        public string VerifyGroup(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string groupName)
        {
            IRMSLdapProvider LdapProvider = SOLRITRALdapProvider.GetProvider(this.GetLDAPSEnabled());
            return LdapProvider.VerifyGroup(ldapPath, ldapAdminUserName, ldapAdminPassword,
                                       groupName);
        }

        /// <summary>
        /// userData holds name=value pairs separated by ';'. Each name becomes a column of a
        /// one-row "GUSUARIO" table, and the provider receives that row.
        /// </summary>
        public string CreateUserAccount(string ldapPath, string ldapAdminUserName, string ldapAdminPassword,
            string userName, string password, string userData)
        {
            IRMSLdapProvider LdapProvider = SOLRITRALdapProvider.GetProvider(this.GetLDAPSEnabled());
            try
            {
                DataTable parameters = new DataTable("GUSUARIO");
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                foreach (string entry in userData.Split(';'))
                {
                    string pair = entry;
                    // A quoted entry loses its first and last characters, so "\"a=1\"" becomes
                    // "a=1". An empty entry, for example from a trailing ';', throws here, and the
                    // catch returns the message.
                    if (entry[0] == '"')
                        pair = entry.Substring(1, entry.Length - 2);
                    // Only the text before the first '=' and the text between the first and second
                    // '=' are used, so "x=a=b" stores "a". An entry without '=' throws and its
                    // message is returned.
                    string name = pair.Split('=')[0];
                    string value = pair.Split('=')[1];
                    // A duplicate name makes Dictionary.Add throw, which ends the method with that
                    // error message before the provider is called.
                    dictionary.Add(name, value);
                    parameters.Columns.Add(name);
                }
                DataRow row = parameters.NewRow();
                foreach (KeyValuePair<string, string> keyValuePair in dictionary)
                    row[keyValuePair.Key] = keyValuePair.Value;
                parameters.Rows.Add(row);
                // The table is only used to shape the row, and parameters.Rows.Add attaches the
                // row before it is passed.
                LdapProvider.CreateUserAccount(ldapPath, ldapAdminUserName, ldapAdminPassword, userName, password, row);
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        public string AddUserToGroup(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string userName,
                                    string groupName)
        {
            IRMSLdapProvider LdapProvider = SOLRITRALdapProvider.GetProvider(this.GetLDAPSEnabled());
            try
            {
                LdapProvider.AddUserToGroup(ldapPath, ldapAdminUserName, ldapAdminPassword, userName, groupName);
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// A false result from the provider becomes the generic unknown-error resource message,
        /// while an exception returns its own message.
        /// </summary>
        public string ChangePassword(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string userName, string oldPassword, string newPassword)
        {
            IRMSLdapProvider LdapProvider = SOLRITRALdapProvider.GetProvider(this.GetLDAPSEnabled());
            try
            {
                if (!LdapProvider.ChangePassword(ldapPath, ldapAdminUserName, ldapAdminPassword, userName, oldPassword, newPassword))
                    return Properties.Resources.SLibValidLDAPErroDesconhecido;
                return string.Empty;
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        public string DeleteUserAccount(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string userName)
        {
            IRMSLdapProvider LdapProvider = SOLRITRALdapProvider.GetProvider(this.GetLDAPSEnabled());
            try
            {
                LdapProvider.DeleteUserAccount(ldapPath, ldapAdminUserName, ldapAdminPassword, userName);
                return string.Empty;
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// O usuário tem que alterar a senha no proximo logon
        /// </summary>
        /// <param name="ldapPath"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        public string GetChangePasswordOnNextLogin(string ldapPath, string userName)
        {
            // Returns the literal "true" or "false". On failure it returns the exception text, so
            // callers should compare against those two literals.
            try
            {
                IRMSLdapProvider LdapProvider = SOLRITRALdapProvider.GetProvider(this.GetLDAPSEnabled());
                string ldapAdminUserName, ldapAdminPassword;
                // These admin credentials come from the cached parameters, not from the caller,
                // and the same holds for IsAccountLocked and IsAccountExpired.
                this.GetLDAPAdminUserNameAndPassword(out ldapAdminUserName, out ldapAdminPassword);
                if (LdapProvider.GetChangePasswordOnNextLogin(ldapPath, ldapAdminUserName, ldapAdminPassword, userName))
                    return "true";
                else
                    return "false";
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// A conta do usuário foi bloqueada
        /// </summary>
        /// <param name="ldapPath"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        public string IsAccountLocked(string ldapPath, string userName)
        {
            try
            {
                IRMSLdapProvider LdapProvider = SOLRITRALdapProvider.GetProvider(this.GetLDAPSEnabled());
                string ldapAdminUserName, ldapAdminPassword;
                this.GetLDAPAdminUserNameAndPassword(out ldapAdminUserName, out ldapAdminPassword);
                if (LdapProvider.IsAccountLocked(ldapPath, ldapAdminUserName, ldapAdminPassword, userName))
                    return "true";
                else
                    return "false";
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// A conta do usuário expirou
        /// </summary>
        /// <param name="ldapPath"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        public string IsAccountExpired(string ldapPath, string userName)
        {
            try
            {
                IRMSLdapProvider LdapProvider = SOLRITRALdapProvider.GetProvider(this.GetLDAPSEnabled());
                string ldapAdminUserName, ldapAdminPassword;
                this.GetLDAPAdminUserNameAndPassword(out ldapAdminUserName, out ldapAdminPassword);
                if (LdapProvider.IsAccountExpired(ldapPath, ldapAdminUserName, ldapAdminPassword, userName))
                    return "true";
                else
                    return "false";
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// InitServer must run first so that DBS is ready before it is given to the parameter
        /// module.
        /// </summary>
        private void GetLDAPAdminUserNameAndPassword(out string LDAPadminUserName, out string LDAPadminPassword)
        {
            this.InitServer();
            IGParamsModule GlbGParamsModule = SOLRITRABroker.CreateObject<IGParamsModule>("GPARAMSModule");
            GlbGParamsModule.SetDbServices(this.DBS, null);

            LDAPadminUserName = SOLRITRAConvert.ToString(GlbGParamsModule.CachedGParams.Ldapadminusername);

            SOLRITRACriptografia SolritraCriptografia = new SOLRITRACriptografia();

            // The password is decrypted only when a value is stored; an empty or missing value
            // gives an empty password without calling Decrypt.
            if (!string.IsNullOrEmpty(SOLRITRAConvert.ToString(GlbGParamsModule.CachedGParams.Ldapadminpassword, string.Empty)))
                LDAPadminPassword = SolritraCriptografia.Decrypt(Convert.ToString(GlbGParamsModule.CachedGParams.Ldapadminpassword), "LDAP");
            else
                LDAPadminPassword = string.Empty;
        }

        /// <summary>
        /// Reads the LDAPS flag from the cached parameters on every call; only the value 1 selects
        /// the SSL provider. The module is disposed by the using block.
        /// </summary>
        private bool GetLDAPSEnabled()
        {
			this.InitServer();
			using (IGParamsModule GlbGParamsModule = SOLRITRABroker.CreateObject<IGParamsModule>("GParamsModule"))
            {
                GlbGParamsModule.SetDbServices(this.DBS, null);
                return SOLRITRAConvert.ToInt32(GlbGParamsModule.CachedGParams.Ldapsenabled) == 1;
            }
        }
    }
}
