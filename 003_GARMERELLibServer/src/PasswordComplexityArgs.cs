/*
 * Carries a password, the previous password, a user and an uppercase flag as event data; the
 * constructor sets each value once, and private setters keep them fixed afterwards.
 */
using System;

namespace GARMEREL.Lib.Server
{
    class PasswordComplexityArgs : EventArgs
    {
        public PasswordComplexityArgs(string lastPassword, string password, string user, bool uppercase)
        {
            this.LastPassword = lastPassword;
            this.Password = password;
            this.User = user;
            this.UpperCase = uppercase;
        }

        public string Password { get; private set; }
        public string LastPassword { get; private set; }
        public string User { get; private set; }
        public bool UpperCase { get; private set; }
    }
}
