using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using GARMEREL.Lib.GParams;
using GARMEREL.Lib.LoginAsService.IService;
using GARMEREL.Lib.Interfaces.ExternalApplication;
using GARMEREL.Lib.Server;

namespace GARMEREL.Lib.Login.OAuth2
{
    /// <summary>
    /// Provedores OAuth2 configurados no alias ("RMSOAuth2ProviderConfigServer"), lidos de GOAUTHSERVER (linhas com ID):
    /// tipo, aplicação cliente, endereços do provedor e os campos que casam o usuário do provedor com o do RM.
    /// O provedor de carga automática é o de GPARAMS.IDOAUTHPROVIDERAUTOLOAD. Chamado pelo login, antes de haver usuário:
    /// lê o alias informado como serviço e devolve depois à thread o contexto que ela tinha.
    /// </summary>
    [SOLRITRAServerInfo()]
    public class RMSOAuth2ProviderConfigServer : SOLRITRAServer, IRMSOAuth2ProvidersConfigServer
    {
        #region Apoio

        private T NoAlias<T>(string alias, Func<T> ler)
        {
            IPrincipal anterior = Thread.CurrentPrincipal;
            bool comoServico = !SOLRITRAContextManager.IsAuthenticated();
            if (comoServico)
                using (var login = SOLRITRABroker.CreateObject<IRMSLoginAsServiceModule>("SOLRITRALoginAsServiceModule"))
                    SOLRITRAContextManager.SetContextData(login.ExecuteService(alias, "RMServices"));
            try
            {
                InitServer();
                return ler();
            }
            finally
            {
                if (comoServico)
                {
                    SOLRITRAContextManager.SetContextData(null);
                    Thread.CurrentPrincipal = anterior;
                }
            }
        }

        private List<OAuth2ProviderEntity> Provedores(string alias, string filtro, params object[] parametros)
        {
            return NoAlias(alias, () => DBS.QuerySelect("GOAUTHSERVER",
                @"SELECT ID, PROVIDERTYPE, CLIENTID, CLIENTSECRET, AUTHORIZEENDPOINT, TOKENENDPOINT, USERINFOENDPOINT, UPNENDPOINT,
                         MATCHFIELDRM, MATCHFIELDPROVIDER
                  FROM GOAUTHSERVER (NOLOCK) WHERE ID IS NOT NULL" + filtro + " ORDER BY ID", parametros)
                .Rows.Cast<DataRow>().Select(row => new OAuth2ProviderEntity
                {
                    Id = SOLRITRAConvert.ToInt32(row["ID"]),
                    ProviderType = (OAuth2ProviderType)SOLRITRAConvert.ToInt32(row["PROVIDERTYPE"], 0),
                    ClientId = SOLRITRAConvert.ToString(row["CLIENTID"], string.Empty),
                    ClientSecret = SOLRITRAConvert.ToString(row["CLIENTSECRET"], string.Empty),
                    AuthorizeEndpoint = SOLRITRAConvert.ToString(row["AUTHORIZEENDPOINT"], string.Empty),
                    TokenEndpoint = SOLRITRAConvert.ToString(row["TOKENENDPOINT"], string.Empty),
                    UserInfoEndpoint = SOLRITRAConvert.ToString(row["USERINFOENDPOINT"], string.Empty),
                    UPNEndpoint = SOLRITRAConvert.ToString(row["UPNENDPOINT"], string.Empty),
                    MatchFieldRM = (OAuth2MatchFieldsRM)SOLRITRAConvert.ToInt32(row["MATCHFIELDRM"], 0),
                    MatchFieldProvider = (OAuth2MatchFieldsProvider)SOLRITRAConvert.ToInt32(row["MATCHFIELDPROVIDER"], 0)
                }).ToList());
        }

        #endregion

        #region IRMSOAuth2ProvidersConfigServer

        /// <summary>
        /// O provedor pelo id; null quando o alias não o tem.
        /// </summary>
        public OAuth2ProviderEntity GetOAuthProvider(string alias, int id)
        {
            return Provedores(alias, " AND ID = :1", id).FirstOrDefault();
        }

        public IReadOnlyList<OAuth2ProviderEntity> GetOAuthProviders(string alias)
        {
            return Provedores(alias, string.Empty);
        }

        /// <summary>
        /// O provedor de GPARAMS.IDOAUTHPROVIDERAUTOLOAD; null quando não há um.
        /// </summary>
        public OAuth2ProviderEntity GetAutoLoadOAuthProvider(string alias)
        {
            int? id = NoAlias(alias, () =>
            {
                using (var gparams = this.CreateModule<IGParamsModule>("GParamsModule"))
                    return gparams.CachedGParams.Idoauthproviderautoload;
            });
            return id.HasValue ? GetOAuthProvider(alias, id.Value) : null;
        }

        #endregion
    }
}
