/*
 * Holds a process-wide SAML validity flag, starting true, and the SAML integration modes.
 */
using GARMEREL.Lib.Properties;

namespace GARMEREL.Lib
{
    public static class SOLRITRALibSAML
    {
        public static bool SAMLIntegrationIsValid = true;

        public enum typeIntegrationSAML
        {
            Obrigatoria,
            Opcional,
            Nenhuma,
            SSOObrigatoria,
            SSOOpcional
        }
    }
}
