/*
 * Outcomes of a login or password-change attempt, declared as a data-contract enum so that
 * DataContractSerializer writes each value by its member name within the shared namespace.
 */
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Resultado de uma tentativa de login (ou de troca de senha).
    /// </summary>
    [DataContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
    public enum SOLRITRALoginErrorCode
    {
        /// <summary>
        /// No member has an explicit value, so LoginOk is 0, OK is 1, and each later member is one
        /// more than the one above it; inserting or reordering members shifts the integer value of
        /// every member after that point, although the data contract carries names.
        /// </summary>
        [EnumMember]
        LoginOk,
        [EnumMember]
        OK,
        [EnumMember]
        UsuarioNaoCadastrado,
        [EnumMember]
        SenhaInvalida,
        [EnumMember]
        Senha,
        [EnumMember]
        SenhaExpirada,
        [EnumMember]
        UsuarioDesabilitado,
        [EnumMember]
        UsuarioSemValidade,
        [EnumMember]
        ExcedeuNumeroTentativasLogin,
        [EnumMember]
        SessaoExpirada,
        [EnumMember]
        TokenInvalido,
        [EnumMember]
        UsuarioTrocaSenhaNaoEstaLogado,
        [EnumMember]
        SemLicencaDisponivel,
        [EnumMember]
        PermissaoUsuarioNaoEncontrada,
        [EnumMember]
        SistemaNaoEncontradoParaAcesso,
        [EnumMember]
        AcessoAoBDNaoEncontrado,
        [EnumMember]
        ErroConexaoBaseDados,
        [EnumMember]
        ErroAcessoBaseDados,
        [EnumMember]
        ErroAcessoTabela,
        [EnumMember]
        UsuarioSenhaBancoDadosInvalido,
        [EnumMember]
        DBVersionNaoCompativel,
        [EnumMember]
        AppVersionNaoCompativel,
        [EnumMember]
        CRCInvalidoUsuario,
        [EnumMember]
        CRCInvalidoSistemaGeral,
        [EnumMember]
        CRCInvalidoParametrosGerais,
        [EnumMember]
        CRCInvalidoAcessoBDados,
        [EnumMember]
        CRCInvalidoPermissaoUsuario,
        [EnumMember]
        UsuarioSemAcessoPortal,
        [EnumMember]
        UsuarioSemAcessoLoginLocal,
        [EnumMember]
        UsuarioSemAcessoLoginLocalProvedorOAuth,
        [EnumMember]
        UsuarioSemPermissaoFluig,
        [EnumMember]
        ProvedorOAuthInvalido,
        [EnumMember]
        ProvedorOAuthInvalidoDepedenciasInvalidas,
        [EnumMember]
        OAuthLoginInvalidCRC,
        [EnumMember]
        ExisteMaisDeUmUsuarioComMesmoCodigoExterno,
        [EnumMember]
        WarningNotIncludePathLdapLogon,
        [EnumMember]
        PasswordHashCreatedWithSuccess,
        /// <summary>
        /// This is the last member, so its implicit value is 37. A member appended below it would
        /// get 38 without changing any existing value.
        /// </summary>
        [EnumMember]
        ErroDesconhecido
    }
}
