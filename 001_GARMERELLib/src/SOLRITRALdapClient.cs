using System;
using System.Runtime.InteropServices;

namespace GARMEREL.Lib
{
		/// <summary>
		/// Classe que provê acesso ao servidor LDAP.
		/// </summary>
		
    [ComVisible(true)]
		public class SOLRITRALdapClient
		{
			private IRMSLdapServer GetLdapServer()
			{
				return SOLRITRABroker.CreateRemoteObject<IRMSLdapServer>("SOLRITRALdapServer");
			}
		
			/// <summary>
			/// Authenticates the specified ldap path.
			/// </summary>
			/// <param name="ldapPath">The ldap path.</param>
			/// <param name="userName">Name of the user.</param>
			/// <param name="password">The password.</param>
			/// <returns>A String.</returns>
			public String Authenticate(String ldapPath, String userName, String password)
			{
				return GetLdapServer().Authenticate(ldapPath, userName, password);
			}

			public String Authenticate(String ldapPath, String userName, String password, bool LDAPSEnabled)
			{
				return GetLdapServer().Authenticate(ldapPath, userName, password, LDAPSEnabled);
			}

			/// <summary>
			/// Verifies the group.
			/// </summary>
			/// <param name="ldapPath">The ldap path.</param>
			/// <param name="ldapAdminUserName">Name of the ldap admin user.</param>
			/// <param name="ldapAdminPassword">The ldap admin password.</param>
			/// <param name="groupName">Name of the group.</param>
			/// <returns>A String.</returns>
			public String VerifyGroup(String ldapPath, String ldapAdminUserName, String ldapAdminPassword, String groupName)
			{
				return GetLdapServer().VerifyGroup(ldapPath, ldapAdminUserName, ldapAdminPassword, groupName);
			}

			/// <summary>
			/// Creates the user account.
			/// </summary>
			/// <param name="ldapPath">The ldap path.</param>
			/// <param name="ldapAdminUserName">Name of the ldap admin user.</param>
			/// <param name="ldapAdminPassword">The ldap admin password.</param>
			/// <param name="userName">Name of the user.</param>
			/// <param name="password">The password.</param>
			/// <param name="userData">The user data.</param>
			/// <returns>A String.</returns>
			public String CreateUserAccount(String ldapPath, String ldapAdminUserName, String ldapAdminPassword, String userName, String password, String userData)
			{
				return GetLdapServer().CreateUserAccount(ldapPath, ldapAdminUserName, ldapAdminPassword, userName, password, userData);
			}

			/// <summary>
			/// Adds the user to group.
			/// </summary>
			/// <param name="ldapPath">The ldap path.</param>
			/// <param name="ldapAdminUserName">Name of the ldap admin user.</param>
			/// <param name="ldapAdminPassword">The ldap admin password.</param>
			/// <param name="userName">Name of the user.</param>
			/// <param name="groupName">Name of the group.</param>
			/// <returns>A String.</returns>
			public String AddUserToGroup(String ldapPath, String ldapAdminUserName, String ldapAdminPassword, String userName, String groupName)
			{
				return GetLdapServer().AddUserToGroup(ldapPath, ldapAdminUserName, ldapAdminPassword, userName, groupName);
			}

			/// <summary>
			/// Changes the password.
			/// </summary>
			/// <param name="ldapPath">The ldap path.</param>
			/// <param name="ldapAdminUserName">Name of the ldap admin user.</param>
			/// <param name="ldapAdminPassword">The ldap admin password.</param>
			/// <param name="userName">Name of the user.</param>
			/// <param name="oldPassword">The old password.</param>
			/// <param name="newPassword">The new password.</param>
			/// <returns>A String.</returns>
			public String ChangePassword(String ldapPath, String ldapAdminUserName, String ldapAdminPassword, String userName, String oldPassword, String newPassword)
			{
				return GetLdapServer().ChangePassword(ldapPath, ldapAdminUserName, ldapAdminPassword, userName, oldPassword, newPassword);
			}

			/// <summary>
			/// Deletes the user account.
			/// </summary>
			/// <param name="ldapPath">The ldap path.</param>
			/// <param name="ldapAdminUserName">Name of the ldap admin user.</param>
			/// <param name="ldapAdminPassword">The ldap admin password.</param>
			/// <param name="userName">Name of the user.</param>
			/// <returns>A String.</returns>
			public String DeleteUserAccount(String ldapPath, String ldapAdminUserName, String ldapAdminPassword, String userName)
			{
				return GetLdapServer().DeleteUserAccount(ldapPath, ldapAdminUserName, ldapAdminPassword, userName);
			}
			
			/// <summary>
			/// Obtem valor de mudança de senha.
			/// </summary>
			/// <param name="ldapPath">The ldap path.</param>
			/// <param name="userName">Name of the user.</param>
			/// <returns></returns>
			public String GetChangePasswordOnNextLogin(String ldapPath, String userName)
			{
				return GetLdapServer().GetChangePasswordOnNextLogin(ldapPath, userName);
			}

			/// <summary>
			/// Verifica se usuario esta bloqueado.
			/// </summary>
			/// <param name="ldapPath">The ldap path.</param>
			/// <param name="userName">Name of the user.</param>
			/// <returns></returns>
			public String IsAccountLocked(String ldapPath, String userName)
			{
				return GetLdapServer().IsAccountLocked(ldapPath, userName);
			}

			/// <summary>
			/// Verifica se conta esta expirada.
			/// </summary>
			/// <param name="ldapPath">The ldap path.</param>
			/// <param name="userName">Name of the user.</param>
			/// <returns></returns>
			public String IsAccountExpired(String ldapPath, String userName)
			{
				return GetLdapServer().IsAccountExpired(ldapPath, userName);
			}
		}
}
