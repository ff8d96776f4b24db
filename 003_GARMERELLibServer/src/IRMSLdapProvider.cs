using System.Data;
using GARMEREL.Lib.Server.LDAP;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Provedor de acesso ao serviço de diretórios (LDAP/AD). A implementação padrão
    /// é <see cref="SOLRITRALdapDefaultProvider"/>, obtida por <see cref="SOLRITRALdapProvider.GetProvider()"/>.
    /// </summary>
    public interface IRMSLdapProvider
    {
        #region Autenticação

        /// <summary>
        /// Autentica o usuário no diretório.
        /// </summary>
        bool Authenticate(string ldapPath, string username, string password);

        /// <summary>
        /// Autentica o usuário e devolve o detalhe do resultado (senha expirada, conta bloqueada...).
        /// </summary>
        SOLRITRALdapProviderAuthenticateStatus CheckAuthenticateStatus(string ldapPath, string username, string password, bool isLdapIntegrationEnabled);

        #endregion

        #region Usuários e grupos

        /// <summary>
        /// Verifica se o grupo existe no diretório e devolve o seu caminho.
        /// </summary>
        string VerifyGroup(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string groupName);

        /// <summary>
        /// Cria a conta do usuário no diretório e devolve o seu GUID.
        /// </summary>
        string CreateUserAccount(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string userName, string userPassword, DataRow userData);

        /// <summary>
        /// Inclui o usuário no grupo.
        /// </summary>
        void AddUserToGroup(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string userName, string groupName);

        /// <summary>
        /// Exclui a conta do usuário do diretório.
        /// </summary>
        void DeleteUserAccount(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string userName);

        #endregion

        #region Senha e situação da conta

        /// <summary>
        /// Troca a senha do usuário no diretório.
        /// </summary>
        bool ChangePassword(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string userName, string oldPassword, string newPassword);

        /// <summary>
        /// Indica se o usuário deve trocar a senha no próximo acesso.
        /// </summary>
        bool GetChangePasswordOnNextLogin(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string userName);

        /// <summary>
        /// Indica se a conta do usuário está bloqueada.
        /// </summary>
        bool IsAccountLocked(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string userName);

        /// <summary>
        /// Indica se a conta do usuário está expirada.
        /// </summary>
        bool IsAccountExpired(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string userName);

        #endregion
    }
}
