using System.DirectoryServices;
using System.ServiceModel;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Serviço de autenticação do ldap.
    /// </summary>
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1, EmitConformanceClaims = true, Namespace = "http://www.valrelin.com/")]
    [WebService(Namespace = "http://www.valrelin.com/")]
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSLdapServer : IRMSServer
    {
        /// <summary>
        /// Authentica o usuário.
        /// </summary>
        /// <param name="ldapPath">Caminho do ldap.</param>
        /// <param name="username">Nome do usuário que será verificado.</param>
        /// <param name="password">Senha do usuário que será verificado.</param>
        /// <returns>Retorna o ID do ADD.</returns>
        [WebMethod]
        [OperationContract]
        string Authenticate(string ldapPath, string username, string password);

        /// <summary>
        /// Authentica o usuário.
        /// </summary>
        /// <param name="ldapPath">Caminho do ldap (LDAPS).</param>
        /// <param name="username">Nome do usuário que será verificado.</param>
        /// <param name="password">Senha do usuário que será verificado.</param>
        /// <param name="LDAPSEnabled">Habilita LDAPS.</param>
        /// <returns>Retorna o ID do ADD.</returns>
        [WebMethod]
        [OperationContract(Name = "AuthenticateLDAPS")]
        string Authenticate(string ldapPath, string username, string password, bool LDAPSEnabled);

        /// <summary>
        /// Verifica se o grupo existe.
        /// </summary>
        /// <param name="ldapPath">Caminho do ldap.</param>
        /// <param name="ldapAdminUserName">Nome do serviço que terá direitos para verificar o grupo.</param>
        /// <param name="ldapAdminPassword">Senha do serviço que terá direitos para verificar o grupo.</param>
        /// <param name="groupName">Nome do grupo que será verificado.</param>
        /// <returns>Retorna o ID do ADD.</returns>
        [OperationContract]
        string VerifyGroup(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string groupName);

        /// <summary>
        /// Cria um usuário no ldap.
        /// </summary>
        /// <param name="ldapPath">Caminho do ldap.</param>
        /// <param name="ldapAdminUserName">Nome do serviço que terá direitos para criar o usuário.</param>
        /// <param name="ldapAdminPassword">Senha do serviço que terá direitos para criar o usuário.</param>
        /// <param name="userName">Nome do usuário que será criado.</param>
        /// <param name="password">Senha do usuário que será criado.</param>
        /// <param name="userData">Descrição do usuário que será criado.</param>
        /// <returns>Retorna o ID do ADD.</returns>
        [OperationContract]
        string CreateUserAccount(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string userName,
            string password, string userData);

        /// <summary>
        /// Adiciona o usuário ao grupo.
        /// </summary>
        /// <param name="ldapPath">Caminho do ldap.</param>
        /// <param name="ldapAdminUserName">Nome do serviço que terá direitos para adicionar no grupo.</param>
        /// <param name="ldapAdminPassword">Senha do serviço que terá direitos para adicionar no grupo.</param>
        /// <param name="userName">Nome do usuário que será adicionado no grupo.</param>
        /// <param name="groupName">Grupo na qual o usuário será adicionado.</param>
        /// <returns>Retorna o ID do ADD.</returns>
        [OperationContract]
        string AddUserToGroup(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string userName,
            string groupName);

        /// <summary>
        /// Altera a senha do usuário.
        /// </summary>
        /// <param name="ldapPath">Caminho do ldap.</param>
        /// <param name="ldapAdminUserName">Nome do serviço que terá direitos para alterar a senha.</param>
        /// <param name="ldapAdminPassword">Senha do serviço que terá direitos para alterar a senha.</param>
        /// <param name="userName">Nome do usuário que será alterado a senha.</param>
        /// <param name="oldPassword">Senha atual do usuário que será alterado.</param>
        /// <param name="newPassword">Nova senha para o usuário.</param>
        /// <returns>Retorna o ID do ADD.</returns>
        [OperationContract]
        string ChangePassword(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string userName,
            string oldPassword, string newPassword);

        /// <summary>
        /// Remove o usuário.
        /// </summary>
        /// <param name="ldapPath">Caminho do ldap.</param>
        /// <param name="ldapAdminUserName">Nome do serviço que terá direitos para remover o usuário.</param>
        /// <param name="ldapAdminPassword">Senha do serviço que terá direitos para remover o usuário.</param>
        /// <param name="userName">Nome do usuário que será removido.</param>
        /// <returns>Retorna o ID do ADD.</returns>
        [OperationContract]
        string DeleteUserAccount(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string userName);

        /// <summary>
        /// Verifica se o usuário é obrigado a alterar a senha ao logar.
        /// </summary>
        /// <param name="ldapPath">Caminho do ldap.</param>
        /// <param name="userName">Nome do usuário que será verificado</param>
        /// <returns>Retorna o ID do ADD.</returns>
        [OperationContract]
        string GetChangePasswordOnNextLogin(string ldapPath, string userName);

        /// <summary>
        /// Verifica se a conta do usuário foi travada.
        /// </summary>
        /// <param name="ldapPath">Caminho do ldap.</param>
        /// <param name="userName">Nome do usuário que será verificado.</param>
        /// <returns>Retorna o ID do ADD.</returns>
        [OperationContract]
        string IsAccountLocked(string ldapPath, string userName);

        /// <summary>
        /// Verifica se a conta do usuário expirou.
        /// </summary>
        /// <param name="ldapPath">Caminho do ldap.</param>
        /// <param name="userName">Nome do usuário que será verificado.</param>
        /// <returns>Retorna o ID do ADD.</returns>
        [OperationContract]
        string IsAccountExpired(string ldapPath, string userName);
    }
}
