/*
 * Carries the outcome of an LDAP authentication attempt: overall success plus nullable account
 * flags, where null means the fact was not reported, and the last password change as a 64-bit
 * number.
 */
using System;

namespace GARMEREL.Lib.Server.LDAP
{
    public class SOLRITRALdapProviderAuthenticateStatus
    {
        public Boolean IsSucess { get; set; }
        public Boolean? UserEnabled { get; set; }
        public Boolean? UserIsLocked { get; set; }
        public Boolean? UserExists { get; set; }
        public Boolean? UserIsExpired { get; set; }
        public Boolean? UserPasswordIsExpired { get; set; }
        public Int64? UserLastPasswordUpdated { get; set; }
        public Boolean? IsValidCredentials { get; set; }
    }
}
