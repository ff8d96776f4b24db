using System;
using System.IO;
using System.Net;
using System.Text;
using GARMEREL.Lib.ConfigOptions;
using GARMEREL.Lib.Server;
using Newtonsoft.Json.Linq;

namespace GARMEREL.Lib.Communication.FluigIdentity
{
    /// <summary>
    /// Login no Fluig Identity ("SOLRITRAFluigIdentityServer"): envia usuário e senha à empresa configurada no Fluig Identity
    /// (baseAddress e companyId da configuração lida pelo RMSSAMLIntegration) em POST rest/v1/login; 200 aceita, 401/403 recusa.
    /// Sem Fluig Identity configurado, nenhum usuário é aceito. Com TRACEFLUIGIDENTITY o envio vai para o trace (sem a senha).
    /// </summary>
    [SOLRITRAServerInfo()]
    public class SOLRITRAFluigIdentityServer : SOLRITRAServer, IRMSFluigIdentityServer
    {
        #region IRMSFluigIdentityServer

        public bool ValidateUser(string username, string password)
        {
            string baseAddress, companyId;
            using (IRMSSAMLIntegration saml = SOLRITRABroker.CreateServer<IRMSSAMLIntegration>("RMSSAMLIntegration"))
            {
                baseAddress = saml.GetBaseAddress();
                companyId = saml.GetCompanyID();
            }
            if (string.IsNullOrWhiteSpace(baseAddress))
                return false;

            string url = baseAddress.TrimEnd('/') + "/rest/v1/login";
            if (Settings.Default.GetValue<bool>(RMSCONFIGOPTIONSENUM.TRACEFLUIGIDENTITY))
                System.Diagnostics.Trace.WriteLine(string.Format("Fluig Identity: POST {0} (empresa {1}, usuário {2})", url, companyId, username));

            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/json";
            byte[] corpo = Encoding.UTF8.GetBytes(new JObject { ["companyId"] = companyId, ["username"] = username, ["password"] = password }.ToString());
            using (Stream stream = request.GetRequestStream())
                stream.Write(corpo, 0, corpo.Length);
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                    return response.StatusCode == HttpStatusCode.OK;
            }
            catch (WebException e) when (e.Response is HttpWebResponse resposta &&
                (resposta.StatusCode == HttpStatusCode.Unauthorized || resposta.StatusCode == HttpStatusCode.Forbidden))
            {
                return false;
            }
        }

        #endregion
    }
}
