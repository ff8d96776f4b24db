/*
 * Module flag that reports whether SAML integration is in use.
 */
namespace GARMEREL.Lib.Interfaces
{
    public interface IRMSSAMLIntegrationModule : IRMSModule
    {
        bool UseSAMLIntegration();
    }
}
