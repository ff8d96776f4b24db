/*
 * Resolves the Fluig colleague ID for an application user and maps user codes to and from the
 * identifier Fluig uses for them. Results are cached per database for ten minutes. On a cache
 * miss, GetColleagueID either queries the Fluig ColleagueService over SOAP, when SAML integration
 * is on, or reads USERID from GUSUARIO directly. GetProxy supplies the outbound proxy for every
 * SOAP client created here. ClearCache recomputes the same key from the stored Fluig parameters,
 * so it depends on GetColleagueID using the same hashing. VerificaConexaoFluig makes one
 * authenticated call to report whether the given server answers.
 */
using System;
using System.Net;
using System.Data;
using System.Collections.Concurrent;

using GARMEREL.Lib;
using GARMEREL.Lib.Cache;
using GARMEREL.Lib.Server;
using GARMEREL.Lib.Configuration;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Interfaces;
using GARMEREL.Lib.Server.ColleagueService;

namespace GARMEREL.Lib.Server
{
    [SOLRITRAServerInfo("", "")]
    public class SOLRITRAFluigIntegrationServer : SOLRITRAServer, IRMSFluigIntegrationServer
    {
        /// <summary>
        /// Shared by all instances of this server; entries expire after ten minutes and are kept
        /// apart per database. Each entry maps the string form of a hash to a one-item dictionary
        /// keyed by that same integer hash.
        /// </summary>
        private static readonly IRMSCacheService colleagueIDCache = CacheService.CreateTimedCache(typeof(SOLRITRAFluigIntegrationServer), "colleagueIDCache", TimeSpan.FromMinutes(10), false, CacheIsolation.IsolatedByDataBase, true);
        /// <summary>
        /// Builds the proxy from the first row of the company's Google parameters when codColigada
        /// is positive and ServerProxy is filled. In every other case, including an empty table, it
        /// returns the system proxy with the process's default network credentials.
        /// </summary>
        private IWebProxy GetProxy(int codColigada)
        {
            if (codColigada > 0)
            {
                using (IRMSGoogleParametersServer svrGoogleParameters = SOLRITRABroker.CreateServer<IRMSGoogleParametersServer>("SOLRITRAGoogleParametersServer"))
                using (DataTable tblParameters = svrGoogleParameters.GetParameters(Convert.ToInt16(codColigada)))
                {
                    if (tblParameters != null && tblParameters.Rows.Count > 0)
                    {
                        DataRow row = tblParameters.Rows[0];
                        string serverProxy = Convert.ToString(row["ServerProxy"]);
                        string userProxy = Convert.ToString(row["UserProxy"]);
                        int portProxy = SOLRITRAConvert.ToInt32(row["PortProxy"], 0);
                        string passwordProxy = Convert.ToString(row["PasswordProxy"]);
                        string domain = Convert.ToString(row["Domain"]);

                        if (!String.IsNullOrEmpty(serverProxy))
                        {
                            string address = serverProxy;
                            // A positive port is appended: server "proxy" with port 3128 becomes
                            // "proxy:3128". A missing or non-numeric port converts to 0 and leaves
                            // the bare server name.
                            if (portProxy > 0)
                                address += ":" + portProxy.ToString();

                            IWebProxy proxy = new WebProxy(address);

                            // Credentials are attached only when both the user and the stored
                            // password are present; otherwise the proxy carries no credentials.
                            if (!String.IsNullOrEmpty(userProxy) && !String.IsNullOrEmpty(passwordProxy))
                            {
                                string decryptPassword = null;
                                // A decryption failure is swallowed and leaves the password null,
                                // and the credential is still built with the user name.
                                try
                                {
                                    Criptografia.SOLRITRACriptografia c = new Criptografia.SOLRITRACriptografia();
                                    decryptPassword = c.DecryptStringConn(passwordProxy);
                                }
                                catch { }
                                if (!String.IsNullOrEmpty(domain))
                                    proxy.Credentials = new NetworkCredential(userProxy, decryptPassword, domain);
                                else
                                    proxy.Credentials = new NetworkCredential(userProxy, decryptPassword);
                            }

                            return proxy;
                        }
                    }
                }
            }

            IWebProxy p = WebRequest.GetSystemWebProxy();
            p.Credentials = CredentialCache.DefaultNetworkCredentials;
            return p;
        }

        /// <summary>
        /// Produces the cache key by hashing the concatenation of server address, company id and
        /// user code; for example, address A, company 12 and user u hash the string "A12u".
        /// ClearCache must use this exact formula to find the same entry.
        /// </summary>
        private int GetHashCode(SOLRITRAFluigConfig configuration, int companyId, string userID)
        {
            return (configuration.FluigServerAddress + companyId.ToString() + userID).GetHashCode();
        }

        /// <summary>
        /// Uses the administrator fallback when no colleague can be matched.
        /// </summary>
        public string GetColleagueID(SOLRITRAFluigConfig configuration, int companyId, string userID)
        {
            return GetColleagueID(configuration, companyId, userID, /*returnAdmUser*/true);
        }

