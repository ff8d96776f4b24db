using System;
using GARMEREL.Lib.Interfaces.ExternalApplication;

namespace GARMEREL.Lib.Login.OAuth2.Clients
{
    /// <summary>
    /// Cria o cliente OAuth2 do provedor configurado.
    /// </summary>
    public static class OAuth2ClientFactory
    {
        /// <summary>
        /// Cliente do provedor: Azure AD tem cliente próprio (UPN); os demais usam o cliente genérico.
        /// </summary>
        public static SOLRITRAOAuth2Client CreateClient(OAuth2ProviderEntity provider)
        {
            if (provider == null) throw new ArgumentNullException(nameof(provider));

            if (provider.ProviderType == OAuth2ProviderType.AzureAD)
                return new AzureAdClient(provider.ClientId, provider.ClientSecret, provider.AuthorizeEndpoint,
                    provider.TokenEndpoint, provider.UserInfoEndpoint, provider.UPNEndpoint);

            return new SOLRITRAOAuth2Client(provider.ClientId, provider.ClientSecret, provider.AuthorizeEndpoint,
                provider.TokenEndpoint, provider.UserInfoEndpoint);
        }
    }
}
