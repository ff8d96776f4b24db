using System;
using System.Text.RegularExpressions;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Validações de formato usadas pelo login.
    /// </summary>
    public static class SOLRITRAValidation
    {
        private static readonly Regex EmailRegex = new Regex(
            @"^[^@\s]+@[^@\s]+\.[^@\s]+$", RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Indica se o texto tem o formato de um e-mail (usuario@dominio.ext).
        /// </summary>
        public static bool ValidEmail(string value)
        {
            if (String.IsNullOrWhiteSpace(value)) return false;
            return EmailRegex.IsMatch(value.Trim());
        }
    }
}
