/*
 * Reads proxy settings from system parameters and turns them into a .NET web proxy. GetProxy
 * returns null unless both server and a non-zero port are set, builds the address as server, colon
 * and port, and adds credentials only when domain, user name and password are all non-null.
 * GetProxyOrDefault falls back to the system proxy only when GetProxy throws; a null result is
 * returned unchanged.
 */
using System;
using System.Net;

namespace GARMEREL.Lib.Server
{
    public class SOLRITRASystemProxyModule : SOLRITRAModule, IRMSSystemProxyModule
    {
        /// <summary>
        /// These getters return the stored values directly, with no null or default checks.
        /// </summary>
        public virtual string GetServer()
        {
            return SOLRITRASystemParameter<string>.GetParameter(SystemParameters.SOLRITRAProxyServer).Value;
        }

        public virtual int GetPort()
        {
            return SOLRITRASystemParameter<int>.GetParameter(SystemParameters.SOLRITRAProxyPort).Value;
        }

        public virtual string GetDomain()
        {
            return SOLRITRASystemParameter<string>.GetParameter(SystemParameters.SOLRITRAProxyDomain).Value;
        }

        public virtual string GetUserName()
        {
            return SOLRITRASystemParameter<string>.GetParameter(SystemParameters.SOLRITRAProxyUsername).Value;
        }

        public virtual string GetPassword()
        {
            return SOLRITRASystemParameter<string>.GetParameter(SystemParameters.SOLRITRAProxyPassword).Value;
        }

        public virtual IWebProxy GetProxyOrDefault()
        {
            try
            {
                return GetProxy();
            }
            catch
            {
                // The system proxy comes from the current user's OS settings, and it is paired
                // here with the process's default network credentials.
                var proxy = WebRequest.GetSystemWebProxy();
                proxy.Credentials = CredentialCache.DefaultNetworkCredentials;

                return proxy;
            }
        }

        public virtual IWebProxy GetProxy()
        {
            var portNumber = SOLRITRASystemParameter<int>.GetParameter(SystemParameters.SOLRITRAProxyPort);
            var serverName = SOLRITRASystemParameter<string>.GetParameter(SystemParameters.SOLRITRAProxyServer);

            // For example, server "proxy" and port 8080 give "proxy:8080"; a port of 0 or a null
            // server gives null and no proxy.
            if (portNumber == null || portNumber.Value == default(int) || serverName.Value == null)
                return null;

            WebProxy proxy = null;
            try
            {
                proxy = new WebProxy(serverName.Value + ":" + portNumber.Value);
            }
            catch (Exception e)
            {
                // A malformed address becomes an ApplicationException, which GetProxyOrDefault
                // catches to fall back.
                throw new ApplicationException("Configurações de proxy inválidas, favor verificar estas configurações em parâmetros globais.", e);
            }

            var credentials = GetProxyCredentials();
            if (credentials != null)
                proxy.Credentials = credentials;

            return proxy;
        }

        public virtual NetworkCredential GetProxyCredentials()
        {
            var domain = SOLRITRASystemParameter<string>.GetParameter(SystemParameters.SOLRITRAProxyDomain);
            var userName = SOLRITRASystemParameter<string>.GetParameter(SystemParameters.SOLRITRAProxyUsername);
            var password = SOLRITRASystemParameter<string>.GetParameter(SystemParameters.SOLRITRAProxyPassword);

            // Only null values block credentials, so an empty domain, user name or password still
            // yields a credential.
            if (domain.Value == null || password.Value == null || userName.Value == null)
                return null;

            return new NetworkCredential(userName.Value, password.Value, domain.Value);
        }
    }
}
