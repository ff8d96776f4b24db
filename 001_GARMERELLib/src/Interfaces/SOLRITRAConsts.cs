/*
 * Shared constants: the characters in MagicCaracter and InvalidOracleCaracter, each also kept as a
 * one-character string, plus the XML namespace and default header identity values.
 */
namespace GARMEREL.Lib.Interfaces
{
    public class SOLRITRAConsts
    {
        public static readonly string MagicCaracterString = '■'.ToString();
        public static readonly string InvalidOracleCaracterString = '¿'.ToString();
        public const string VALRELINNamespace = "http://www.valrelin.com/";
        public const string DefaultHeaderIdentityName = "CorporePrincipal";
        public const string DefaultHeaderIdentityNamespace = "http://www.valrelin.com/";
        public const char MagicCaracter = '■';
        public const char InvalidOracleCaracter = '¿';
    }
}
