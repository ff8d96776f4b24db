/*
 * Returns an IRMSLdapProvider. A type named in configuration is loaded by reflection and used if
 * it implements the interface; otherwise, or if loading fails, a default provider receives the
 * admin credentials and authentication flags. The public overloads only pick the credentials (null
 * when omitted) and whether SSL is added to Secure.
 */
using System;
using System.DirectoryServices;
using System.Diagnostics;

namespace GARMEREL.Lib.Server {
  public static class SOLRITRALdapProvider {
    public static IRMSLdapProvider GetProvider() {
      return InternalGetProvider(null, null, AuthenticationTypes.Secure);
    }

    public static IRMSLdapProvider GetProvider(bool LDAPSEnabled) {
      return InternalGetProvider(null, null, GetLDAPSAuthType(LDAPSEnabled));
    }

    public static IRMSLdapProvider GetProvider(string ldapAdminUser, string ldapAdminPassword) {
      return InternalGetProvider(ldapAdminUser, ldapAdminPassword, AuthenticationTypes.Secure);
    }

    public static IRMSLdapProvider GetProvider(string ldapAdminUser, string ldapAdminPassword, bool LDAPSEnabled) {
      return InternalGetProvider(ldapAdminUser, ldapAdminPassword, GetLDAPSAuthType(LDAPSEnabled));
    }

    static AuthenticationTypes GetLDAPSAuthType(bool LDAPSEnabled) {
      // With LDAPSEnabled true the result is Secure|SecureSocketsLayer; with false it is Secure
      // alone.
      return (LDAPSEnabled) ? (AuthenticationTypes.Secure | AuthenticationTypes.SecureSocketsLayer) : AuthenticationTypes.Secure;
    }

    public static IRMSLdapProvider InternalGetProvider(string ldapAdminUser, string ldapAdminPassword, AuthenticationTypes authenticationType) {
      string typeLDAP = GARMEREL.Lib.ConfigOptions.Settings.Default.GetValue<string>(GARMEREL.Lib.ConfigOptions.RMSCONFIGOPTIONSENUM.CONFIGOPTION_SERVER_IMPORTAUTOMATICADELDAP_PROVIDER, true);
      if (!string.IsNullOrEmpty(typeLDAP)) {
        try {
          // Passing true makes an unresolvable name throw, and the catch below then falls through
          // to the default provider.
          Type type = Type.GetType(typeLDAP, true);
          // The check compares the interface by simple name only. The configured type is built
          // with its parameterless constructor, so the credentials and authentication type do not
          // reach it.
          if (type.GetInterface(typeof(IRMSLdapProvider).Name) != null)
            return (IRMSLdapProvider)Activator.CreateInstance(type);
        }
        catch(Exception ex) {
          //Se ocorrer excessão na criação do tipo, ignorar criação e procegir com o tipo default.
          Trace.WriteLine(string.Format("{0}({1}): {2}", Properties.Resources.SLibErroCarregandoProviderLDAP, typeLDAP, ex.Message));
        }
      }

      // This is reached when the setting is empty, the type fails to load, or the type lacks the
      // interface.
      return new SOLRITRALdapDefaultProvider(ldapAdminUser, ldapAdminPassword, authenticationType);
    }
  }
}
