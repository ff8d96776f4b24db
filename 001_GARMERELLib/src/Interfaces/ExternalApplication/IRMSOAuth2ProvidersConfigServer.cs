/*
 * Defines a server contract that reads OAuth2 provider settings for an alias. It returns one
 * provider by id, all providers, or the provider set to load automatically.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace GARMEREL.Lib.Interfaces.ExternalApplication
{
	[ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSOAuth2ProvidersConfigServer : IRMSServer
    {
        [OperationContract]
        OAuth2ProviderEntity GetOAuthProvider(string alias, int id);
        /// <summary>
        /// The list is read-only, so callers cannot add or remove providers through it.
        /// </summary>
        [OperationContract]
        IReadOnlyList<OAuth2ProviderEntity> GetOAuthProviders(string alias);
        [OperationContract]
        OAuth2ProviderEntity GetAutoLoadOAuthProvider(string alias);
    }
}
