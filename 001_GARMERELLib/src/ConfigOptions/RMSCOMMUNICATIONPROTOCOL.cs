/*
 * Protocol choices numbered 0 to 4; ALL is 1, between TCP and HTTP.
 */
namespace GARMEREL.Lib.ConfigOptions
{
    public enum RMSCOMMUNICATIONPROTOCOL
    {
        TCP,
        ALL,
        HTTP,
        NAMEDPIPE,
        HTTPAPI
    }
}
