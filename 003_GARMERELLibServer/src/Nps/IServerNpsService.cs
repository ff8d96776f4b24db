using System.ServiceModel;

namespace GARMEREL.Lib.Server.Nps
{
    /// <summary>
    /// Lado servidor do NPS: dados do usuário e ambiente do produto enviados ao serviço de NPS.
    /// </summary>
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IServerNpsService : IRMSServer
    {
        [OperationContract]
        NpsUserInfo GetUserInfo(string codUsuario);

        [OperationContract]
        string GetProductEnvironment();
    }
}
