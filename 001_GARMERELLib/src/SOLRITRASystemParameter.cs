/*
 * Defines a generic, data-contract-serializable system parameter that carries a typed Value and
 * reads or writes it through a server proxy created by SOLRITRABroker under the name
 * "SOLRITRASystemParametersServer". Cached reads use a static timed client cache with a 30-minute
 * span. Each closed type T has its own cache field, and entries are keyed by the name of the
 * SystemParameters member. On a miss, the server's GetCachedParameter is called and its result is
 * stored, even when that result is null. InitializeParameters registers the known parameters by
 * calling the eight-argument GetParameter once per entry, which primes the bool, int, string and
 * int? caches. The Obsolete GetCachedParameter overloads and the shorter GetParameter overloads
 * all end in one of two full GetParameter methods; SetParameter writes straight to the server and
 * ClearCache empties the local cache for the current T.
 */
using System;
using System.Runtime.Serialization;
using GARMEREL.Lib.Cache;
using res = GARMEREL.Lib.Properties.Resources;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Representa um parâmetro de configuração do sistema de Host.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/", IsReference = true)]
    public class SOLRITRASystemParameter<T> : SOLRITRASystemParameterBase
    {
        /// <summary>
        /// Backing flag for Encripted. It carries no DataMember attribute, so the data contract
        /// transfers Value but not this flag, and only the setter below changes it.
        /// </summary>
        private bool _encripted = false;

        /// <summary>
        /// Cache local do cliente
        /// </summary>
        private static IRMSCacheService SystemParametersClientCache = CacheService.CreateTimedCache(typeof(SOLRITRASystemParameter<T>), "SystemParametersClientCache", TimeSpan.FromMinutes(30), false, CacheIsolation.IsolatedByDataBase, true);

        /// <summary>
        /// Construtor padrão
        /// </summary>
        public SOLRITRASystemParameter() : base()
        {
        }

        /// <summary>
        /// Valor do parâmetro.
        /// </summary>
        [DataMember]
        public T Value { get; set; }

        /// <summary>
        /// Indica se o valor do parâmetro está criptografado.
        /// </summary>
        public bool Encripted
        {
            // Encripted is derived rather than returned as stored: the answer depends on both the
            // runtime type of Value and the flag.
            get
            {
                // Any Value that is not a string gives false, whatever the flag holds. For
                // example, a SOLRITRASystemParameter<int> whose flag was set to true still reports
                // false. A string parameter whose Value is null also reports false, because null
                // fails the is test.
                if (!(Value is string))
                    return false;

                // This line is reached only when Value is a non-null string, so for string
                // parameters the answer is exactly what the setter last stored, or false if it was
                // never set.
                return _encripted;
            }
            // The setter stores the flag for any T without checking Value. For non-string types it
            // stays invisible through the getter until Value holds a string.
            set { _encripted = value; }
        }

        #region Statics

        /// <summary>
        /// Inicializa os parâmetros de configuração do sistema de host.
        /// </summary>
        public static void InitializeParameters()
        {
            // SystemParameters.CompressionEnabled
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.CompressionEnabled,
                         res.SLibParamCompressionEnabled,
                         SystemSourceParameters.HostClientCommunication,
                         res.SLibEnumSysParamSourceHostClientComm,
                         res.SLibParamCaptionCompressionEnabled,
                         false, false, true);

            // SystemParameters.CryptographyEnabled
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.CryptographyEnabled,
                         res.SLibParamCryptographyEnabled,
                         SystemSourceParameters.HostClientCommunication,
                         res.SLibEnumSysParamSourceHostClientComm,
                         res.SLibParamCaptionCryptographyEnabled,
                         false, false, true);

            // SystemParameters.CompressionThreshold
            SOLRITRASystemParameter<int>.GetParameter(SystemParameters.CompressionThreshold,
                         res.SLibParamCompressionTreshold,
                         SystemSourceParameters.HostClientCommunication,
                         res.SLibEnumSysParamSourceHostClientComm,
                         res.SLibParamCaptionCompressionTreshold,
                         800, false, true);

            // SystemParameters.CommunicationLogLevel
            SOLRITRASystemParameter<int>.GetParameter(SystemParameters.CommunicationLogLevel,
                         res.SLibParamLogLevel,
                         SystemSourceParameters.HostClientCommunication,
                         res.SLibEnumSysParamSourceHostClientComm,
                         res.SLibParamCaptionLogLevel,
                         0, false, true);
                         
            // SystemParameters.CryptographySymmetricKey
            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.CryptographySymmetricKey,
                         res.SLibParamSymmetricKey,
                         SystemSourceParameters.HostClientCommunication,
                         res.SLibEnumSysParamSourceHostClientComm,
                         res.SLibParamCaptionSimmetricKey,
                         "<E><K>YOUR_SYMMETRIC_KEY_BASE64</K><IV>YOUR_IV_BASE64</IV></E>",
                         false, true);

            // SystemParameters.SymmetricKeySize
            SOLRITRASystemParameter<int>.GetParameter(SystemParameters.SymmetricKeySize,
                         res.SLibParamKeySize,
                         SystemSourceParameters.HostClientCommunication,
                         res.SLibEnumSysParamSourceHostClientComm,
                         res.SLibParamCaptionKeySize,
                         128, false, true);

            // SystemParameters.SistemaDeMensagensHabilitado
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.SistemaDeMensagensHabilitado,
                         res.SLibParamMessagingEnabled,
                         SystemSourceParameters.SistemaDeMensagens,
                         res.SLibEnumSysParamSourceSystemMessages,
                         res.SLibParamsCaptionMessagingEnabled,
                         false, false, false);

            // SystemParameters.IntervaloEmMinutosDePullingAoBancoHost
            SOLRITRASystemParameter<int>.GetParameter(SystemParameters.IntervaloEmMinutosDePullingAoBancoHost,
                         res.SLibParamPullingInterval,
                         SystemSourceParameters.SistemaDeMensagens,
                         res.SLibEnumSysParamSourceSystemMessages,
                         res.SLibParamCaptonPullingInterval,
                         10, false, false);

            // PARÂMETROS DE WIKI - INÍCIO
            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.HelpWikiUrl,
                         res.SLibParamWikiHelpUrl,
                         SystemSourceParameters.HelpWiki, res.SLibEnumSysParamSourceHelpWiki,
                         res.SLibParamCaptionWikiHelpUrl, string.Empty, false, true);

            // Every call in this method discards its return value. Its effect is the server
            // request made on a cache miss and the cache entry left behind, and each call opens
            // and disposes its own server proxy inside GetParameter. The wiki user has the same
            // shape as the URL entry before it: a string with an empty default, encripted false
            // and hidden true.
            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.HelpWikiUser,
                         res.SLibParamWikiHelpUser,
                         SystemSourceParameters.HelpWiki, res.SLibEnumSysParamSourceHelpWiki,
                         res.SLibParamCaptionWikiHelpUser, string.Empty, false, true);

            // The two flags after the default are encripted and then hidden, so here both are
            // true. This password is the only wiki entry requested as encrypted; the URL, user and
            // domain entries pass false, true.
            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.HelpWikiPassword,
                         res.SLibParamWikiHelpPassword,
                         SystemSourceParameters.HelpWiki, res.SLibEnumSysParamSourceHelpWiki,
                         res.SLibParamCaptionWikiHelpPassword, string.Empty, true, true);

            // The domain closes the four wiki entries, which all share
            // SystemSourceParameters.HelpWiki and SLibEnumSysParamSourceHelpWiki; it passes false,
            // true like the URL and user.
            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.HelpWikiDomain,
                         res.SLibParamWikiHelpDomain,
                         SystemSourceParameters.HelpWiki, res.SLibEnumSysParamSourceHelpWiki,
                         res.SLibParamCaptionWikiHelpDomain, string.Empty, false, true);
            // PARÂMETROS DE WIKI - FIM

            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.LicenceServerAlternateAddress1,
                         res.SLibParamLSAlternateAddress,
                         SystemSourceParameters.Unknow, null,
                         res.SLibParamCaptionLSAlternateAddress,
                         string.Empty, false, true);

            // Both alternate license-server addresses use SystemSourceParameters.Unknow with a
            // null sourceDescription, an empty default and hidden true. They differ only in the
            // enum member and the resource strings.
            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.LicenceServerAlternateAddress2,
                         res.SLibParamLSSecondAlternateAddress,
                         SystemSourceParameters.Unknow, null,
                         res.SLibParamCaptionLSSecondAlternateAddress,
                         string.Empty, false, true);

            // This entry uses the same Unknow/null source pair, default false and hidden true.
            // Because it is called through SOLRITRASystemParameter<bool>, its entry lands in the
            // bool cache, not in the string cache used by the two addresses above.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.OcultaSentencaSqlRelatorioPortal,
                         res.SLibParamHideSqlReport,
                         SystemSourceParameters.Unknow, null,
                         res.SLibCaptionParamHideSqlReport,
                         false, false, true);

            // The resource SLibDescriptionUseDataServerWorkflow fills both the code and the
            // description positions, and SLibCaptionDataServerWorkflow sits in the
            // source-description position. The arguments are forwarded by position exactly as
            // written.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.UseDataServerWorkflow,
                         res.SLibDescriptionUseDataServerWorkflow,
                         SystemSourceParameters.DataServerWorkflow,
                         res.SLibCaptionDataServerWorkflow,
                         res.SLibDescriptionUseDataServerWorkflow,
                         false, false, false);

            // Unlike most entries above, this SMS user name and the SMS password that follows pass
            // false for hidden. The user name has an empty default and no encryption.
            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.SMSUserName,
                         res.SLibCaptionUser,
                         SystemSourceParameters.SMS,
                         res.SLibCaptionSMSParameters,
                         res.SLibDescriptionSMSUserName,
                         string.Empty,
                         false, false);

            // This entry shares its source and source description with the SMS user name, but
            // passes true for encripted.
            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.SMSPassword,
                         res.SLibCaptionPassword,
                         SystemSourceParameters.SMS,
                         res.SLibCaptionSMSParameters,
                         res.SLibDescriptionSMSPassword,
                         string.Empty,
                         true, false);

            // This shared network path is registered under ConfiguracoesPublicas with
            // SLibCaptionConfiguracoesPublicas as source description. Most later public-settings
            // entries reuse that same pair.
            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.ConfiguracaoCaminhoRede,
                         res.SLibCaptionConfiguracaoCaminhoRedeComum,
                         SystemSourceParameters.ConfiguracoesPublicas,
                         res.SLibCaptionConfiguracoesPublicas,
                         res.SLibDescriptionCaminhoRede,
                         string.Empty,
                         false, false);

            // This is a bool toggle with default false and both flags false; it is the first entry
            // under the ComunicacaoSocial source.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.UsarPainelSocial,
                         res.SLibCaptionUtilizarPainelSocial,
                         SystemSourceParameters.ComunicacaoSocial,
                         res.SLibEnumSysParamSourceComunicacaoSocial,
                         res.SLibDescriptionUtilizarPainelSocial,
                         false, false, false);

            // This integer wait in minutes defaults to 10, the same default as the pulling
            // interval registered earlier. Its enum key is different, so the two never share a
            // cache entry.
            SOLRITRASystemParameter<int>.GetParameter(SystemParameters.IntervaloEmMinutosDeTempoEsperaParaLockDoFormulario,
                         res.SLibCaptionIntervaloEmMinutosDeTempoEsperaParaLockDoFormulario,
                         SystemSourceParameters.ConfiguracoesPublicas,
                         res.SLibCaptionConfiguracoesPublicas,
                         res.SLibDescriptionIntervaloEmMinutosDeTempoEsperaParaLockDoFormulario,
                         10, false, false);

            // This mode switch is a bool with default false, passing false for both encripted and
            // hidden.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.TipoMDI,
                         res.SLibCaptionParamMdiMode,
                         SystemSourceParameters.ConfiguracoesPublicas,
                         res.SLibCaptionConfiguracoesPublicas,
                         res.SLibDescParamMdiMode,
                         false, false, false);

            // The active job servers value is a plain string with an empty default. Its source is
            // HostClientCommunication, while its source description is the public-settings
            // caption; the two arguments are passed independently of each other.
            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.JobServersAtivos,
                         res.SLibCaptionJobServerAtivos,
                         SystemSourceParameters.HostClientCommunication,
                         res.SLibCaptionConfiguracoesPublicas,
                         res.SLibDescriptionJobServerAtivos,
                         string.Empty, false, false);

            // The inactivity time defaults to 0. This class only registers and caches the number;
            // nothing here interprets what 0 means.
            SOLRITRASystemParameter<int>.GetParameter(SystemParameters.TempoInatividadeParaDesconexaoAutomatica,
                         res.SLibCaptionTempoInatividadeParaDesconexaoAutomatica,
                         SystemSourceParameters.ConfiguracoesPublicas,
                         res.SLibCaptionConfiguracoesPublicas,
                         res.SLibDescriptionInatividadeParaDesconexaoAutomatica,
                         0, false, false);

            // This call and the next pass string.Empty rather than null as sourceDescription with
            // the Unknow source, and both pass hidden true.
            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.UsuarioIntegracaoProtheus,
                         res.SLibCaptionProtheusIntegrationUser,
                         SystemSourceParameters.Unknow, string.Empty,
                         res.SRptLibDescProtheusIntegrationUser,
                         string.Empty, false, true);

            // The security provider entry is an int with default 1 and hidden true. Reading it
            // later must also go through SOLRITRASystemParameter<int> so that the same cache field
            // and cast apply.
            SOLRITRASystemParameter<int>.GetParameter(SystemParameters.ProvedorSegurancaMaster,
                         res.SLibCaptionMasterSecProvider,
                         SystemSourceParameters.Unknow, string.Empty,
                         res.SLibDescMainSecurityProvider,
                         1, false, true);

            // This public-settings bool has default false and both flags false.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.FecharActionsAbertasAoTrocarColigada,
                         res.SLibCaptionFecharActionsAbertasAoTrocarColigada,
                         SystemSourceParameters.ConfiguracoesPublicas,
                         res.SLibCaptionConfiguracoesPublicas,
                         res.SLibDescriptionFecharActionsAbertasAoTrocarColigada,
                         false, false, false);

            // The minimum password length defaults to 6 and is the first of the Seguranca entries,
            // which share SystemSourceParameters.Seguranca and SLibCaptionConfiguracaoSeguranca.
            // It passes encripted true although T is int, and the Encripted getter reports false
            // for every non-string Value.
            SOLRITRASystemParameter<int>.GetParameter(SystemParameters.TamanhoMinimoSenha,
                         res.SLibCaptionTamanhoMinimoSenha,
                         SystemSourceParameters.Seguranca,
                         res.SLibCaptionConfiguracaoSeguranca,
                         res.SLibDescriptionTamanhoMinimoSenha,
                         6, true, false);

            // This is the first of four character-class rules (uppercase, lowercase, symbols,
            // digits). Each one is a bool with default true, encripted true and hidden false.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.SenhaDeveConterMaiusculo,
                         res.SLibCaptionSenhaContemMaiusculo,
                         SystemSourceParameters.Seguranca,
                         res.SLibCaptionConfiguracaoSeguranca,
                         res.SLibDescriptionSenhaContemMaiusuclo,
                         true, true, false);

            // The lowercase rule follows the same pattern: default true, encripted true, hidden
            // false.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.SenhaDeveConterMinusculo,
                         res.SLibCaptionSenhaContemMinusculo,
                         SystemSourceParameters.Seguranca,
                         res.SLibCaptionConfiguracaoSeguranca,
                         res.SLibDescriptionSenhaContemMinusculo,
                         true, true, false);

            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.SenhaDeveConterSimbolos,
                         res.SLibCaptionSenhaContemSimbolo,
                         SystemSourceParameters.Seguranca,
                         res.SLibCaptionConfiguracaoSeguranca,
                         res.SLibDescriptionSenhaContemSimbolo,
                         true, true, false);

            // The digit rule is the last of the four character-class rules and follows the same
            // pattern.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.SenhaDeveConterNumeros,
                         res.SLibCaptionSenhaContemNumero,
                         SystemSourceParameters.Seguranca,
                         res.SLibCaptionConfiguracaoSeguranca,
                         res.SLibDescriptionSenhaContemNumero,
                         true, true, false);

            // Validation at registration also defaults to true and passes encripted true, hidden
            // false.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.ValidarSenhaNoCadastro,
                         res.SLibCaptionValidarSenhaNoCadastro,
                         SystemSourceParameters.Seguranca,
                         res.SLibCaptionConfiguracaoSeguranca,
                         res.SLibDescriptionValidarSenhaNoCadastro,
                         true, true, false);

            // This entry defaults to false, unlike the security booleans just before it, but it
            // still passes encripted true.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.ForcarAlterarSenhaNoProximoLoginAoAlterarSenhaCadastro,
                         res.SLibCaptionForcarAlterarSenhaNoProximoLoginAoAlterarSenhaCadastro,
                         SystemSourceParameters.Seguranca,
                         res.SLibCaptionConfiguracaoSeguranca,
                         res.SLibDescriptionForcarAlterarSenhaNoProximoLoginAoAlterarSenhaCadastro,
                         false, true, false);

            // The password history count is an int with default 0 and both flags false, so it is
            // not marked encrypted like the entries above it.
            SOLRITRASystemParameter<int>.GetParameter(SystemParameters.LastPasswordHistory,
                         res.SLibParamCaptionLastPasswordHistory,
                         SystemSourceParameters.Seguranca,
                         res.SLibCaptionConfiguracaoSeguranca,
                         res.SLibParamDescriptionSLibParamCaptionLastPasswordHistory,
                         0, false, false);

            // The caption resource SLibParamCaptionEnableNewHashSecurity fills both the code and
            // the description positions. The default is false.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.EnableNewHashSecurity,
                         res.SLibParamCaptionEnableNewHashSecurity,
                         SystemSourceParameters.Seguranca,
                         res.SLibCaptionConfiguracaoSeguranca,
                         res.SLibParamCaptionEnableNewHashSecurity,
                         false, false, false);

            // SLibEnableSensitiveDataValidation likewise appears as both code and description. The
            // default is false.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.EnableSensitiveDataValidation,
                         res.SLibEnableSensitiveDataValidation,
                         SystemSourceParameters.Seguranca,
                         res.SLibCaptionConfiguracaoSeguranca,
                         res.SLibEnableSensitiveDataValidation,
                         false, false, false);

            // This entry returns to HostClientCommunication with hidden true, like the compression
            // and cryptography entries at the top of the method.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.UtilizarHostEnvioEmailW32,
                         res.SLibCaptionUtilizarHostEnvioEmailW32,
                         SystemSourceParameters.HostClientCommunication,
                         res.SLibEnumSysParamSourceHostClientComm,
                         res.SLibDescriptionUtilizarHostEnvioEmailW32,
                         false, false, true);

            // This bool is registered under the AcessoTS source with default false and both flags
            // false.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.UtilizarClientTS,
                         res.SLibCaptionAcessoTS,
                         SystemSourceParameters.AcessoTS,
                         res.SLibEnumSysParamSourceAcessoTS,
                         res.SLibDescriptionAcessoTS,
                         false, false, false);

            // The Mashup address is a string with an empty default and both flags false.
            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.MashupAddress,
                         res.SLibParamCaptionMashupAddress,
                         SystemSourceParameters.Mashup,
                         res.SLibSourceDescriptionMashup,
                         res.SLibParamDescriptionMashupAddress,
                         string.Empty,
                         false,false);

            // The Mashup API key shares the Mashup source and source description with the address
            // above, but passes encripted true and hidden false.
            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.MashupApiKey,
                         res.SLibParamCaptionMashupApiKey,
                         SystemSourceParameters.Mashup,
                         res.SLibSourceDescriptionMashup, 
                         res.SLibParamDescriptionMashupApikey,
                         string.Empty,
                         true,false);

            #region Performance

            #region Interface

            // From here to ApplyDefaultSkin, every bool uses SystemSourceParameters.Performance
            // with SLibCaptionConfiguracoesPerformance and passes false, false, false. The #region
            // directives only group the source text and change nothing at run time.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.HabilitarTemas,
                         res.SLibCaptionHabilitarTemas,
                         SystemSourceParameters.Performance,
                         res.SLibCaptionConfiguracoesPerformance,
                         res.SLibDescriptionHabilitarTemas,
                         false, false, false);

            // This entry follows the same Performance pattern as the themes entry: bool, default
            // false, not encrypted, hidden false.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.HabilitarLogo,
                         res.SLibCaptionHabilitarLogo,
                         SystemSourceParameters.Performance,
                         res.SLibCaptionConfiguracoesPerformance,
                         res.SLibDescriptionHabilitarLogo,
                         false, false, false);

            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.HabilitarCustomizacaoRibbon,
                         res.SLibCaptionHabilitarCustomizacaoRibbon,
                         SystemSourceParameters.Performance,
                         res.SLibCaptionConfiguracoesPerformance,
                         res.SLibDescriptionHabilitarCustomizacaoRibbon,
                         false, false, false);

            // This entry also follows the Performance pattern with all three values false.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.HabilitarCentralRecursos,
                         res.SLibCaptionHabilitarCentralRecursos,
                         SystemSourceParameters.Performance,
                         res.SLibCaptionConfiguracoesPerformance,
                         res.SLibDescriptionHabilitarCentralRecursos,
                         false, false, false);

            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.HabilitarVerificacaoCompromissos,
                         res.SLibCaptionHabilitarVerificacaoCompromissos,
                         SystemSourceParameters.Performance,
                         res.SLibCaptionConfiguracoesPerformance,
                         res.SLibDescriptionHabilitarVerificacaoCompromissos,
                         false, false, false);

            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.HabilitarVerificacaoRSS,
                         res.SLibCaptionHabilitarVerificacaoRSS,
                         SystemSourceParameters.Performance,
                         res.SLibCaptionConfiguracoesPerformance,
                         res.SLibDescriptionHabilitarVerificacaoRSS,
                         false, false, false);

            // The three panel toggles starting here differ only in enum member and resource
            // strings.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.HabilitaPainelCentralDeRecursos,
                         res.SLibCaptionHabilitaPainelCentralDeRecursos,
                         SystemSourceParameters.Performance,
                         res.SLibCaptionConfiguracoesPerformance,
                         res.SLibDescriptionHabilitaPainelCentralDeRecursos,
                         false, false, false);

            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.HabilitaPainelCentralDePesquisa,
                         res.SLibCaptionHabilitaPainelCentralDePesquisa,
                         SystemSourceParameters.Performance,
                         res.SLibCaptionConfiguracoesPerformance,
                         res.SLibDescriptionHabilitaPainelCentralDePesquisa,
                         false, false, false);

            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.HabilitaPainelTarefas,
                         res.SLibCaptionHabilitaPainelTarefas,
                         SystemSourceParameters.Performance,
                         res.SLibCaptionConfiguracoesPerformance,
                         res.SLibDescriptionHabilitaPainelTarefas,
                         false, false, false);

            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.HabilitaPainelPesquisaGED,
                         res.SLibCaptionHabilitaPainelPesquisaGED,
                         SystemSourceParameters.Performance,
                         res.SLibCaptionConfiguracoesPerformance,
                         res.SLibDescriptionHabilitaPainelPesquisaGED,
                         false, false, false);

            // The action execution log toggle uses the same Performance source and defaults as its
            // neighbours.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.HabilitaLogExecucaoAction,
                         res.SLibCaptionHabilitaLogExecucaoAction,
                         SystemSourceParameters.Performance,
                         res.SLibCaptionConfiguracoesPerformance,
                         res.SLibDescriptionHabilitaLogExecucaoAction,
                         false, false, false);

            // The single resource SLibApplyDefaultSkin is passed as both code and description.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.ApplyDefaultSkin,
                         res.SLibApplyDefaultSkin,
                         SystemSourceParameters.Performance,
                         res.SLibCaptionConfiguracoesPerformance,
                         res.SLibApplyDefaultSkin,
                         false, false, false);

            #endregion Interface

            #region Execução de Jobs

            // In the job execution group the source stays Performance. The source-description
            // position receives a job-specific Desc resource, and the name resource fills both
            // code and description.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.AlwaysExecuteReportInJobServer,
                         res.SLibAlwaysExecuteReportOnJobServer,
                         SystemSourceParameters.Performance,
                         res.SLibAlwaysExecuteReportOnJobServerDesc,
                         res.SLibAlwaysExecuteReportOnJobServer,
                         false, false, false);

            // This entry has the same argument shape as the entry above: the Desc resource as
            // source description, the name resource as code and description, and false for the
            // default and both flags.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.DoNotExecuteReportIsolated,
                         res.SLibDoNotExecuteReportIsolated,
                         SystemSourceParameters.Performance,
                         res.SLibDoNotExecuteReportIsolatedDesc,
                         res.SLibDoNotExecuteReportIsolated,
                         false, false, false);

            #endregion

            #endregion Performance

            // The proxy group covers server, port, domain, user and password, all sharing
            // SystemSourceParameters.Proxy and SLibCaptionProxy. The string entries default to
            // empty and none are hidden.
            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.ServerProxy,
                         res.SLibCaptionProxyServer,
                         SystemSourceParameters.Proxy,
                         res.SLibCaptionProxy,
                         res.SLibCaptionProxyServerDescription,
                         string.Empty, false, false);

            // The port is called through SOLRITRASystemParameter<int> with default 0. Its entry
            // therefore lives in the int cache, while its four siblings live in the string cache.
            SOLRITRASystemParameter<int>.GetParameter(SystemParameters.PortProxy, 
                         res.SLibCaptionProxyPort,
                         SystemSourceParameters.Proxy,
                         res.SLibCaptionProxy,
                         res.SLibCaptionProxyPortDescription,
                         0, false, false);

            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.DomainUserProxy,
                         res.SLibCaptionProxyDomain,
                         SystemSourceParameters.Proxy,
                         res.SLibCaptionProxy,
                         res.SLibCaptionProxyDomainDescription,
                         string.Empty, false, false);

            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.UserProxy,
                         res.SLibCaptionProxyUser,
                         SystemSourceParameters.Proxy,
                         res.SLibCaptionProxy,
                         res.SLibCaptionProxyUserDescription,
                         string.Empty, false, false);

            // The proxy password is the only proxy entry that passes encripted true.
            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.PassUserProxy,
                         res.SLibCaptionProxyUserPassword,
                         SystemSourceParameters.Proxy,
                         res.SLibCaptionProxy,
                         res.SLibCaptionProxyUserPasswordDescription,
                         string.Empty, true, false);

            // The spreadsheet choice is a bool under PlanilhaNet that defaults to true, with both
            // flags false.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.UsaPlanilhaExcel,
                        res.SLibEnumSysParamUsarPlanilhaExcel,
                        SystemSourceParameters.PlanilhaNet,
                         res.SLibCaptionPlanilhaNet,
                         res.SLibDescriptionUsarPlanilhaExcel,
                         true, false, false);



            // The nine HelpCenter entries all use the same source, the same source description and
            // the single SLibDescriptionHelpCenter as description. Each is a string with an empty
            // default and both flags false.
            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.HelpCenterAdvancedURL,
                         res.SLibCaptionHelpCenterAdvancedURL,
                         SystemSourceParameters.HelpCenter, 
                         res.SLibEnumSysParamSourceHelpCenter,
                         res.SLibDescriptionHelpCenter,
                         string.Empty, false, false);

            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.HelpCenterArrayName,
                         res.SLibCaptionHelpCenterArrayName,
                         SystemSourceParameters.HelpCenter,
                         res.SLibEnumSysParamSourceHelpCenter,
                         res.SLibDescriptionHelpCenter,
                         string.Empty, false, false);

            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.HelpCenterBaseURL,
                         res.SLibCaptionHelpCenterBaseURL,
                         SystemSourceParameters.HelpCenter,
                         res.SLibEnumSysParamSourceHelpCenter,
                         res.SLibDescriptionHelpCenter,
                         string.Empty, false, false);

            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.HelpCenterInitialURL,
                         res.SLibCaptionHelpCenterInitialURL,
                         SystemSourceParameters.HelpCenter,
                         res.SLibEnumSysParamSourceHelpCenter,
                         res.SLibDescriptionHelpCenter,
                         string.Empty, false, false);

            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.HelpCenterPageTitle,
                         res.SLibCaptionHelpCenterPageTitle,
                         SystemSourceParameters.HelpCenter,
                         res.SLibEnumSysParamSourceHelpCenter,
                         res.SLibDescriptionHelpCenter,
                         string.Empty, false, false);

            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.HelpCenterSeeMoreURL,
                         res.SLibCaptionHelpCenterSeeMoreURL,
                         SystemSourceParameters.HelpCenter,
                         res.SLibEnumSysParamSourceHelpCenter,
                         res.SLibDescriptionHelpCenter,
                         string.Empty, false, false);

            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.HelpCenterTitleField,
                         res.SLibCaptionHelpCenterTitleField,
                         SystemSourceParameters.HelpCenter,
                         res.SLibEnumSysParamSourceHelpCenter,
                         res.SLibDescriptionHelpCenter,
                         string.Empty, false, false);

            // The title limit is registered as a string like its siblings, so readers must ask
            // through SOLRITRASystemParameter<string>. The as cast in GetParameter yields null
            // when the returned object has a different type argument.
            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.HelpCenterTitleLimit,
                         res.SLibCaptionHelpCenterTitleLimit,
                         SystemSourceParameters.HelpCenter,
                         res.SLibEnumSysParamSourceHelpCenter,
                         res.SLibDescriptionHelpCenter,
                         string.Empty, false, false);

            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.HelpCenterURLField,
                         res.SLibCaptionHelpCenterURLField,
                         SystemSourceParameters.HelpCenter,
                         res.SLibEnumSysParamSourceHelpCenter,
                         res.SLibDescriptionHelpCenter,
                         string.Empty, false, false);

            // This public-settings bool defaults to true.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.CompartilharFiltrosEntreModulos,
                         res.SLibCaptionCompartilharFiltrosEntreModulos,
                         SystemSourceParameters.ConfiguracoesPublicas,
                         res.SLibCaptionConfiguracoesPublicas,
                         res.SLibDescriptionCompartilharFiltrosEntreModulos,
                        true, false, false);

            // This is the only nullable type here: T is int? and the default is null. A null Value
            // is not the same as a null result. A parameter object whose Value is null is still a
            // cache hit; only a null object goes through the Contains check in GetParameter.
            SOLRITRASystemParameter<int?>.GetParameter(SystemParameters.FluigCommunicationAccount,
                         res.SLibCaptionContaComunicacao,
                         SystemSourceParameters.Unknow,
                         res.SLibCaptionIntegracaoFluig,
                         res.SLibDescriptionContaComunicacaoFluig,
                          null, false, false);

            // This bool defaults to false under the public-settings source and description.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.RecarregarContextoTrocaColigada,
                res.SLibCaptionRecarregarContextoAoTrocarColigada,
                SystemSourceParameters.ConfiguracoesPublicas,
                res.SLibCaptionConfiguracoesPublicas,
                res.SLibDescriptionRecarregarContextoAoTrocarColigada,
                false, false, false);

            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.DesabilitarJanelaAtualizacaoDeEmail,
                         res.SLibCaptionDesabilitarJanelaAtualizacaoDeEmail,
                         SystemSourceParameters.ConfiguracoesPublicas,
                         res.SLibCaptionConfiguracoesPublicas,
                         res.SLibDescriptionDesabilitarJanelaAtualizacaoDeEmail,
                         false, false, false);

            // The edit-as-dialog flag defaults to false, with both flags false.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.ModalEdit,
                         res.SLibCaptionEditAsDialog,
                         SystemSourceParameters.ConfiguracoesPublicas,
                         res.SLibCaptionConfiguracoesPublicas,
                         res.SLibCaptionDescriptionEditAsDialog,
                         false, false, false);

            // SLibDescriptionFrameHtml appears in both the code and description positions, with an
            // empty string default.
            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.URLFrameHTML,
                         res.SLibDescriptionFrameHtml,
                         SystemSourceParameters.FrameHTML,
                         res.SLibEnumSysParamFrameHTML,
                         res.SLibDescriptionFrameHtml,
                            string.Empty, false, false);

            // This public-settings bool defaults to true, with both flags false.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.ReportCriticalLogSolutionEnabled,
                         res.SLibParamCaptionReportCriticalLogSolutionEnabled,
                         SystemSourceParameters.ConfiguracoesPublicas,
                         res.SLibCaptionConfiguracoesPublicas,
                         res.SLibParamDescriptionReportCriticalLogSolutionEnabled,
                         true, false, false);

            // This entry is registered under the DbIsOracle source with default false. The call
            // does not inspect the database itself; it only registers and caches the entry.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.DbMonitorEnabled,
                         res.SLibParamCaptionDbMonitorEnabled,
                         SystemSourceParameters.DbIsOracle,
                         res.SLibParamCaptionOracleDatabase,
                         res.SLibParamDescriptionDbMonitorEnabled,
                         false, false, false);

            // This is the first of three profile-filter booleans under FiltroDePerfil. It defaults
            // to false, the next one to true and the third to false.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.ConcatFiltroPerfilAnd,
                         res.SLibCaptionConcatFilter,
                         SystemSourceParameters.FiltroDePerfil,
                         res.SLibEnumSysParamSourceProfileFilter,
                         res.SLibDescriptionConcatFilter, 
                         false, false, false);

            // This profile-filter bool defaults to true.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.ConcatFiltroPerfilAndInConsSQL,
                        res.SLibCaptionConcatFilterInConsSQL,
                        SystemSourceParameters.FiltroDePerfil,
                        res.SLibEnumSysParamSourceProfileFilter,
                        res.SLibDescriptionConcatFilterInConsSQL,
                        true, false, false);

            // The third profile-filter bool defaults to false and passes its Desc resource as
            // description.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.IgnoreSqlSourceModuleToApplyFilterSecurity,
                       res.SLibIgnoreSqlSourceModuleToApplyFilterSecurity,
                       SystemSourceParameters.FiltroDePerfil,
                       res.SLibEnumSysParamSourceProfileFilter,
                       res.SLibIgnoreSqlSourceModuleToApplyFilterSecurityDesc,
                       false, false, false);

            // The six entries starting here share one source and source description. The URLs and
            // the service user default to empty, and only the service password is encrypted.
            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.VALRELINSignUrlAutenticacao, res.SLibParamCaptionVALRELINSignUrlAutenticacao,
                SystemSourceParameters.VALRELINSign, res.SLibParamCaptionVALRELINSign,
                res.SLibParamDescriptionVALRELINSignUrlAutenticacao, string.Empty, false, false);

            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.VALRELINSignUrlAPIIntegracao,
                res.SLibParamCaptionVALRELINSignUrlAPIIntegracao,
                SystemSourceParameters.VALRELINSign,
                res.SLibParamCaptionVALRELINSign,
                res.SLibParamDescriptionVALRELINSignUrlAPIIntegracao,
                string.Empty, false, false);

            // This is the only bool among the six entries of the group, with default false.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.VALRELINSignAtualizarSituacaoAssinaturaAoCarregarVisao,
                         res.SLibParamCaptionVALRELINSignAtualizarSituacaoAssinaturaAoCarregarVisao,
                         SystemSourceParameters.VALRELINSign,             
                         res.SLibParamCaptionVALRELINSign,
                         res.SLibParamDescriptionVALRELINSignAtualizarSituacaoAssinaturaAoCarregarVisao,
                         false, false, false);

            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.VALRELINSignUrlLogin, 
                res.SLibParamCaptionVALRELINSignUrlLogin,
                SystemSourceParameters.VALRELINSign, 
                res.SLibParamCaptionVALRELINSign,
                res.SLibParamDescriptionVALRELINSignUrlLogin, 
                string.Empty, false, false);

            // The service user passes its caption resource as both code and description.
            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.VALRELINSignServiceUser,
                res.SLibParamCaptionVALRELINSignServiceUser,
                SystemSourceParameters.VALRELINSign,
                res.SLibParamCaptionVALRELINSign,
                res.SLibParamCaptionVALRELINSignServiceUser,
                string.Empty, false, false);

            // The service password is the single entry of the group with encripted true; hidden
            // stays false.
            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.VALRELINSignServiceUserPassword,
                res.SLibParamCaptionVALRELINSignServiceUserPassword,
                SystemSourceParameters.VALRELINSign,
                res.SLibParamCaptionVALRELINSign,
                res.SLibParamCaptionVALRELINSignServiceUserPassword,
                string.Empty, true, false);

            // This URL base passes hidden true with an empty-string default, and its caption
            // resource is reused as description.
            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.ValrelinAppUrlRacBase, res.SLibParamCaptionValrelinAppUrlBaseRac, 
                SystemSourceParameters.ValrelinApps, res.SLibParamCaptionIntegracaoValrelinApps, res.SLibParamCaptionValrelinAppUrlBaseRac, 
                string.Empty, false, true);
            
            // This bool passes hidden true and defaults to false, with the caption resource in
            // both the code and description positions.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.ConceitoSaveDataDebugger, res.SLibParamCaptionSaveDataDebuggerConceito,
                         SystemSourceParameters.Conceito, res.SLibParamCaptionConceito, res.SLibParamCaptionSaveDataDebuggerConceito,
                         false, false, true);
            
            // This URL base is a string with an empty default and hidden false.
            SOLRITRASystemParameter<string>.GetParameter(SystemParameters.TReportsUrlBase, res.SLibParamCaptionTReportsUrlBase,
                         SystemSourceParameters.TReports, res.SLibParamCaptionIntegracaoTreports,
                         res.SLibParamCaptionTReportsUrlBase, string.Empty, false, false);

            // This public-settings bool defaults to true.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.AutoIncSubscriberSharedDbs,
                         res.SLibParamCaptionAutoIncSubscriberSharedDbs,
                         SystemSourceParameters.ConfiguracoesPublicas,
                         res.SLibCaptionConfiguracoesPublicas,
                         res.SLibParamDescriptionAutoIncSubscriberSharedDbs,
                         true, false, false);
            // The last entry keeps the ConfiguracoesPublicas source but passes null as
            // sourceDescription. Its public-settings neighbours pass
            // SLibCaptionConfiguracoesPublicas there.
            SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.AllowFilterDeletionOnReportExecute,
                         res.SLibPermiteExclusaoFiltroAoExecutarRelatorio,
                         SystemSourceParameters.ConfiguracoesPublicas,
                         null,
                         res.SLibPermiteExclusaoFiltroAoExecutarRelatorio,
                         false, false, false);
        }

        /// <summary>
        /// Recupera o valor do parâmetro do cache. Caso o parâmetro não tenha ainda sido criado no host, será criado um novo parâmetro
        /// visível, sem criptografia e com o valor padrão do tipo.
        /// </summary>
        /// <param name="parameter">Parâmetro de configuração</param>
        /// <param name="code">Código do parâmetro</param>
        /// <param name="source">Origem do parâmetro</param>
        /// <param name="sourceDescription">Descrição da origem do parâmetro</param>
        /// <param name="description">Descrição do parâmetro</param>
        [Obsolete("Utilize o método GetParameter", false)]
        public static SOLRITRASystemParameter<T> GetCachedParameter(SystemParameters parameter, string code, SystemSourceParameters source, string sourceDescription, string description)
        {
            // This overload forwards with default(T) as the default value, false for encripted,
            // hidden and readOnly, and cached true. For T = int the default is 0, for bool it is
            // false, and for string and int? it is null.
            return GetParameter(parameter, code, source, sourceDescription, description, default(T), false, false, false, true);
        }

        /// <summary>
        /// Recupera o valor do parâmetro do cache. Caso o parâmetro não tenha ainda sido criado no host, será criado um novo parâmetro com valor padrão ou vazio.
        /// </summary>
        /// <param name="parameter">Parâmetro de configuração</param>
        /// <param name="code">Código do parâmetro</param>
        /// <param name="source">Origem do parâmetro</param>
        /// <param name="sourceDescription">Descrição da origem do parâmetro</param>
        /// <param name="description">Descrição do parâmetro</param>
        /// <param name="value">Valor padrão do parâmetro (caso não exista na tabela)</param>
        /// <param name="encripted">Indica se o parâmetro deve ser armazenado de forma criptografada</param>
        /// <param name="hidden">Indica se o parâmetro deve aparecer nas telas de configuração.</param>
        [Obsolete("Utilize o método GetParameter", false)]
        public static SOLRITRASystemParameter<T> GetCachedParameter(SystemParameters parameter, string code, SystemSourceParameters source, string sourceDescription, string description, T value, bool encripted, bool hidden)
        {
            // This overload forwards to the nine-argument GetParameter with readOnly false, which
            // then adds cached true, so this path always reads through the local cache.
            return GetParameter(parameter, code, source, sourceDescription, description, value, encripted, hidden, false);
        }

        /// <summary>
        /// Recupera o valor do parâmetro do cache. Caso o parâmetro não tenha ainda sido criado no host, será criado um novo parâmetro com valor padrão ou vazio.
        /// </summary>
        /// <param name="parameter">Parâmetro de configuração</param>
        /// <param name="code">Código do parâmetro</param>
        /// <param name="source">Origem do parâmetro</param>
        /// <param name="sourceDescription">Descrição da origem do parâmetro</param>
        /// <param name="description">Descrição do parâmetro</param>
        /// <param name="value">Valor padrão do parâmetro (caso não exista na tabela)</param>
        /// <param name="encripted">Indica se o parâmetro deve ser armazenado de forma criptografada</param>
        /// <param name="hidden">Indica se o parâmetro deve aparecer nas telas de configuração.</param>
        /// <param name="readOnly">Indica que o parâmetro é apenas para leitura.</param>
        [Obsolete("Utilize o método GetParameter", false)]
        public static SOLRITRASystemParameter<T> GetCachedParameter(SystemParameters parameter, string code, SystemSourceParameters source, string sourceDescription, string description, T value, bool encripted, bool hidden, bool readOnly)
        {
            // This overload passes its arguments straight to the ten-argument form with cached
            // true.
            return GetParameter(parameter, code, source, sourceDescription, description, value, encripted, hidden, readOnly, true);
        }

        /// <summary>
        /// InitializeParameters uses this overload. It fills in readOnly false and cached true, so
        /// each registration reads through the client cache and asks the server only on a miss.
        /// </summary>
        public static SOLRITRASystemParameter<T> GetParameter(SystemParameters parameter, string code, SystemSourceParameters source, string sourceDescription, string description, T value, bool encripted, bool hidden)
        {
            return GetParameter(parameter, code, source, sourceDescription, description, value, encripted, hidden, false, true);
        }

        public static SOLRITRASystemParameter<T> GetParameter(SystemParameters parameter, string code, SystemSourceParameters source, string sourceDescription, string description, T value, bool encripted, bool hidden, bool readOnly)
        {
            // Only cached true is added; readOnly is passed through as given.
            return GetParameter(parameter, code, source, sourceDescription, description, value, encripted, hidden, readOnly, true);
        }

        /// <summary>
        /// Every registration-style overload ends here. With cached true, a present entry is
        /// returned as is; otherwise, and always when cached is false, the server proxy receives
        /// all the arguments. The cache key is built from the enum value alone. Once an entry
        /// exists, later calls with a different code, default or flags get the stored object back
        /// with no server round trip.
        /// </summary>
        public static SOLRITRASystemParameter<T> GetParameter(SystemParameters parameter, string code, SystemSourceParameters source, string sourceDescription, string description, T value, bool encripted, bool hidden, bool readOnly, bool cached)
        {
            // A server proxy is created on every call, including cache hits that never use it. The
            // using block disposes it on return or on an exception.
            using (IRMSSystemParametersServer client = SOLRITRABroker.CreateServer<IRMSSystemParametersServer>("SOLRITRASystemParametersServer"))
            {
                if (cached)
                {
                    // The key is the enum member's name; for example,
                    // SystemParameters.CompressionThreshold becomes "CompressionThreshold". Each
                    // closed T reads through its own static cache field with its own type
                    // argument.
                    var key = $"{parameter}";

                    // A null result here means either that there is no entry or that the entry
                    // holds null.
                    var value1 = SystemParametersClientCache.Get<SOLRITRASystemParameter<T>>(key);

                    // Contains tells the two cases apart, and a stored null counts as present.
                    // Example: the first call gets null from the server and stores it; a second
                    // call before the timed entry lapses sees Get return null but Contains return
                    // true, so it returns null without calling the server.
                    if (value1 == null && !SystemParametersClientCache.Contains<SOLRITRASystemParameter<T>>(key))
                    {
                        // On a miss, the server's GetCachedParameter receives typeof(T) and all
                        // the registration arguments. The as cast turns a result of another type
                        // into null instead of throwing.
                        value1 = client.GetCachedParameter(parameter, typeof(T), code, source, sourceDescription, description, value, encripted, hidden, readOnly) as SOLRITRASystemParameter<T>;
                        // The result is stored before the null check, so a null result is cached
                        // as well and served until the timed cache drops it or ClearCache runs.
                        SystemParametersClientCache.Put<SOLRITRASystemParameter<T>>(key, value1);

                        // The trace line is written only by the call that fetched the null, not by
                        // later cache hits that return it.
                        if (value1 == null)
                            System.Diagnostics.Trace.WriteLine($"#GetParameter - Não foi possível encontrar o parametro {parameter} no cache.");
                    }
                    // This returns either the cached object or the one just fetched; callers must
                    // be ready for null.
                    return value1;
                }

                // The uncached path calls the server's GetParameter instead of GetCachedParameter.
                // It neither reads nor writes the local cache, so it does not refresh an older
                // cached entry.
                return client.GetParameter(parameter, typeof(T), code, source, sourceDescription, description, value, encripted, hidden, readOnly) as SOLRITRASystemParameter<T>;
            }
        }

        public static SOLRITRASystemParameter<T> GetParameter(SystemParameters parameter)
        {
            // The short form defaults to the cached read.
            return GetParameter(parameter, true);
        }

        /// <summary>
        /// This lookup-only variant sends the server just the enum value, with no code, default or
        /// flags. It uses the same key and cache field as the full form, so an entry stored by
        /// either form, for example during InitializeParameters, is returned by the other without a
        /// server call.
        /// </summary>
        public static SOLRITRASystemParameter<T> GetParameter(SystemParameters parameter, bool cached)
        {
            // As in the full form, the proxy is created even when the cache answers.
            using (IRMSSystemParametersServer client = SOLRITRABroker.CreateServer<IRMSSystemParametersServer>("SOLRITRASystemParametersServer"))
            {
                if (cached)
                {
                    var key = $"{parameter}";

                    var value1 = SystemParametersClientCache.Get<SOLRITRASystemParameter<T>>(key);

                    // The same rule applies as in the full form: a stored null counts as present,
                    // so only an absent entry triggers a server request.
                    if (value1 == null && !SystemParametersClientCache.Contains<SOLRITRASystemParameter<T>>(key))
                    {
                        // On a miss, the server's GetCachedParameter is asked with only the enum
                        // value. A result with a different type argument becomes null through the
                        // as cast and is then cached as null.
                        value1 = client.GetCachedParameter(parameter) as SOLRITRASystemParameter<T>;
                        SystemParametersClientCache.Put<SOLRITRASystemParameter<T>>(key, value1);
                        // The trace is written once per fetch that produced null; later hits on
                        // that stored null write nothing.
                        if (value1 == null)
                            System.Diagnostics.Trace.WriteLine($"#GetParameter - Não foi possível encontrar o parametro {parameter} no cache.");
                    }

                    // This returns the cached or freshly fetched object, which may be null.
                    return value1;
                }

                // With cached false, the server's GetParameter result is returned directly and the
                // local cache is left untouched.
                return client.GetParameter(parameter) as SOLRITRASystemParameter<T>;
            }
        }

        [Obsolete("Utilize o método GetParameter(SystemParameters parameter, bool cached = true)", false)]
        public static SOLRITRASystemParameter<T> GetCachedParameter(SystemParameters parameter)
        {
            // This Obsolete alias gives the same result as GetParameter(parameter), a cached read.
            return GetParameter(parameter, true);
        }

        /// <summary>
        /// This method writes the value to the server without updating or clearing the local cache.
        /// A cached read in this process can keep returning the earlier object until its timed
        /// entry lapses or ClearCache is called for the same T.
        /// </summary>
        public static void SetParameter(SystemParameters parameter, T value)
        {
            using (IRMSSystemParametersServer client = SOLRITRABroker.CreateServer<IRMSSystemParametersServer>("SOLRITRASystemParametersServer"))
            {
                // The value is sent with only the enum key. The type argument is not passed
                // separately here, unlike in the registration calls.
                client.SetParameter(parameter, value);
            }
        }

        /// <summary>
        /// Limpa o cache local de parâmetros de sistema.
        /// </summary>
        public static void ClearCache()
        {
            // Clear is called on this closed type's own cache field with
            // SOLRITRASystemParameter<T> as the type argument.
            // SOLRITRASystemParameter<bool>.ClearCache() therefore addresses the bool parameters,
            // and the int, string and int? ones are reached through their own closed types.
            SystemParametersClientCache.Clear<SOLRITRASystemParameter<T>>();
        }

        #endregion Statics
    }
}
