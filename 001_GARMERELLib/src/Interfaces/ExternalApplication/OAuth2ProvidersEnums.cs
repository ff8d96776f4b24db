/*
 * Lists the OAuth2 provider kinds and the fields used to match a provider's user with a local
 * user.
 */
namespace GARMEREL.Lib.Interfaces.ExternalApplication
{
    public enum OAuth2ProviderType
    {
        Custom,
        Facebook,
        Google,
        WSO2,
        AzureAD
    }
    public enum OAuth2MatchFieldsProvider
    {
        UserId,
        Email,
        UserPrincipalName,
        /// <summary>
        /// UPN is a second name with the same value as UserPrincipalName.
        /// </summary>
        UPN = UserPrincipalName
    }
    public enum OAuth2MatchFieldsRM
    {
        CodUsuario,
        Email,
        CodExterno
    }
}
