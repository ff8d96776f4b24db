using GARMEREL.Lib.Server;
using Nemiro.OAuth;
using Newtonsoft.Json.Linq;

namespace GARMEREL.Lib.Login.OAuth2.Clients
{
    /// <summary>
    /// Cliente OAuth2 do Azure AD: além do UserInfo, lê o UPN (userPrincipalName) do usuário
    /// no endereço configurado (ex.: Microsoft Graph /me).
    /// </summary>
    public class AzureAdClient : SOLRITRAOAuth2Client
    {
        public AzureAdClient(string clientId, string clientSecret, string authorizeEndpoint,
            string tokenEndpoint, string userInfoEndpoint, string upnEndpoint)
            : base(clientId, clientSecret, authorizeEndpoint, tokenEndpoint, userInfoEndpoint)
        {
            UPNEndpoint = upnEndpoint;
        }

        /// <summary>
        /// Endereço que devolve o UPN do usuário.
        /// </summary>
        public string UPNEndpoint { get; private set; }

        /// <summary>
        /// Devolve o UPN do usuário dono do token.
        /// </summary>
        public string GetUPN(OAuth2AccessToken accessToken)
        {
            JObject json = GetJson(UPNEndpoint, accessToken);
            return FirstValue(json, "userPrincipalName", "upn");
        }
    }
}
