/*
 * Maps a module code string to a segment code: GetSegment tries each Is* predicate in a fixed
 * order and returns the constant for the first one that matches, or Inexistente when none does.
 * Each predicate compares the whole string against its own set of single-letter codes, ignoring
 * case under the current culture.
 */
using System;

namespace GARMEREL.Lib
{
    public static class CodSegments
    {
        /// <summary>
        /// Returned by GetSegment for a null, empty, multi-letter or unlisted code.
        /// </summary>
        public const string Inexistente = "NA";
        public const string BackOffice = "BO";
        public const string Educacional = "EDU";
        public const string Projetos = "PRJ";
        public const string RH = "RH";
        public const string Saude = "SAU";
        public const string CRM = "CRM";


        /// <summary>
        /// No letter appears in two predicates, so the check order does not change the result. For
        /// example, "m" fails the back-office and educational checks, matches IsProjetos and yields
        /// "PRJ". A null module compares unequal to every letter and falls through to "NA".
        /// </summary>
        public static string GetSegment(string module)
        {
            if (IsBackOffice(module))
                return BackOffice;

            if (IsEducacional(module))
                return Educacional;

            if (IsProjetos(module))
                return CodSegments.Projetos;

            if (IsRH(module))
                return RH;

            if (IsSaude(module))
                return Saude;

            if (IsCRM(module))
                return CRM;

            return Inexistente;
        }

        /// <summary>
        /// Matches only the whole string, so "i" is true but "IC" or "I " with a trailing space is
        /// false.
        /// </summary>
        public static bool IsBackOffice(string module)
        {
            return string.Equals(module, "I", StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(module, "C", StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(module, "T", StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(module, "T", StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(module, "T", StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(module, "F", StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(module, "D", StringComparison.CurrentCultureIgnoreCase);
        }

        public static bool IsEducacional(string module)
        {
            return string.Equals(module, "S", StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(module, "L", StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(module, "B", StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(module, "E", StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(module, "U", StringComparison.CurrentCultureIgnoreCase);
        }

        public static bool IsProjetos(string module)
        {
            return string.Equals(module, "M", StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(module, "X", StringComparison.CurrentCultureIgnoreCase);
        }

        public static bool IsRH(string module)
        {
            return string.Equals(module, "P", StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(module, "V", StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(module, "V", StringComparison.CurrentCultureIgnoreCase) ||
                string.Equals(module, "A", StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Saude and CRM each match exactly one letter.
        /// </summary>
        public static bool IsSaude(string module)
        {
            return string.Equals(module, "O", StringComparison.CurrentCultureIgnoreCase);
        }

        public static bool IsCRM(string module)
        {
            return string.Equals(module, "H", StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
