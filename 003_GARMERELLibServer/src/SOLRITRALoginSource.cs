namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Origem de um login: define como a senha é verificada e quais regras se aplicam.
    /// </summary>
    public enum SOLRITRALoginSource
    {
        /// <summary>Aplicação desktop (senha do RM, LDAP ou logon unificado).</summary>
        Windows,
        /// <summary>Portal/aplicação web.</summary>
        Web,
        /// <summary>Chamada de web service.</summary>
        WebService,
        /// <summary>Login de serviço (usuário interno do sistema).</summary>
        Service,
        /// <summary>Login sem senha, já autenticado por outro meio.</summary>
        ByPass,
        /// <summary>Token OAuth 1.0 do próprio sistema.</summary>
        oAuth,
        /// <summary>Sessão do Fluig.</summary>
        Fluig,
        /// <summary>Provedor OAuth2 externo.</summary>
        OAuthProvider,
        /// <summary>Fluig Identity.</summary>
        FluigIdentity
    }
}
