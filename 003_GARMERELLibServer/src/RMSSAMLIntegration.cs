using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using GARMEREL.Lib.GParams;
using GARMEREL.Lib.LoginAsService.IService;
using Newtonsoft.Json.Linq;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Integração SAML com o Fluig Identity ("RMSSAMLIntegration"): o tipo de integração vem de GPARAMS.FLUIGTIPOINTEGRACAO
    /// (SOLRITRALibSAML.typeIntegrationSAML; nulo é Nenhuma), o clientId de FLUIGCLIENTIDOATUH2 e os dados do Fluig Identity
    /// (baseAddress, companyId, applicationId, uriLaunchPad) do JSON de FLUIGCONFIGURATION (desktop) ou FLUIGCONFIGURATIONPORTAL (web).
    /// As asserções e os serviços de SSO são do provedor de identidade, que não é chamado: respondem vazios, como um servidor
    /// sem provedor de identidade configurado. Chamado também antes do login (cliente de login): entra como serviço no alias padrão.
    /// </summary>
    [SOLRITRAServerInfo()]
    public class RMSSAMLIntegration : SOLRITRAServer, IRMSSAMLIntegration
    {
        #region Apoio

        /// <summary>
        /// Lê do banco do servidor; sem usuário autenticado (antes do login), entra como serviço no alias padrão, como o
        /// RMMdiServer, e devolve depois à thread o contexto que ela tinha.
        /// </summary>
        private T NoBanco<T>(Func<T> ler)
        {
            if (SOLRITRAContextManager.IsAuthenticated())
            {
                InitServer();
                return ler();
            }
            IPrincipal anterior = Thread.CurrentPrincipal;
            using (var login = SOLRITRABroker.CreateObject<IRMSLoginAsServiceModule>("SOLRITRALoginAsServiceModule"))
                SOLRITRAContextManager.SetContextData(login.ExecuteService(SOLRITRAUtils.GetCurrentAliasWithoutPrincipal(), "RMServices"));
            try
            {
                InitServer();
                return ler();
            }
            finally
            {
                SOLRITRAContextManager.SetContextData(null);
                Thread.CurrentPrincipal = anterior;
            }
        }

        private IGPARAMS_GET Parametros()
        {
            return NoBanco(() =>
            {
                using (var gparams = this.CreateModule<IGParamsModule>("GParamsModule"))
                    return gparams.CachedGParams;
            });
        }

        /// <summary>
        /// Valor de uma chave do JSON de configuração do Fluig Identity (vazio sem configuração).
        /// </summary>
        private string Configuracao(SOLRITRAMenuServerTypeEnum type, string chave)
        {
            string json = GetFluigIdentityConfigurationFromDatabase(type);
            if (string.IsNullOrWhiteSpace(json))
                return string.Empty;
            JToken valor = JObject.Parse(json).Properties().FirstOrDefault(p => string.Equals(p.Name, chave, StringComparison.OrdinalIgnoreCase))?.Value;
            return valor == null ? string.Empty : valor.ToString();
        }

        private string ValorUsuario(string coluna, string filtro, string valor)
        {
            return NoBanco(() => SOLRITRAConvert.ToString(DBS.QueryValue(string.Empty, "SELECT " + coluna + " FROM GUSUARIO (NOLOCK) WHERE " + filtro + " = :1", valor), string.Empty));
        }

        #endregion

        #region Tipo de integração

        public SOLRITRALibSAML.typeIntegrationSAML IsIntegratedFluig()
        {
            int tipo = SOLRITRAConvert.ToInt32(Parametros().Fluigtipointegracao, (int)SOLRITRALibSAML.typeIntegrationSAML.Nenhuma);
            return Enum.IsDefined(typeof(SOLRITRALibSAML.typeIntegrationSAML), tipo) ? (SOLRITRALibSAML.typeIntegrationSAML)tipo : SOLRITRALibSAML.typeIntegrationSAML.Nenhuma;
        }

        public string IsIntegrated()
        {
            return IsIntegratedFluig().ToString();
        }

        public bool UseSAMLIntegration()
        {
            return IsIntegratedFluig() != SOLRITRALibSAML.typeIntegrationSAML.Nenhuma;
        }

        public bool SAMLIntegrationDisable()
        {
            return !UseSAMLIntegration();
        }

        public bool UseSAMLIntegrationRequired()
        {
            var tipo = IsIntegratedFluig();
            return tipo == SOLRITRALibSAML.typeIntegrationSAML.Obrigatoria || tipo == SOLRITRALibSAML.typeIntegrationSAML.SSOObrigatoria;
        }

        /// <summary>
        /// Integração obrigatória para o usuário: o supervisor do sistema global entra também pelo login local (como no login).
        /// </summary>
        public bool UseSAMLIntegrationRequired(string codUsuario)
        {
            return UseSAMLIntegrationRequired() && NoBanco(() =>
                SOLRITRAConvert.ToInt32(DBS.QueryValue(0, "SELECT MAX(SUPERVISOR) FROM GPERMIS (NOLOCK) WHERE CODSISTEMA = 'G' AND CODUSUARIO = :1", codUsuario), 0) != 1);
        }

        public bool UseSAMLIntegrationOnlySSO()
        {
            var tipo = IsIntegratedFluig();
            return tipo == SOLRITRALibSAML.typeIntegrationSAML.SSOObrigatoria || tipo == SOLRITRALibSAML.typeIntegrationSAML.SSOOpcional;
        }

        public bool UseSAMLIntegrationOnlySSORequired()
        {
            return IsIntegratedFluig() == SOLRITRALibSAML.typeIntegrationSAML.SSOObrigatoria;
        }

        public bool IsFluigIdentityIntegration(SOLRITRAMenuServerTypeEnum origin)
        {
            return UseSAMLIntegration() && !string.IsNullOrWhiteSpace(GetFluigIdentityConfigurationFromDatabase(origin));
        }

        /// <summary>
        /// O novo modo de sincronização com o Fluig (GPARAMS.FLUIGSTATUSSYNCHRONIZATION) processa os usuários por fila.
        /// </summary>
        public bool IsProcessQueueIdentity()
        {
            return SOLRITRAConvert.ToInt32(((GPARAMS)Parametros()).Fluigstatussynchronization, 0) == 1;
        }

        /// <summary>
        /// A sincronização roda no Fluig Identity, que não é chamado aqui: nenhuma está em andamento.
        /// </summary>
        public bool IsSynchronizing()
        {
            return false;
        }

        #endregion

        #region Configuração do Fluig Identity

        public string GetFluigIdentityConfigurationFromDatabase(SOLRITRAMenuServerTypeEnum type)
        {
            IGPARAMS_GET gparams = Parametros();
            return (type == SOLRITRAMenuServerTypeEnum.WEB ? gparams.Fluigconfigurationportal : gparams.Fluigconfiguration) ?? string.Empty;
        }

        public string GetClientID()
        {
            return Parametros().Fluigclientidoatuh2 ?? string.Empty;
        }

        public string GetCompanyID()
        {
            return Configuracao(SOLRITRAMenuServerTypeEnum.WIN, "companyId");
        }

        public string GetBaseAddress()
        {
            return Configuracao(SOLRITRAMenuServerTypeEnum.WIN, "baseAddress");
        }

        public string GetApplicationIDWin()
        {
            return Configuracao(SOLRITRAMenuServerTypeEnum.WIN, "applicationId");
        }

        public string GetApplicationIDWeb()
        {
            return Configuracao(SOLRITRAMenuServerTypeEnum.WEB, "applicationId");
        }

        public string GetUriLaunchPad()
        {
            return Configuracao(SOLRITRAMenuServerTypeEnum.WIN, "uriLaunchPad");
        }

        /// <summary>
        /// A coligada de uma empresa do Fluig Identity: a primeira coligada ativa, quando a empresa é a configurada; senão 0.
        /// </summary>
        public int GetColigadaByCompanyID(string companyId)
        {
            if (string.IsNullOrEmpty(companyId) || companyId != GetCompanyID())
                return 0;
            return NoBanco(() => SOLRITRAConvert.ToInt32(DBS.QueryValue(0, "SELECT MIN(CODCOLIGADA) FROM GCOLIGADA (NOLOCK) WHERE CODCOLIGADA > 0 AND ATIVO = 'T'"), 0));
        }

        /// <summary>
        /// Informações da integração pedidas pelo cliente: o resultado de cada método desta interface nomeado em methodsName
        /// (os que recebem a origem a recebem; os sem parâmetros são chamados sem ela).
        /// </summary>
        public Dictionary<string, object> GetIntegrationInfo(SOLRITRAMenuServerTypeEnum origin, params string[] methodsName)
        {
            var info = new Dictionary<string, object>();
            foreach (string nome in methodsName ?? new string[0])
            {
                var metodo = typeof(IRMSSAMLIntegration).GetMethods().FirstOrDefault(m => m.Name == nome &&
                    (m.GetParameters().Length == 0 || (m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(SOLRITRAMenuServerTypeEnum))));
                if (metodo == null)
                    throw new ArgumentException("Método da integração SAML não encontrado: " + nome, nameof(methodsName));
                info[nome] = metodo.Invoke(this, metodo.GetParameters().Length == 0 ? null : new object[] { origin });
            }
            return info;
        }

        #endregion

        #region Provedor de identidade (não configurado)

        public string GetAssertionWindows()
        {
            return string.Empty;
        }

        public string GetAssertionURL()
        {
            return string.Empty;
        }

        public Dictionary<string, string> GetAssertionWin()
        {
            return new Dictionary<string, string>();
        }

        public Dictionary<string, string> GetAssertionWeb()
        {
            return new Dictionary<string, string>();
        }

        public string GetAssertionWebApi()
        {
            return string.Empty;
        }

        public string GetSingleLogoutService(SOLRITRAMenuServerTypeEnum origin)
        {
            return string.Empty;
        }

        public string GetSingleSignOnService(SOLRITRAMenuServerTypeEnum origin)
        {
            return string.Empty;
        }

        #endregion

        #region Usuários e sessões

        public string GetUserIDFluigIdentity()
        {
            return NoBanco(() => GetUserIDFluigIdentity(SOLRITRAContextManager.Principal.Identity.Name));
        }

        public string GetUserIDFluigIdentity(string codusuario)
        {
            return ValorUsuario("USERIDFLUIGIDENTITY", "CODUSUARIO", codusuario);
        }

        public string GetUserFromUserIDFluigIdentity(string userIdFluigIdentity)
        {
            return ValorUsuario("CODUSUARIO", "USERIDFLUIGIDENTITY", userIdFluigIdentity);
        }

        /// <summary>
        /// Sessão do login vindo do Fluig para o usuário do contexto (GSESSAOFLUIG): o login com origem Fluig a consome
        /// pelo id da requisição, dentro de 2 minutos da data dela.
        /// </summary>
        public void CreateSessionLogin(string idRequest, DateTime dataRequest)
        {
            NoBanco(() =>
            {
                string codUsuario = SOLRITRAContextManager.Principal.Identity.Name;
                return DBS.QueryExec("INSERT INTO GSESSAOFLUIG (ID, USERNAME, EMAIL, DATA, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                    "VALUES (:1, :2, :3, :4, :5, $DATE, :6, $DATE)", idRequest, codUsuario, ValorUsuario("EMAIL", "CODUSUARIO", codUsuario), dataRequest, codUsuario, codUsuario);
            });
        }

        public void CreateSessionLogin(string idRequest)
        {
            CreateSessionLogin(idRequest, NoBanco(() => DBS.ServerNow()));
        }

        #endregion
    }
}
