// Stand-in de Nemiro.OAuth.OAuth2AccessToken (biblioteca Nemiro.OAuth, não servida pelo NuGet):
// o token de acesso OAuth2 que o login (SOLRITRALogin) entrega aos clientes OAuth2 do provedor.
// Só os membros que o código usa: o construtor (token, refresh token, tipo) e as propriedades lidas.
using System;

namespace Nemiro.OAuth
{
    public class OAuth2AccessToken
    {
        public OAuth2AccessToken(string accessToken, string refreshToken, string tokenType)
        {
            if (String.IsNullOrEmpty(accessToken)) throw new ArgumentNullException(nameof(accessToken));
            Value = accessToken;
            RefreshToken = refreshToken;
            TokenType = String.IsNullOrEmpty(tokenType) ? "Bearer" : tokenType;
        }

        /// <summary>Token de acesso.</summary>
        public string Value { get; private set; }

        /// <summary>Token de renovação (pode ser vazio).</summary>
        public string RefreshToken { get; private set; }

        /// <summary>Tipo do token, usado no cabeçalho Authorization ("Bearer").</summary>
        public string TokenType { get; private set; }
    }
}
