using System.ServiceModel;

namespace GARMEREL.Lib.Communication.FluigIdentity
{
    /// <summary>
    /// Server de integração com o Fluig Identity ("SOLRITRAFluigIdentityServer"):
    /// valida usuário e senha no Fluig Identity para o login com origem FluigIdentity.
    /// </summary>
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSFluigIdentityServer : IRMSServerAutoRegister, IRMSServer, System.IDisposable
    {
        /// <summary>
        /// Indica se o Fluig Identity aceita o usuário e a senha informados.
        /// </summary>
        [OperationContract]
        bool ValidateUser(string username, string password);
    }
}
