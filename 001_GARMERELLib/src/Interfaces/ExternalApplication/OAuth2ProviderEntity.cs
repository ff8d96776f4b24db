using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Interfaces.ExternalApplication
{
    /// <summary>
    /// Configuração de um provedor OAuth2 externo (tabela GOAUTHSERVER).
    /// </summary>
    [Serializable]
    [DataContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
    public class OAuth2ProviderEntity
    {
        #region Propriedades

        /// <summary>
        /// Identificador do provedor.
        /// </summary>
        [DataMember]
        public int Id { get; set; }

        /// <summary>
        /// Tipo do provedor.
        /// </summary>
        [DataMember]
        public OAuth2ProviderType ProviderType { get; set; }

        /// <summary>
        /// Identificador da aplicação cliente no provedor.
        /// </summary>
        [DataMember]
        public string ClientId { get; set; }

        /// <summary>
        /// Segredo da aplicação cliente no provedor.
        /// </summary>
        [DataMember]
        public string ClientSecret { get; set; }

        /// <summary>
        /// Endereço de autorização.
        /// </summary>
        [DataMember]
        public string AuthorizeEndpoint { get; set; }

        /// <summary>
        /// Endereço de obtenção do token.
        /// </summary>
        [DataMember]
        public string TokenEndpoint { get; set; }

        /// <summary>
        /// Endereço que devolve os dados do usuário do token.
        /// </summary>
        [DataMember]
        public string UserInfoEndpoint { get; set; }

        /// <summary>
        /// Endereço que devolve o UPN do usuário (Azure AD).
        /// </summary>
        [DataMember]
        public string UPNEndpoint { get; set; }

        /// <summary>
        /// Campo do RM usado para casar o usuário do provedor.
        /// </summary>
        [DataMember]
        public OAuth2MatchFieldsRM MatchFieldRM { get; set; }

        /// <summary>
        /// Campo do provedor usado para casar com o usuário do RM.
        /// </summary>
        [DataMember]
        public OAuth2MatchFieldsProvider MatchFieldProvider { get; set; }

        #endregion
    }
}
