using GARMEREL.Lib.Monitoring.Tracklog;
using GARMEREL.Lib.Server.LDAP;
using System;
using System.Data;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Reflection;
using System.Text;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Implementação padrão de leitura de dados do Diretório Ativo da Microsoft.
    /// </summary>
    internal class SOLRITRALdapDefaultProvider : IRMSLdapProvider
    {
        #region auto properties
        /// <summary>
        /// Usuário de administrador de diretório ativo
        /// </summary>
        public string LdapAdminUser { get; set; }

        /// <summary>
        /// Senha de administrador de diretório ativo
        /// </summary>
        public string LdapAdminPswd { get; set; }

        #endregion auto properties

        #region membros privados

        private readonly System.DirectoryServices.AuthenticationTypes _ldapAuthenticationType;

        #endregion membros privados

        #region construtores

        public SOLRITRALdapDefaultProvider()
        {
        }

        public SOLRITRALdapDefaultProvider(string ldapAdminUser, string ldapAdminPswd)
        {
            LdapAdminUser = ldapAdminUser;
            LdapAdminPswd = ldapAdminPswd;
            _ldapAuthenticationType = System.DirectoryServices.AuthenticationTypes.Secure;
        }

        public SOLRITRALdapDefaultProvider(string ldapAdminUser, string ldapAdminPswd, System.DirectoryServices.AuthenticationTypes authenticationType)
        {
            LdapAdminUser = ldapAdminUser;
            LdapAdminPswd = ldapAdminPswd;
            _ldapAuthenticationType = authenticationType;
        }

        #endregion construtores

        #region métodos públicos

        /// <summary>
        /// Autentica o usuário especificado de acordo com o domínio fornecido, a senha de verificação.
        /// </summary>
        /// <param name="ldapPath">Caminho do serviço de diretórios (LDAP/AD)</param>
        /// <param name="domain">Nome do domínio</param>
        /// <param name="username">Nome deste funcionário</param>
        /// <param name="password">A senha pode conter espaços vazios e/ou letras maiúsculas e minúsculas</param>
        /// <returns>bool</returns>
        public bool Authenticate(string ldapPath, string domain, string username, string password)
        {
            var fullUserName = domain + "\\" + username;

            return InternalAuthenticate(ldapPath, fullUserName, password);
        }

        /// <summary>
        /// Autentica o usuário especificado de acordo com o LDAP e senha fornecidos
        /// </summary>
        /// <param name="ldapPath">Caminho do serviço de diretórios (LDAP/AD)</param>
        /// <param name="username">Usuário do LDAP</param>
        /// <param name="password">A senha pode conter espaços vazios e/ou letras maiúsculas e minúsculas</param>
        /// <returns>bool</returns>
        public bool Authenticate(string ldapPath, string username, string password)
        {
            return InternalAuthenticate(ldapPath, username, password);
        }

        /// <summary>
        /// Autentica o usuário especificado de acordo com o LDAP e senha fornecidos, retornando o status da operação (sucesso/falha + dados do usuário)
        /// </summary>
        /// <param name="ldapPath">Caminho do serviço de diretórios (LDAP/AD)</param>
        /// <param name="username">Usuário do LDAP</param>
        /// <param name="password">A senha pode conter espaços vazios e/ou letras maiúsculas e minúsculas</param>
        /// <param name="isLdapIntegrationEnabled">Se a integração com LDAP está habilitada. Além disso, verifica se as propriedades de acesso ao AD estão preenchidas</param>
        /// <returns>bool</returns>
        public SOLRITRALdapProviderAuthenticateStatus CheckAuthenticateStatus(string ldapPath, string username, string password, bool isLdapIntegrationEnabled)
        {
            return InternalCheckAuthenticateStatus(ldapPath, username, password, isLdapIntegrationEnabled);
        }

        /// <summary>
        /// Verifica o status de autenticação do usuário na AD
        /// </summary>
        /// <param name="ldapPath">Caminho do serviço de diretórios (LDAP/AD)</param>
        /// <param name="username">Nome do usuário em formato de rede: DOMINIO\\USUARIO</param>        
        /// <param name="password">Senha do usuário</param>
        /// <param name="isLdapIntegrationEnabled">Se a integração com LDAP está habilitada. Além disso, verifica se as propriedades de acesso ao AD estão preenchidas</param>
        /// <returns>Status de autenticação do usuário na AD</returns>
        private SOLRITRALdapProviderAuthenticateStatus InternalCheckAuthenticateStatus(string ldapPath, string username, string password, bool isLdapIntegrationEnabled)
        {
            var status = new SOLRITRALdapProviderAuthenticateStatus();

            try
            {
                status.IsSucess = InternalAuthenticate(ldapPath, username, password);
            }
            catch
            {
                status.IsSucess = false;

                // Ajustando falhas de login para o LDAP (Passo a Passo para detectar onde deu algum erro)
                // UserExists           => Se usuário existe no LDAP. Se False indica que usuário não existe. Caso True, continuará a verificação dos parametros
                // UserEnabled          => Se usuário foi desativado
                // UserIsLocked         => Se usuário foi bloqueado
                // UserIsExpired        => Se conta de usuário expirou
                // IsValidCredentials   => Se username/password informados retornaram sucesso
                // UserPasswordIsExpired=> Se senha do usuário expirou
                // UserCanChangePassword=> Se o usuário não pode alterar a senha

                if (isLdapIntegrationEnabled && !string.IsNullOrEmpty(LdapAdminUser) &&
                                                !string.IsNullOrEmpty(LdapAdminPswd))
                {
                    var userExists = CheckUserExists(ldapPath, LdapAdminUser, LdapAdminPswd, username);

                    status.UserExists = userExists;

                    if (userExists)
                    {
                        status.UserEnabled = IsAccountEnabled(ldapPath, LdapAdminUser, LdapAdminPswd, username);

                        if (!status.UserEnabled.Value)
                        {
                            return status;
                        }

                        status.UserIsLocked = IsAccountLocked(ldapPath, LdapAdminUser, LdapAdminPswd, username);

                        if (status.UserIsLocked.Value)
                        {
                            return status;
                        }

                        status.UserIsExpired = IsAccountExpired(ldapPath, LdapAdminUser, LdapAdminPswd, username);

                        if (status.UserIsExpired.Value)
                        {
                            return status;
                        }

                        status.IsValidCredentials = IsValidCredentials(ldapPath, LdapAdminUser, LdapAdminPswd, username, password);

                        var userPasswordIsExpired = GetChangePasswordOnNextLogin(ldapPath, LdapAdminUser, LdapAdminPswd, username);
                        var userLastUpdated = GetPwdLastSet(ldapPath, LdapAdminUser, LdapAdminPswd, username);
                        status.UserPasswordIsExpired = userPasswordIsExpired;
                        status.UserLastPasswordUpdated = userLastUpdated;
                    }
                }
            }

            return status;
        }

        private static bool IsValidCredentials(string ldapPath, string adminUser, string adminPassword, string userName, string password)
        {
            var fullLdapPath = ldapPath.Contains("//") ? ldapPath.Substring(ldapPath.IndexOf("//", StringComparison.Ordinal) + 2) : ldapPath;
            
            var context = new PrincipalContext(ContextType.Domain, fullLdapPath, null, adminUser, adminPassword);
            var result = context.ValidateCredentials(userName, password);
            if (result) return true;

            var up = UserPrincipal.FindByIdentity(context, userName);

            // So faz o ajuste quando o usuário nao retornou o atributo pwdLastSet (Quando este atributo é nulo, indica que é necessário alterar a senha)
            if (up == null || up.LastPasswordSet.HasValue) return false;

            var de = up.GetUnderlyingObject() as DirectoryEntry;
            
            if (de == null) return false;
            
            var lastPwdSet = de.Properties["pwdLastSet"];
            try
            {
                lastPwdSet.Value = -1;
                de.CommitChanges();
                context.ValidateCredentials(userName, password);

                result = context.ValidateCredentials(userName, password);
            }
            catch
            {
                result = false;
            }
            finally
            {
                // Volta a senha para o padrão no AD da configuração: Zero indica que o usuário deve alterar a senha no próximo logon
                lastPwdSet.Value = 0;
                de.CommitChanges();
            }

            return result;
        }
        
        private bool InternalAuthenticate(string ldapPath, string username, string password)
        {
            var entry = GetDirectoryObject(ldapPath, username, password);

            try
            {
                var unused = entry.NativeObject;
                var search = new DirectorySearcher(entry)
                {
                    Filter = "(SAMAccountName=" + EscapeLdapFilterValue(RemoveDomainFromUserName(username)) + ")" // RM-94209: removido busca pelo campo userPrincipalName, usaremos somente o campo SAMAccountName
                };
                search.PropertiesToLoad.Add("distinguishedName");
                search.PropertiesToLoad.Add("AccountExpires");

                var result = search.FindOne();

                if (result == null) return false;
            }
            catch (Exception e)
            {
                if (e is DirectoryServicesCOMException { ErrorCode: -2147023570 } == false) //Ocorreu um erro de logon : Nome de usuário desconhecido ou senha inválida.
                {
                    SOLRITRATracklog.Warning(LogOption.None, TargetLog.Login.LDAP.General,
                        "Ocorreu um erro ao autenticar o usuário {username} no LDAP.", e, args: new object[] { username });
                }
                throw new SOLRITRALoginException(SOLRITRALoginErrorCode.Senha);
            }

            return true;
        }

        /// <summary>
        /// Verifica se o grupo indicado existe no diretório
        /// </summary>
        /// <param name="ldapPath">Caminho do serviço de diretórios (LDAP/AD)</param>
        /// <param name="ldapAdminUserName">Usuário administrador do diretório</param>
        /// <param name="ldapAdminPassword">Senha do usuário administrador</param>
        /// <param name="groupName">Nome do grupo a ser criado</param>
        /// <returns>Mensagem de inconsistência na busca do grupo</returns>
        public string VerifyGroup(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string groupName)
        {
            try
            {
                return GetGroup(ldapPath, ldapAdminUserName, ldapAdminPassword, groupName) == null ? string.Format(Properties.Resources.SLibValidLDAPNaoPossivelEncontrarGrupo, groupName) : string.Empty;
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// Remove o domínio do usuário.
        /// </summary>
        /// <param name="username">Retorna apenas o nome do usuário no caso do username ser no formaato '[NOMEDOMINIO]\USUARIO'</param>
        /// <returns></returns>
        private static string RemoveDomainFromUserName(string username)
        {
            return username.Contains("\\") ? username.Substring(username.IndexOf("\\", StringComparison.Ordinal) + 1) : username;
        }

        /// <summary>
        /// Escapa os caracteres especiais de um valor usado em filtro LDAP.
        /// </summary>
        /// <param name="value">Valor a ser usado no filtro</param>
        /// <returns>Valor escapado</returns>
        private static string EscapeLdapFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value)) return value;

            var builder = new StringBuilder();
            foreach (var c in value)
            {
                switch (c)
                {
                    case '\\': builder.Append("\\5c"); break;
                    case '*': builder.Append("\\2a"); break;
                    case '(': builder.Append("\\28"); break;
                    case ')': builder.Append("\\29"); break;
                    case '\0': builder.Append("\\00"); break;
                    default: builder.Append(c); break;
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Cria uma conta de usuário no diretório. Não obrigatório alterar senha no próximo acesso
        /// </summary>
        /// <param name="ldapPath">Caminho do serviço de diretórios (LDAP/AD)</param>
        /// <param name="ldapAdminUserName">Usuário administrador do diretório</param>
        /// <param name="ldapAdminPassword">Senha do usuário administrador</param>
        /// <param name="userName">Nome do usuário a ser criado</param>
        /// <param name="userPassword">Senha do usuário a ser criado</param>
        /// <param name="userData">Dados do usuário a ser criado (GUID, nome, etc...)</param>
        /// <returns>GUID do usuário criado</returns>
        public string CreateUserAccount(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string userName, string userPassword,
                                             DataRow userData)
        {
            return CreateUserAccount(ldapPath, ldapAdminUserName, ldapAdminPassword, userName, userPassword, userData, false);
        }

        /// <summary>
        /// Cria uma conta de usuário no diretório. Não obrigatório alterar senha no próximo acesso
        /// </summary>
        /// <param name="ldapPath">Caminho do serviço de diretórios (LDAP/AD)</param>
        /// <param name="ldapAdminUserName">Usuário administrador do diretório</param>
        /// <param name="ldapAdminPassword">Senha do usuário administrador</param>
        /// <param name="userName">Nome do usuário a ser criado</param>
        /// <param name="userPassword">Senha do usuário a ser criado</param>
        /// <param name="userData">Dados do usuário a ser criado (GUID, nome, etc...)</param>
        /// <param name="ldapUseNameWithCN">Indica se deve usar o campo Nome do CN</param>
        /// <returns>GUID do usuário criado</returns>
        public string CreateUserAccount(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string userName, string userPassword,
                                             DataRow userData, bool ldapUseNameWithCN)
        {
            var userGuid = string.Empty;
            var entryIsCreated = false;

            try
            {
                var userName2 = userData["NOME"].ToString();
                if (string.IsNullOrEmpty(userName2))
                    throw new SOLRITRAApplicationException(Properties.Resources.SLibValidUsuarioSemNome);

                var firstName = userName2.Contains(" ") ? userName2.Split(' ')[0] : userName2;
                var lastName = userName2.Contains(" ") ? userName2.Split(' ')[userName2.Split(' ').Length - 1] : "";
                var entryDirectory = GetDirectoryObject(ldapPath, ldapAdminUserName, ldapAdminPassword);

                using (var newUser = entryDirectory.Children.Add("CN=" + (ldapUseNameWithCN ? userName2 : userName) + ",CN=Users", "user"))
                {
                    // User logon name
                    newUser.Properties["SAMAccountName"].Value = userName;//CODUSUARIO = SAMAccountName
                    // Display Name
                    newUser.Properties["displayname"].Add(userName2); //NOME
                    // First name
                    newUser.Properties["givenname"].Add(firstName); //NOME
                    // Last name
                    if (!string.IsNullOrEmpty(lastName))
                        newUser.Properties["sn"].Add(lastName); //NOME
                    // User Principal Name
                    var codUsuarioRede = userData["CODUSUARIOREDE"]?.ToString(); // Nome de rede
                    var dominioRede = userData["DOMINIOREDE"]?.ToString();

                    if (!string.IsNullOrEmpty(codUsuarioRede))
                    {
                        var userPrincipalName = codUsuarioRede;
                        if (!string.IsNullOrEmpty(dominioRede)) userPrincipalName += "@" + dominioRede;
                        newUser.Properties["userPrincipalName"].Add(userPrincipalName);
                    }

                    // Expires
                    DateTime expiryDate;
                    if (userData["DATAEXPIRACAO"] is DateTime expiryDateObj && (expiryDate = expiryDateObj) != DateTime.MinValue)
                        newUser.InvokeSet("accountexpirationdate", expiryDate.AddDays(1));

                    // Commit
                    newUser.CommitChanges();
                    userGuid = newUser.Guid.ToString();
                    entryIsCreated = true;

                    try
                    {
                        // Set the password
                        newUser.Invoke("SetPassword", userPassword);
                        //Must Change Password = 0
                        var userAccountControl = (int)newUser.Properties["userAccountControl"].Value;
                        var userAccountControl2 = userAccountControl & ~0x2;

                        newUser.Properties["userAccountControl"].Value = userAccountControl2;
                        newUser.Properties["pwdLastSet"].Value = SOLRITRAConvert.ToString(userData["OBRIGAALTERARSENHA"]) == "T" ? 0 : -1;
                        newUser.CommitChanges();
                    }
                    finally
                    {
                        entryDirectory.Close();
                        newUser.Close();
                    }
                }
            }
            catch (Exception e)
            {
                if (entryIsCreated)
                    DeleteUserAccount(ldapPath, ldapAdminUserName, ldapAdminPassword, userName);

                throw new SOLRITRAApplicationException(string.Format(
                    Properties.Resources.SLibValidLDAPErroCriandoUsuario, userName, e.InnerException != null ? e.InnerException.Message : e.Message));
            }
            return userGuid;
        }

        #region métodos internos

        private DirectoryEntry GetDirectoryObject(string ldapPath, string ldapAdminUserName, string ldapAdminPassword)
        {
            try
            {
                return new DirectoryEntry(ldapPath, ldapAdminUserName, ldapAdminPassword, _ldapAuthenticationType);
            }
            catch (Exception e)
            {
                throw new SOLRITRAApplicationException(string.Format(Properties.Resources.SLibValidLDAPErroObtendoServicoDiretorios, ldapPath, e.Message));
            }
        }

        private DirectoryEntry GetUser(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string userName)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(userName))
                {
                    throw new SOLRITRAApplicationException(Properties.Resources.SLibLdapNetworkUserIsEmpty);
                }

                var entry = GetDirectoryObject(ldapPath, ldapAdminUserName, ldapAdminPassword);

                var search = new DirectorySearcher
                {
                    SearchRoot = entry,
                    Filter = $"(&(objectClass=user)(SAMAccountName={EscapeLdapFilterValue(userName)}))",
                    SearchScope = SearchScope.Subtree
                };

                var result = search.FindOne();

                if (result != null) return GetDirectoryObject(result.Path, ldapAdminUserName, ldapAdminPassword);

                return null;
            }
            catch (Exception e)
            {
                throw new SOLRITRAApplicationException(
                    string.Format(Properties.Resources.SLibValidLDAPErroObtendoUsuario, userName, e.Message));
            }
        }

        /// <summary>
        /// Retorna se o usuário existe no provider de AD
        /// </summary>
        /// <param name="ldapPath">Caminho do serviço de diretórios (LDAP/AD)</param>
        /// <param name="ldapAdminUserName">Usuário administrador do diretório</param>
        /// <param name="ldapAdminPassword">Senha do usuário administrador</param>
        /// <param name="userName">Nome do usuário</param>
        /// <returns></returns>
        public bool CheckUserExists(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string userName)
        {
            try
            {
                var entry = GetDirectoryObject(ldapPath, ldapAdminUserName, ldapAdminPassword);

                var search = new DirectorySearcher
                {
                    SearchRoot = entry,
                    Filter = $"(&(objectClass=user)(SAMAccountName={EscapeLdapFilterValue(userName)}))",
                    SearchScope = SearchScope.Subtree
                };

                var result = search.FindOne();

                if (result != null) return true;

                SOLRITRATracklog.Information(LogOption.Audit, TargetLog.Login.LDAP.NotExists, "Usuário {User} não existe no LDAP.", args: new object[] { userName });

                return false;
            }
            catch (Exception e)
            {
                throw new SOLRITRAApplicationException(Properties.Resources.SLibValidLDAPErroAutenticandoUsuario + e.Message);
            }
        }

        /// <summary>
        /// Retorna se o usuário e o guid são o mesmo no AD
        /// </summary>
        /// <param name="ldapPath">Caminho do serviço de diretórios (LDAP/AD)</param>
        /// <param name="ldapAdminUserName">Usuário administrador do diretório</param>
        /// <param name="ldapAdminPassword">Senha do usuário administrador</param>
        /// <param name="userName">Nome do usuario a ser localizado</param>
        /// <param name="ldapGuid">Guid do usuário a ser localizado</param>
        /// <returns></returns>
        public bool CheckUserGuidExists(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string userName, string ldapGuid)
        {
            try
            {
                var entry = GetUser(ldapPath, ldapAdminUserName, ldapAdminPassword, userName);

                if (entry != null)
                    if (entry.Guid.ToString().Equals(ldapGuid))
                        return true;


                SOLRITRATracklog.Information(LogOption.None, TargetLog.Login.LDAP.NotExists,
                    "Usuário " + userName + " não existe no LDAP.", args: new object[] { userName });

                return false;
            }
            catch (Exception e)
            {
                throw new SOLRITRAApplicationException(Properties.Resources.SLibValidLDAPErroAutenticandoUsuario + e.Message);
            }
        }

        /// <summary>
        /// Busca o grupo com o nome especificado no diretório.
        /// </summary>
        /// <param name="ldapPath">Caminho do serviço de diretórios (LDAP/AD)</param>
        /// <param name="ldapAdminUserName">Usuário administrador do diretório</param>
        /// <param name="ldapAdminPassword">Senha do usuário administrador</param>
        /// <param name="groupName">Nome do grupo a ser localizado</param>
        /// <returns>Entrada no diretório para o grupo pesquisado</returns>
        private DirectoryEntry GetGroup(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string groupName)
        {
            try
            {
                var entry = GetDirectoryObject(ldapPath, ldapAdminUserName, ldapAdminPassword);

                var search = new DirectorySearcher
                {
                    SearchRoot = entry,
                    Filter = $"(&(objectCategory=group)(cn={EscapeLdapFilterValue(groupName)}))",
                    SearchScope = SearchScope.Subtree
                };

                var result = search.FindOne();

                if (result != null)
                {
                    return GetDirectoryObject(result.Path, ldapAdminUserName, ldapAdminPassword);
                }

                return null;
            }
            catch (Exception e)
            {
                throw new SOLRITRAApplicationException(string.Format(Properties.Resources.SLibValidLDAPErroObtendoGrupo, groupName, e.Message));
            }
        }

        /// <summary>
        /// Adiciona o usuário indicado (via nome) em um dado grupo.
        /// </summary>
        /// <param name="ldapPath">Caminho do serviço de diretórios (LDAP/AD)</param>
        /// <param name="ldapAdminUserName">Usuário administrador do diretório</param>
        /// <param name="ldapAdminPassword">Senha do usuário administrador</param>
        /// <param name="userName">Nome do usuário a ser adicionado no grupo</param>
        /// <param name="groupName">Nome do grupo a ter o usuário adicionado</param>
        public void AddUserToGroup(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string userName, string groupName)
        {
            var user = GetUser(ldapPath, ldapAdminUserName, ldapAdminPassword, userName);
            if (user == null) { 
                throw new SOLRITRAApplicationException(Properties.Resources.S_buuserIsNull); 
            } 

            var grp = GetGroup(ldapPath, ldapAdminUserName, ldapAdminPassword, groupName);

            if (grp != null)
            {
                try
                {
                    grp.Invoke("Add", user.Path);
                    grp.CommitChanges();
                    grp.Close();
                    user.Close();
                }
                catch (Exception e)
                {
                    throw new SOLRITRAApplicationException(
                        string.Format(Properties.Resources.SLibValidLDAPErroAdicionandoUsuarioAoGrupo, user.Path, grp.Path, e.Message));
                }
            }
            else throw new SOLRITRAApplicationException(string.Format(Properties.Resources.SLibValidLDAPNaoPossivelEncontrarGrupo, groupName));
        }

        /// <summary>
        /// Deleta a conta de usuário do diretório
        /// </summary>
        /// <param name="ldapPath">Caminho do serviço de diretórios (LDAP/AD)</param>
        /// <param name="ldapAdminUserName">Usuário administrador do diretório</param>
        /// <param name="ldapAdminPassword">Senha do usuário administrador</param>
        /// <param name="userName">Nome do usuário a ser excluído</param>
        public void DeleteUserAccount(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string userName)
        {
            var user = GetUser(ldapPath, ldapAdminUserName, ldapAdminPassword, userName);

            if (user != null)
            {
                try
                {
                    var parentDe = user.Parent;
                    parentDe.Children.Remove(user);
                    parentDe.CommitChanges();
                    parentDe.Close();
                }
                catch (Exception e)
                {
                    throw new SOLRITRAApplicationException(string.Format(Properties.Resources.SLibValidLDAPErroRemovendoUsuarioDoCaminho, user.Path, ldapPath, e.Message));
                }
            }
        }

        /// <summary>
        /// Cria uma nova senha para o usuário no dado diretório
        /// </summary>
        /// <param name="ldapPath">Caminho do serviço de diretórios (LDAP/AD)</param>
        /// <param name="ldapAdminUserName">Usuário administrador do diretório</param>
        /// <param name="ldapAdminPassword">Senha do usuário administrador</param>
        /// <param name="userName">Nome do usuário a ter a senha trocada</param>
        /// <param name="oldPassword">Senha de usuário atual</param>
        /// <param name="newPassword">Nova senha do usuário</param>
        public bool ChangePassword(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string userName, string oldPassword, string newPassword)
        {
            var user = GetUser(ldapPath, ldapAdminUserName, ldapAdminPassword, userName);
            if (user == null) return false;

            try
            {
                user.Invoke("SetPassword", newPassword);
                user.Close();
                return true;
            }
            catch (Exception e)
            {
                throw new SOLRITRAApplicationException(string.Format(Properties.Resources.SLibValidLDAPErroAlterandoSenhaUsuario, user.Path, e.InnerException == null ? e.Message : e.InnerException.Message));
            }
        }

        /// <summary>
        /// Seta configuração de troca de senha para o usuário informado
        /// </summary>
        /// <param name="ldapPath">Caminho do serviço de diretórios (LDAP/AD)</param>
        /// <param name="ldapAdminUserName">Usuário administrador do diretório</param>
        /// <param name="ldapAdminPassword">Senha do usuário administrador</param>
        /// <param name="userName">Nome do usuário que terá a configuração de troca de senha alterada</param>
        /// <param name="mustChange">Se o usuário deverá trocar a senha no próximo logon</param>
        public void SetChangePasswordOnNextLogin(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string userName, bool mustChange)
        {
            var status = -1;
            if (mustChange) { status = 0; }
            var user = GetUser(ldapPath, ldapAdminUserName, ldapAdminPassword, userName);

            try
            {
                user.Properties["pwdLastSet"].Value = status;
                user.CommitChanges();
                user.Close();
            }
            catch (Exception e)
            {
                throw new SOLRITRAApplicationException(string.Format(Properties.Resources.SLibLDAPMustChangePasswordError, user.Path, e.InnerException == null ? e.Message : e.InnerException.Message));
            }
        }
        public long GetPwdLastSet(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string userName)
        {
            var user = GetUser(ldapPath, ldapAdminUserName, ldapAdminPassword, userName);

            try
            {
                var search = new DirectorySearcher(user)
                {
                    Filter = "(&(objectClass=user)(SAMAccountName=" + EscapeLdapFilterValue(userName) + "))"
                };

                search.PropertiesToLoad.Add("pwdLastSet");
                search.SearchScope = SearchScope.Subtree;
                var results = search.FindOne();

                var pwdLastSet = long.Parse(results.Properties["pwdLastSet"][0].ToString());

                return pwdLastSet;
            }
            catch (Exception e)
            {
                throw new SOLRITRAApplicationException(string.Format(Properties.Resources.SLibValidLDAPErroObtendoUsuario, userName, e.Message));
            }
        }
        public bool GetChangePasswordOnNextLogin(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string userName)
        {
            var user = GetUser(ldapPath, ldapAdminUserName, ldapAdminPassword, userName);

            try
            {
                var search = new DirectorySearcher(user)
                {
                    Filter = "(&(objectClass=user)(SAMAccountName=" + EscapeLdapFilterValue(userName) + "))"
                };

                search.PropertiesToLoad.Add("userAccountControl");
                search.PropertiesToLoad.Add("pwdLastSet");
                search.SearchScope = SearchScope.Subtree;
                var results = search.FindOne();

                var de = GetDirectoryObject(ldapPath, ldapAdminUserName, ldapAdminPassword);
                DateTime dt;

                var pwdLastSet = long.Parse(results.Properties["pwdLastSet"][0].ToString());

                if (pwdLastSet == 0)
                {
                    return true;
                }

                if (long.TryParse(de.Properties["maxPwdAge"].Value.ToString(), out var maxLong))
                {
                    dt = GetLastExpiredDate(maxLong, results);
                    return DateTime.Now >= dt;
                }

                // If the maxLong parse above fails (expected to see this with
                // non-2008 AD schema), we want to try the AcctFlag "Password Never
                // Expires" (0x10000) just in case there is a GPO for that.
                try
                {
                    if (((int)user.Properties["userAccountControl"].Value & 0x10000) != 0)
                    {
                        return false; // Password Never Expires==true
                    }

                    maxLong = LongFromLargeInteger(de.Properties["maxPwdAge"][0]);
                    dt = GetLastExpiredDate(maxLong, results);
                    return DateTime.Now >= dt;
                }
                catch
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                throw new SOLRITRAApplicationException(string.Format(Properties.Resources.SLibValidLDAPErroObtendoUsuario, userName, e.Message));
            }
        }

        private static DateTime GetLastExpiredDate(long maxAge, SearchResult results)
        {
            var pwdLastSet = long.Parse(results.Properties["pwdLastSet"][0].ToString());
            var pwlFileTime = DateTime.FromFileTime(pwdLastSet);

            var v = pwdLastSet - maxAge;
            var dt = DateTime.FromFileTime(v);
            dt = new DateTime(dt.Year, dt.Month, dt.Day, pwlFileTime.Hour, pwlFileTime.Minute, pwlFileTime.Second);
            return dt;
        }

        private static long LongFromLargeInteger(object largeInteger)
        {
            var type = largeInteger.GetType();
            var highPart = (int)type.InvokeMember("HighPart", BindingFlags.GetProperty, null, largeInteger, null);
            var lowPart = (int)type.InvokeMember("LowPart", BindingFlags.GetProperty, null, largeInteger, null);
            return (long)highPart << 32 | (uint)lowPart;
        }

        /// <summary>
        /// Verifica se a conta de usuário está bloqueada
        /// </summary>
        /// <param name="ldapPath">Caminho do serviço de diretórios (LDAP/AD)</param>
        /// <param name="ldapAdminUserName">Usuário administrador do diretório</param>
        /// <param name="ldapAdminPassword">Senha do usuário administrador</param>
        /// <param name="userName">Nome do usuário</param>
        /// <returns></returns>
        public bool IsAccountLocked(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string userName)
        {
            var entry = GetUser(ldapPath, ldapAdminUserName, ldapAdminPassword, userName);
            var search = new DirectorySearcher(entry);

            try
            {
                search.Filter = "(SAMAccountName=" + EscapeLdapFilterValue(RemoveDomainFromUserName(userName)) + ")"; // RM-94209: removido busca pelo campo userPrincipalName, usaremos somente o campo SAMAccountName
                search.PropertiesToLoad.Add("distinguishedName");
                search.PropertiesToLoad.Add("AccountExpires");

                search.FindOne();
            }
            catch (Exception e)
            {
                throw new SOLRITRAApplicationException(Properties.Resources.SLibValidLDAPErroAutenticandoUsuario + e.Message);
            }

            if (entry == null) return false;
            var locked = Convert.ToBoolean(entry.InvokeGet("IsAccountLocked"));
            if (locked)
            {
                SOLRITRATracklog.Information(LogOption.None, TargetLog.Login.LDAP.Locked, "Usuário {User} está bloqueado no LDAP.", args: new object[] { userName });
            }
            return locked;
        }

        /// <summary>
        /// Verifica se a conta de usuário está expirada
        /// </summary>
        /// <param name="ldapPath">Caminho do serviço de diretórios (LDAP/AD)</param>
        /// <param name="ldapAdminUserName">Usuário administrador do diretório</param>
        /// <param name="ldapAdminPassword">Senha do usuário administrador</param>
        /// <param name="userName">Nome do usuário</param>
        /// <returns></returns>
        public bool IsAccountExpired(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string userName)
        {
            var expired = false;

            var entry = GetUser(ldapPath, ldapAdminUserName, ldapAdminPassword, userName);
            var search = new DirectorySearcher(entry)
            {
                Filter = "(SAMAccountName=" + EscapeLdapFilterValue(RemoveDomainFromUserName(userName)) + ")"
            };

            search.PropertiesToLoad.Add("distinguishedName");
            search.PropertiesToLoad.Add("AccountExpires");

            var result = search.FindOne();

            // Caso usuário não acha (Domínio incorreto/Username não encontrado), ou propriedades "AccountExpires" não foi populada
            if (result == null || result.Properties["AccountExpires"].Count == 0)
            {
                expired = true;
            }

            // Caso não retornou valores inválidos, vamos verificar se o usuario está expirado
            if (!expired)
            {
                var accountExpires = (long)result.Properties["AccountExpires"][0];

                // 9223372036854775807 = 0 ou Long.MAX_VALUE (Omitidos como "Nunca expirar" no LDAP: https://stackoverflow.com/a/1524821/1982771)
                if (accountExpires == long.MaxValue || accountExpires == 0)
                {
                    expired = false;
                }
                else
                {
                    var expirationDate = new DateTime(1601, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddTicks(accountExpires);
                    expired = DateTime.Now >= expirationDate;
                }
            }

            if (expired)
            {
                SOLRITRATracklog.Information(LogOption.None, TargetLog.Login.LDAP.Expired, "Usuário {User} está expirado no LDAP.", args: new object[] { userName });
            }
            return expired;
        }

        /// <summary>
        /// Retorna se a conta de usuário está ativa
        /// </summary>
        /// <param name="ldapPath">Caminho do serviço de diretórios (LDAP/AD)</param>
        /// <param name="ldapAdminUserName">Usuário administrador do diretório</param>
        /// <param name="ldapAdminPassword">Senha do usuário administrador</param>
        /// <param name="userName">Nome do usuário</param>
        /// <returns></returns>
        public bool IsAccountEnabled(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string userName)
        {
            var enabled = false;

            var entry = GetUser(ldapPath, ldapAdminUserName, ldapAdminPassword, userName);

            try
            {
                if (entry?.NativeGuid == null) return false;

                var flags = (int)entry.Properties["userAccountControl"].Value;
                enabled = !SOLRITRAConvert.ToBoolean((flags & 0x2), true);

                if (!enabled)
                {
                    SOLRITRATracklog.Information(LogOption.None, TargetLog.Login.LDAP.Expired, "Usuário {User} está desativado no LDAP.", args: new object[] { userName });
                }
            }
            catch (Exception e)
            {
                SOLRITRATracklog.Error(LogOption.None, TargetLog.Login.LDAP.NotExists, "Ocorreu um erro ao verificar a conta do usuário " + userName + " no LDAP", e);
            }
            return enabled;
        }

        /// <summary>
        /// Desabilita usuário
        /// </summary>
        /// <param name="ldapPath">Caminho do serviço de diretórios (LDAP/AD)</param>
        /// <param name="ldapAdminUserName">Usuário administrador do diretório</param>
        /// <param name="ldapAdminPassword">Senha do usuário administrador</param>
        /// <param name="userName">Nome do usuário à ser desabilitado</param>
        public void DisableUser(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string userName)
        {
            var entry = GetUser(ldapPath, ldapAdminUserName, ldapAdminPassword, userName);

            try
            {
                var flags = (int)entry.Properties["userAccountControl"].Value;
                entry.Properties["userAccountControl"].Value = flags | 0x2;
                entry.CommitChanges();
            }
            catch (Exception e)
            {
                SOLRITRATracklog.Error(LogOption.None, TargetLog.Login.LDAP.NotExists, "Ocorreu um erro ao desativar o usuário " + userName + " no LDAP", e);
            }
        }

        /// <summary>
        /// Habilita um usuário 
        /// </summary>
        /// <param name="ldapPath">Caminho do serviço de diretórios (LDAP/AD)</param>
        /// <param name="ldapAdminUserName">Usuário administrador do diretório</param>
        /// <param name="ldapAdminPassword">Senha do usuário administrador</param>
        /// <param name="userName">Nome do usuário à ser habilitado</param>
        public void EnableUser(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string userName)
        {
            var entry = GetUser(ldapPath, ldapAdminUserName, ldapAdminPassword, userName);

            try
            {
                var flags = (int)entry.Properties["userAccountControl"].Value;
                entry.Properties["userAccountControl"].Value = flags & ~0x2;
                entry.CommitChanges();
            }
            catch (Exception e)
            {
                SOLRITRATracklog.Error(LogOption.None, TargetLog.Login.LDAP.Expired, "Ocorreu um erro ao ativar o usuário " + userName + " no LDAP", e);
            }
        }

        /// <summary>
        /// Desbloqueia usuário
        /// </summary>
        /// <param name="ldapPath">Caminho do serviço de diretórios (LDAP/AD)</param>
        /// <param name="ldapAdminUserName">Usuário administrador do diretório</param>
        /// <param name="ldapAdminPassword">Senha do usuário administrador</param>
        /// <param name="userName">Nome do usuário à ser desbloqueado</param>
        public void UnlockUser(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string userName)
        {
            var entry = GetUser(ldapPath, ldapAdminUserName, ldapAdminPassword, userName);

            try
            {
                entry.Properties["lockoutTime"].Value = 0;
                entry.CommitChanges();
            }
            catch (Exception e)
            {
                SOLRITRATracklog.Error(LogOption.None, TargetLog.Login.LDAP.Expired, "Ocorreu um erro ao desbloquear o usuário " + userName + " no LDAP", e);
            }
        }

        /// <summary>
        /// Modifica a data de expiração da conta de um usuário em um dado LDAP.
        /// </summary>
        /// <param name="ldapPath">Caminho do serviço de diretórios (LDAP/AD)</param>
        /// <param name="ldapAdminUserName">Usuário administrador do diretório</param>
        /// <param name="ldapAdminPassword">Senha do usuário administrador</param>
        /// <param name="userName">Nome do usuário</param>
        /// <param name="expirationDate">Data de expiração da conta</param>
        public void ChangeAccountExpirationDate(string ldapPath, string ldapAdminUserName, string ldapAdminPassword, string userName, DateTime expirationDate)
        {
            var user = GetUser(ldapPath, ldapAdminUserName, ldapAdminPassword, userName);

            try
            {
                if (user == null) return;
                if (expirationDate != DateTime.MinValue)
                    user.InvokeSet("accountexpirationdate", expirationDate.AddDays(1));
                else
                    user.Properties["AccountExpires"].Value = 0;

                user.CommitChanges();
                user.Close();
            }
            catch (Exception e)
            {
                throw new SOLRITRAApplicationException(string.Format(Properties.Resources.SLibValidLDAPErroAlterandoDataExpiracaoUsuario, user?.Path,
                    e.InnerException == null ? e.Message : e.InnerException.Message));
            }
        }
        #endregion métodos internos

        #endregion métodos públicos
    }
}
