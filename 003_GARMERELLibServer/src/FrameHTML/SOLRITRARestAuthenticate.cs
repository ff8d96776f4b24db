/*
 * Logs the current context in with service credentials from configuration unless a principal is
 * already authenticated. Authenticate gets a login server from the broker and sends it the current
 * alias, the configured user and password, and the host name. An OK code stores the returned
 * principal as the context principal and context data; any other code throws an application
 * exception with the server's message.
 */
using System;
using System.Security.Principal;
using System.Security.Claims;
using System.Net;
using System.Xml.Schema;
using GARMEREL.Lib;
using System.ServiceModel;

namespace GARMEREL.Lib.Server.FrameHTML
{
    public class SOLRITRARestAuthenticate
    {

        private bool IsAuthenticated()
        {
            if (SOLRITRAContextManager.IsAuthenticated())
                return true;

            return false;
        }

        /// <summary>
        /// Executa autenticação através do IRMSServerLogin utilizando credenciais de serviço
        /// </summary>
        /// <exception cref="SOLRITRAApplicationException">Erro de login</exception>
        public void Authenticate()
        {
            // Returning early here skips the login round trip, so repeated calls after a success
            // do not log in again.
            if (IsAuthenticated()) return;

            SOLRITRALoginErrorCode errorCode;
            string UserName;
            string Password;
            string Message;
            IRMSLoginServer LoginServer = SOLRITRABroker.CreateServerLogin();

            string machineName = SOLRITRAUtils.GetCurrentAliasWithoutPrincipal();

            // Both credentials come from these two configuration keys, which the failure message
            // names.
            UserName = SOLRITRAConfigOptions.GetStringValue("FrameHTMLUser");
            Password = SOLRITRAConfigOptions.GetStringValue("FrameHTMLPassword");

            CorporePrincipal corporePrincipal =
                LoginServer.ExecuteWindows(
                    machineName,
                    UserName,
                    Password,
                    Dns.GetHostName(),
                    out errorCode,
                    out Message
                );

            if (errorCode == SOLRITRALoginErrorCode.OK)
            {
                // The principal is stored first because SetContextData is handed the value just
                // assigned.
                SOLRITRAContextManager.Principal = corporePrincipal;
                SOLRITRAContextManager.SetContextData(SOLRITRAContextManager.Principal);
            }
            else
            {
                throw new SOLRITRAApplicationException("Login failed for username and password informed in 'FrameHTMLUser' and 'FrameHTMLPassword' keys at GARMEREL.Host.exe.config! " + Environment.NewLine + Message);
            }
        }
    }
}
