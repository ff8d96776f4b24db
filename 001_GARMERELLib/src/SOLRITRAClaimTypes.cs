namespace GARMEREL.Lib
{
    /// <summary>
    /// Tipos das claims que o <see cref="CorporePrincipal"/> guarda.
    /// </summary>
    public static class SOLRITRAClaimTypes
    {
        private const string ClaimTypeNamespace = "http://www.valrelin.com/identity/claims/";

        /// <summary>
        /// Identificador da conexão (alias) do usuário.
        /// </summary>
        public const string ConnectionId = ClaimTypeNamespace + "connectionid";

        /// <summary>
        /// String de conexão com o banco de dados.
        /// </summary>
        public const string ConnectionString = ClaimTypeNamespace + "connectionstring";

        /// <summary>
        /// Driver do banco de dados.
        /// </summary>
        public const string DriverType = ClaimTypeNamespace + "drivertype";

        /// <summary>
        /// Endereço IP da estação.
        /// </summary>
        public const string Ip = ClaimTypeNamespace + "ip";

        /// <summary>
        /// Nome da estação.
        /// </summary>
        public const string HostName = ClaimTypeNamespace + "hostname";

        /// <summary>
        /// Se o login é unificado (usuário da rede).
        /// </summary>
        public const string UnifiedLogon = ClaimTypeNamespace + "unifiedlogon";

        /// <summary>
        /// Domínio da rede.
        /// </summary>
        public const string NetDomain = ClaimTypeNamespace + "netdomain";

        /// <summary>
        /// Localização (país) do usuário.
        /// </summary>
        public const string LocaleId = ClaimTypeNamespace + "localeid";

        /// <summary>
        /// Símbolo da moeda.
        /// </summary>
        public const string CurrencySymbol = ClaimTypeNamespace + "currencysymbol";

        /// <summary>
        /// Se o login é de um serviço.
        /// </summary>
        public const string RunService = ClaimTypeNamespace + "runservice";

        /// <summary>
        /// E-mail do usuário.
        /// </summary>
        public const string UserMail = ClaimTypeNamespace + "usermail";

        /// <summary>
        /// Nome completo do usuário.
        /// </summary>
        public const string UserFullName = ClaimTypeNamespace + "userfullname";

        /// <summary>
        /// Grupo do usuário.
        /// </summary>
        public const string UserGroupName = ClaimTypeNamespace + "usergroupname";

        /// <summary>
        /// Coligada do contexto.
        /// </summary>
        public const string CodColigada = ClaimTypeNamespace + "codcoligada";

        /// <summary>
        /// Filial do contexto.
        /// </summary>
        public const string CodFilial = ClaimTypeNamespace + "codfilial";

        /// <summary>
        /// Sistema (módulo) do contexto.
        /// </summary>
        public const string CodSistema = ClaimTypeNamespace + "codsistema";

        /// <summary>
        /// Se a segurança por filial está ligada.
        /// </summary>
        public const string UseFilialSecurity = ClaimTypeNamespace + "usefilialsecurity";

        /// <summary>
        /// Se a segurança por centro de custo está ligada.
        /// </summary>
        public const string UseCCustoSecurity = ClaimTypeNamespace + "useccustosecurity";

        /// <summary>
        /// Se o código roda dentro do serviço (host).
        /// </summary>
        public const string RunningAtService = ClaimTypeNamespace + "runningatservice";

        /// <summary>
        /// Camada de metadados do usuário.
        /// </summary>
        public const string MetadataUserLayer = ClaimTypeNamespace + "metadatauserlayer";

        /// <summary>
        /// Se usa a determinação completa.
        /// </summary>
        public const string UseFullDetermined = ClaimTypeNamespace + "usefulldetermined";

        /// <summary>
        /// Usuário externo.
        /// </summary>
        public const string ExternalUser = ClaimTypeNamespace + "externaluser";

        /// <summary>
        /// Usuário da rede.
        /// </summary>
        public const string NetworkUser = ClaimTypeNamespace + "networkuser";

        /// <summary>
        /// Nome do cliente.
        /// </summary>
        public const string ClientName = ClaimTypeNamespace + "clientname";

        /// <summary>
        /// Identificador do usuário no Fluig Identity.
        /// </summary>
        public const string IdFluigIdentity = ClaimTypeNamespace + "idfluigidentity";

        /// <summary>
        /// CRC do login.
        /// </summary>
        public const string Crc = ClaimTypeNamespace + "crc";

        /// <summary>
        /// Código de acesso ao banco de dados.
        /// </summary>
        public const string CodAcesso = ClaimTypeNamespace + "codacesso";

        /// <summary>
        /// Identificador do tenant.
        /// </summary>
        public const string TenantId = ClaimTypeNamespace + "tenantid";

        /// <summary>
        /// Aplicação que fez a chamada (cabeçalho x-valrelin-app).
        /// </summary>
        public const string XValrelinApp = ClaimTypeNamespace + "xvalrelinapp";
    }
}
