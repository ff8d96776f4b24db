namespace GARMEREL.Lib
{
    //IMPORTANTE: Este enum nunca pode ter seu valores excluidos nem modificados. Se necessário,
    //obsoletir o enum velho e adicionar novos valores lógicos abaixo do obsoleto.
    public enum SystemSourceParameters : int
    {
        Unknow = 0,
        HostClientCommunication = 1,
        Proxy = 2,
        HelpWiki = 3,
        FiltroDePerfil = 4,
        SistemaDeMensagens = 5,
        DataServerWorkflow = 6,

        SMS = 8,
        ConfiguracoesPublicas = 10,
        ComunicacaoSocial = 11,
        Seguranca = 12,
        Fluig = 13,
        AcessoTS = 14,
        Performance = 15,
        PlanilhaNet = 17,
        HelpCenter = 18,
        FrameHTML = 19,
        DbIsOracle = 20,
        VALRELINSign = 21,
        ValrelinApps = 22,
        Conceito = 23,
        Mashup = 24,
        TReports = 25,
        LIBRARY = 26,

        // Outros nomes de origens já existentes.
        Unknown = Unknow,
        ProfileFilter = FiltroDePerfil,
        FilterProfile = FiltroDePerfil,
        SystemMessages = SistemaDeMensagens,
        DataServers = DataServerWorkflow,
        Public = ConfiguracoesPublicas,
    }
}