        public string GetColleagueID(SOLRITRAFluigConfig configuration, int companyId, string userID, bool returnAdmUser)
        {
            string colleagueID = string.Empty;
            int hashCode = GetHashCode(configuration, companyId, userID);
            // A cache hit requires both that the key exists and that its inner dictionary holds
            // the same hash, which is the only shape stored below.
            var colleagueIDList = colleagueIDCache.Get<ConcurrentDictionary<int, string>>(hashCode.ToString());
            if (colleagueIDCache.Contains<ConcurrentDictionary<int, string>>(hashCode.ToString()) && colleagueIDList.TryGetValue(GetHashCode(configuration, companyId, userID), out colleagueID))
            {
                return colleagueID;
            }
            else
            {
                // On a miss, InitServer runs before the broker and DBS are used.
                InitServer();
                using (IRMSSAMLIntegration svrSAML = SOLRITRABroker.CreateServer<IRMSSAMLIntegration>("RMSSAMLIntegration"))
                {
                    // With SAML on, the user is searched in three steps, stopping at the first
                    // result with a non-empty colleagueId: by USERIDFLUIGIDENTITY, then by USERID,
                    // then by e-mail. Without SAML, the USERID column is taken as the colleague
                    // ID.
                    if (svrSAML.UseSAMLIntegration())
                    {
                        string address = configuration.FluigServerAddress;
                        // A trailing slash is ensured so the service path joins cleanly; a base
                        // ending in "/fluig" becomes "/fluig/webdesk/ColleagueService".
                        if (!address.EndsWith("/"))
                            address += "/";

                        using (ColleagueServiceService colleagueService = new ColleagueServiceService())
                        {
                            colleagueService.Proxy = GetProxy(companyId);
                            colleagueService.Url = string.Format("{0}webdesk/ColleagueService", address);

                            DataTable dtlUsuario = DBS.QuerySelectWithKey("GUSUARIO", "SELECT USERIDFLUIGIDENTITY,EMAIL,USERID FROM GUSUARIO (NOLOCK) WHERE CODUSUARIO = :CODUSUARIO", userID);
                            // When GUSUARIO has no row for the user, colleagueID stays empty and
                            // the administrator fallback below applies.
                            if (dtlUsuario.Rows.Count > 0)
                            {
                                var colleagues = colleagueService.getColleague(configuration.FluigAdmUserName, configuration.FluigAdmUserPassword, companyId, dtlUsuario.Rows[0]["USERIDFLUIGIDENTITY"].ToString());

                                if (colleagues.Length > 0 && !String.IsNullOrEmpty(colleagues[0].colleagueId))
                                    colleagueID = colleagues[0].colleagueId;
                                else
                                {
                                    colleagues = colleagueService.getColleague(configuration.FluigAdmUserName, configuration.FluigAdmUserPassword, companyId, dtlUsuario.Rows[0]["USERID"].ToString());
                                    if (colleagues.Length > 0 && !String.IsNullOrEmpty(colleagues[0].colleagueId))
                                        colleagueID = colleagues[0].colleagueId;
                                    else
                                    {
                                        colleagues = colleagueService.getColleaguesMail(configuration.FluigAdmUserName, configuration.FluigAdmUserPassword, companyId, dtlUsuario.Rows[0]["EMAIL"].ToString());
                                        if (colleagues.Length > 0 && !String.IsNullOrEmpty(colleagues[0].colleagueId))
                                            colleagueID = colleagues[0].colleagueId;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        colleagueID = DBS.QueryValue(string.Empty, "SELECT USERID FROM GUSUARIO (NOLOCK) WHERE CODUSUARIO = :CODUSUARIO", userID).ToString();
                    }
                }

                // Only a resolved ID is cached. The administrator fallback is returned without
                // being stored, so the next call for that user queries again.
                if (!String.IsNullOrEmpty(colleagueID))
                {
                    colleagueIDList = new ConcurrentDictionary<int, string>();
                    colleagueIDList.TryAdd(GetHashCode(configuration, companyId, userID), colleagueID);
                    colleagueIDCache.Put(hashCode.ToString(), colleagueIDList);
                }
                else
                {
                    // The fallback searches by e-mail using the administrator login. If that finds
                    // nothing usable, the login itself is returned. With returnAdmUser false, the
                    // empty string is returned.
                    if (returnAdmUser)
                    {
                        using (ColleagueServiceService colleagueService = new ColleagueServiceService())
                        {
                            string address = configuration.FluigServerAddress;
                            if (!address.EndsWith("/"))
                                address += "/";

                            colleagueService.Proxy = GetProxy(companyId);
                            colleagueService.Url = string.Format("{0}webdesk/ColleagueService", address);
                            var colleagues = colleagueService.getColleaguesMail(configuration.FluigAdmUserName, configuration.FluigAdmUserPassword, companyId, configuration.FluigAdmUserName);
                            if (colleagues.Length > 0 && !String.IsNullOrEmpty(colleagues[0].colleagueId))
                                colleagueID = colleagues[0].colleagueId;
                            else
                                colleagueID = configuration.FluigAdmUserName;
                        }
                    }
                }

                return colleagueID;
            }
        }

        /// <summary>
        /// Metodo para verificar se existe conexão com o Fluig usando as configurações passadas por parâmetro
        /// </summary>
        /// <param name="fluigServerAddress"></param>
        /// <param name="fluigCompanyId"></param>
        /// <param name="fluigAdmUserName"></param>
        /// <param name="fluigAdmUserPassword"></param>
        /// <returns>string com o retorno da verificação</returns>
        public string VerificaConexaoFluig(string fluigServerAddress, int fluigCompanyId, string fluigAdmUserName, string fluigAdmUserPassword)
        {
            // Success means only that the authenticated getColleaguesMail call returned without
            // throwing; its result is ignored. Any exception, including proxy or credential
            // errors, becomes the formatted error text instead of propagating.
            try
            {
                using (ColleagueServiceService colleagueService = new ColleagueServiceService())
                {
                    string address = fluigServerAddress;
                    if (!address.EndsWith("/"))
                        address += "/";

                    colleagueService.Proxy = GetProxy(fluigCompanyId);
                    colleagueService.Url = string.Format("{0}webdesk/ColleagueService", address);
                    colleagueService.getColleaguesMail(fluigAdmUserName, fluigAdmUserPassword, fluigCompanyId, fluigAdmUserName);

                    return Properties.Resources.SLibVerificaConexaoFluig;
                }
            }
            catch (Exception ex)
            {
                return String.Format(GARMEREL.Lib.Server.Properties.Resources.SLibFluigIntegrationServerCheckConnectionError, ex.Message);
            }
        }

        /// <summary>
        /// Returns USERIDFLUIGIDENTITY when SAML integration is active and USERID otherwise, which
        /// is the same column choice GetColleagueID uses for its first lookup.
        /// </summary>
        public string GetMatriculaByCodUsuario(string codUsuario)
        {
            InitServer();
            using (IRMSSAMLIntegration svrSAML = SOLRITRABroker.CreateServer<IRMSSAMLIntegration>("RMSSAMLIntegration"))
            {
                if (svrSAML.UseSAMLIntegration())
                    return Convert.ToString(DBS.QueryValue(string.Empty, "SELECT USERIDFLUIGIDENTITY FROM GUSUARIO (NOLOCK) WHERE CODUSUARIO = :CODUSUARIO", codUsuario));
                else
                    return Convert.ToString(DBS.QueryValue(string.Empty, "SELECT USERID FROM GUSUARIO (NOLOCK) WHERE CODUSUARIO = :CODUSUARIO", codUsuario));
            }
        }

        /// <summary>
        /// Reverse of GetMatriculaByCodUsuario, so both must agree on which column applies in the
        /// SAML and non-SAML cases.
        /// </summary>
        public string GetCodUsuarioByMatricula(string matricula)
        {
            InitServer();
            using (IRMSSAMLIntegration svrSAML = SOLRITRABroker.CreateServer<IRMSSAMLIntegration>("RMSSAMLIntegration"))
            {
                if (svrSAML.UseSAMLIntegration())
                    return Convert.ToString(DBS.QueryValue(string.Empty, "SELECT CODUSUARIO FROM GUSUARIO (NOLOCK) WHERE USERIDFLUIGIDENTITY = :USERIDFLUIGIDENTITY", matricula));
                else
                    return Convert.ToString(DBS.QueryValue(string.Empty, "SELECT CODUSUARIO FROM GUSUARIO (NOLOCK) WHERE USERID = :USERID", matricula));
            }
        }

        /// <summary>
        /// Removes a user's cached colleague ID for the company id stored in the Fluig parameters;
        /// entries cached under a different company id produce a different key and are not matched.
        /// </summary>
        public void ClearCache(string userName)
        {
            InitServer();
            using (SOLRITRAFluigMod fluigMod = this.CreateModule<SOLRITRAFluigMod>())
            {
                SOLRITRAFluigConfig fluigConfig = new SOLRITRAFluigConfig();
                // GetParamsFluig loads and validates the stored configuration and throws when it
                // is incomplete or the administrator login fails.
                fluigConfig = fluigMod.GetParamsFluig(fluigConfig);

                int keyCache = GetHashCode(fluigConfig, fluigConfig.FluigCompanyId, userName);
                ConcurrentDictionary<int, string> colleagueIDList = colleagueIDCache.Get<ConcurrentDictionary<int, string>>(keyCache.ToString());
                if (colleagueIDList != null)
                    colleagueIDCache.ClearKey<string, ConcurrentDictionary<int, string>>((string key) =>
                    {
                        return key.Contains(keyCache.ToString());
                    });
            }
        }
    }
}
