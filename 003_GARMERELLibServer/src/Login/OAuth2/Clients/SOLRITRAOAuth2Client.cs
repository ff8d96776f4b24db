/*
 * Reads the profile of the user who owns an OAuth2 access token. GetUserInfo sends an
 * authenticated GET to the configured UserInfo endpoint through GetJson, then picks the id and
 * e-mail with FirstValue, which tries several alternative field names. Subclasses such as
 * AzureAdClient reuse both protected helpers against other endpoints. An instance holds only the
 * strings given to its constructor, so one client can be used with many tokens.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using GARMEREL.Lib.Server;
using Nemiro.OAuth;
using Newtonsoft.Json.Linq;

namespace GARMEREL.Lib.Login.OAuth2.Clients
{
    /// <summary>
    /// Cliente OAuth2 de um provedor configurado (GOAUTHSERVER): lê os dados do usuário
    /// dono do token no endereço de UserInfo do provedor.
    /// </summary>
    public class SOLRITRAOAuth2Client
    {
        #region Construtores

        /// <summary>
        /// No argument is validated here; an empty endpoint fails only later, when GetJson is
        /// called with it.
        /// </summary>
        public SOLRITRAOAuth2Client(string clientId, string clientSecret, string authorizeEndpoint,
            string tokenEndpoint, string userInfoEndpoint)
        {
            ClientId = clientId;
            ClientSecret = clientSecret;
            AuthorizeEndpoint = authorizeEndpoint;
            TokenEndpoint = tokenEndpoint;
            UserInfoEndpoint = userInfoEndpoint;
        }

        #endregion

        #region Propriedades

        public string ClientId { get; private set; }
        public string ClientSecret { get; private set; }
        public string AuthorizeEndpoint { get; private set; }
        public string TokenEndpoint { get; private set; }
        public string UserInfoEndpoint { get; private set; }

        #endregion

        #region Métodos públicos

        /// <summary>
        /// Devolve o usuário dono do token (id e e-mail), lido do endereço de UserInfo.
        /// </summary>
        public virtual UserInfo GetUserInfo(OAuth2AccessToken accessToken)
        {
            JObject json = GetJson(UserInfoEndpoint, accessToken);
            // Names are tried in order. For example, a response with both "sub" and "oid" yields
            // "sub". Either property is null if none of its names has a value.
            return new UserInfo
            {
                UserId = FirstValue(json, "sub", "id", "user_id", "oid"),
                Email = FirstValue(json, "email", "mail")
            };
        }

        #endregion

        #region Métodos protegidos

        /// <summary>
        /// GET autenticado com o token; devolve o JSON da resposta.
        /// </summary>
        protected static JObject GetJson(string url, OAuth2AccessToken accessToken)
        {
            // These checks run before any network call, so a missing endpoint surfaces as
            // InvalidOperationException rather than as a request error.
            if (String.IsNullOrWhiteSpace(url)) throw new InvalidOperationException("Endereço do provedor OAuth2 não configurado.");
            if (accessToken == null) throw new ArgumentNullException(nameof(accessToken));

            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            request.Accept = "application/json";
            // Joins the token's type and value with a space; type "Bearer" and value "abc" give
            // "Bearer abc".
            request.Headers[HttpRequestHeader.Authorization] = accessToken.TokenType + " " + accessToken.Value;

            // GetResponse throws WebException on error status codes, so a rejected token reaches
            // the caller as an exception.
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                // Throws if the body is not a JSON object, for example a top-level array.
                return JObject.Parse(reader.ReadToEnd());
            }
        }

        /// <summary>
        /// Primeiro campo preenchido entre os nomes informados.
        /// </summary>
        protected static string FirstValue(JObject json, params string[] names)
        {
            foreach (string name in names)
            {
                JToken token = json[name];
                // A field that is present but JSON null is skipped, just like a missing one.
                if (token != null && token.Type != JTokenType.Null)
                {
                    string value = token.ToString();
                    // An empty string also falls through to the next name; when no name yields
                    // text, the result is null.
                    if (!String.IsNullOrEmpty(value)) return value;
                }
            }
            return null;
        }

        #endregion
    }
}
