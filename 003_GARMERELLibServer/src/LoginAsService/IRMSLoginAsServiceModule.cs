using System.ServiceModel;

namespace GARMEREL.Lib.LoginAsService.IService
{
    /// <summary>
    /// Módulo de login de serviço ("SOLRITRALoginAsServiceModule"): abre uma sessão no alias
    /// com o usuário interno de um serviço (RMServices, RMEsqueciMinhaSenha...), sem senha de usuário.
    /// </summary>
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSLoginAsServiceModule : System.IDisposable
    {
        /// <summary>
        /// Faz o login do serviço no alias e devolve o principal da sessão.
        /// </summary>
        /// <param name="aliasName">Alias do banco de dados.</param>
        /// <param name="serviceName">Identificador do serviço.</param>
        [OperationContract]
        CorporePrincipal ExecuteService(string aliasName, string serviceName);

        /// <summary>
        /// Faz o login do serviço no alias e devolve o principal da sessão.
        /// </summary>
        /// <param name="aliasName">Alias do banco de dados.</param>
        /// <param name="serviceName">Identificador do serviço.</param>
        /// <param name="checkDbVersion">Verifica a versão da base na conexão.</param>
        [OperationContract(Name = "ExecuteServiceCheckDbVersion")]
        CorporePrincipal ExecuteService(string aliasName, string serviceName, bool checkDbVersion);
    }
}
