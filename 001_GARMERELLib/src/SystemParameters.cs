using System;

namespace GARMEREL.Lib
{
    //IMPORTANTE: Este enum nunca pode ter seu valores excluidos nem modificados. Se necessário,
    //obsoletir o enum velho e adicionar novos valores lógicos abaixo do obsoleto.
    public enum SystemParameters : int
    {
        Unknow = 0,
        CommunicationLogLevel = 1,
        CompressionEnabled = 2,
        CompressionThreshold = 3,
        CryptographyEnabled = 4,
        CryptographySymmetricKey = 5,
        SymmetricKeySize = 6,
        /// <summary>
        /// Server proxy adress.
        /// </summary>
        ServerProxy = 7,
        /// <summary>
        /// Proxy port.
        /// </summary>
        PortProxy = 8,
        /// <summary>
        /// Domain user for proxy server access.
        /// </summary>
        DomainUserProxy = 9,
        /// <summary>
        /// User name for proxy server access.
        /// </summary>
        UserProxy = 10,
        /// <summary>
        /// Password of the user for proxy server access.
        /// </summary>
        PassUserProxy = 11,
        /// <summary>
        /// The address of the help wiki server.
        /// </summary>
        HelpWikiUrl = 12,
        /// <summary>
        /// Help wiki user.
        /// </summary>
        HelpWikiUser = 13,
        /// <summary>
        /// Help wiki Password.
        /// </summary>
        HelpWikiPassword = 14,
        /// <summary>
        /// Help wiki domain
        /// </summary>
        HelpWikiDomain = 15,
        ConcatFiltroPerfilAnd = 16,
        SistemaDeMensagensHabilitado = 17,
        IntervaloEmMinutosDePullingAoBancoHost = 18,
        IntervaloEmMinutosDePullingAoHostClient = 19,
        LicenceServerAlternateAddress1 = 20,
        LicenceServerAlternateAddress2 = 21,
        /// <summary>
        /// Use the Data Server workflow when opening the dataset of the actions.
        /// </summary>
        UseDataServerWorkflow = 22,
        /// <summary>
        /// SMS user
        /// </summary>
        SMSUserName = 24,
        SMSPassword = 25,
        /// <summary>
        /// Caminho da Rede informado pelo usuario.
        /// </summary>
        ConfiguracaoCaminhoRede = 27,
        UsarPainelSocial = 28,
        IntervaloEmMinutosDeTempoEsperaParaLockDoFormulario = 30,
        TipoMDI = 31,
        /// <summary>
        /// Integration Protheus User
        /// </summary>
        UsuarioIntegracaoProtheus = 32,
        ProvedorSegurancaMaster = 33,
        FecharActionsAbertasAoTrocarColigada = 34,
        TempoInatividadeParaDesconexaoAutomatica = 35,
        JobServersAtivos = 36,
        TamanhoMinimoSenha = 37,
        SenhaDeveConterMaiusculo = 38,
        SenhaDeveConterMinusculo = 39,
        SenhaDeveConterSimbolos = 40,
        SenhaDeveConterNumeros = 41,
        ValidarSenhaNoCadastro = 42,
        UtilizarHostEnvioEmailW32 = 43,
        UtilizarClientTS = 44,
        ForcarAlterarSenhaNoProximoLoginAoAlterarSenhaCadastro = 45,
        OcultaSentencaSqlRelatorioPortal = 46,

        [Obsolete("Temas estarão sempre desativados com a reestilização da MDI")]
        HabilitarTemas = 47,

        HabilitarCustomizacaoRibbon = 48,
        HabilitarCentralRecursos = 49,

        HabilitarVerificacaoCompromissos = 50,

        HabilitarVerificacaoRSS = 52,

        HabilitaPainelCentralDeRecursos = 53,

        HabilitaPainelCentralDePesquisa = 54,

        HabilitaPainelTarefas = 55,
        HabilitaPainelPesquisaGED = 56,
        HabilitaLogExecucaoAction = 57,
        UsaPlanilhaExcel = 64,
        HelpCenterInitialURL = 65,
        HelpCenterPageTitle = 66,
        HelpCenterBaseURL = 67,
        HelpCenterAdvancedURL = 68,
        HelpCenterSeeMoreURL = 69,
        HelpCenterURLField = 70,
        HelpCenterTitleField = 71,
        HelpCenterTitleLimit = 72,
        HelpCenterArrayName = 73,
        CompartilharFiltrosEntreModulos = 74,
        RecarregarContextoTrocaColigada = 75,
        DesabilitarJanelaAtualizacaoDeEmail = 76,
        FluigCommunicationAccount = 77,
        ModalEdit = 78,
        ConcatFiltroPerfilAndInConsSQL = 79,
        URLFrameHTML = 80,
        ReportCriticalLogSolutionEnabled = 81,
        [Obsolete("Temas estarão sempre desativados com a reestilização da MDI")]
        ApplyDefaultSkin = 82,
        DbMonitorEnabled = 83,
        AlwaysExecuteReportInJobServer = 84,
        DoNotExecuteReportIsolated = 85,
        UseWorkflowColigadaCentralizadora = 86,
        WorkflowColigadaCentralizadora = 87,
        IgnoreSqlSourceModuleToApplyFilterSecurity = 88,
        VALRELINSignUrlAutenticacao = 89,
        VALRELINSignUrlAPIIntegracao = 90,
        VALRELINSignAtualizarSituacaoAssinaturaAoCarregarVisao = 91,
        ValrelinAppUrlRacBase = 92,
        ConceitoSaveDataDebugger = 93,
        VALRELINSignUrlLogin = 94,
        VALRELINSignServiceUser = 95,
        VALRELINSignServiceUserPassword = 96,
        LastPasswordHistory = 97,
        EnableNewHashSecurity = 98,
        MashupAddress = 99,
        MashupApiKey = 102,
        HabilitarLogo = 103,
        TReportsUrlBase = 104,
        AutoIncSubscriberSharedDbs = 105,
        AllowFilterDeletionOnReportExecute = 106,
        EnableSensitiveDataValidation = 107,
        ConnectionPoolSize = 108,
        ConnectionPoolMaxSize = 109,
        USA_CRM_INTEGRATION = 110,

        // Outros nomes de parâmetros já existentes (mesmo ID na GPARAMETROSSISTEMA).
        SOLRITRAProxyServer = ServerProxy,
        SOLRITRAProxyPort = PortProxy,
        SOLRITRAProxyDomain = DomainUserProxy,
        SOLRITRAProxyUsername = UserProxy,
        SOLRITRAProxyPassword = PassUserProxy,
        ConcatProfileFilterWithOr = ConcatFiltroPerfilAnd,
        MessageSystem = SistemaDeMensagensHabilitado,
        MessageSystemPullingInterval = IntervaloEmMinutosDePullingAoBancoHost,
        USEWFINTEGRATION = UseDataServerWorkflow,
        MdiTypeModule = TipoMDI,
        ConcatProfileFilterWithAndOnConsSQL = ConcatFiltroPerfilAndInConsSQL,
        /// <summary>
        /// Monitor de banco (Devart, só Oracle): o 83 não existe no SQL Server.
        /// </summary>
        SPP_CORPORERM = DbMonitorEnabled,
        SPC_LOG_ATUALIZA_DBMONITOR = DbMonitorEnabled,
        USEWFCOLIGADA = UseWorkflowColigadaCentralizadora,
        WFCOLIGADA = WorkflowColigadaCentralizadora,
        RunSqlWithoutProfileFilterOnSystems = IgnoreSqlSourceModuleToApplyFilterSecurity
    }
}
