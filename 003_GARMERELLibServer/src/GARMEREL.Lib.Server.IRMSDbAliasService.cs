using System;
using System.ServiceModel;
using GARMEREL.Lib;
using GARMEREL.Lib.Data;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Serviço de execução por alias de banco de dados.
    /// </summary>
    [ServiceContract]
    public interface IRMSDbAliasService : GARMEREL.Lib.LoginAsService.IService.IRMSLoginAsServiceModule, IRMSModule, System.IDisposable
    {
        /// <summary>
        /// Executa o serviço informado no alias.
        /// </summary>
        /// <param name="alias">Alias do banco de dados.</param>
        /// <param name="serviceId">Identificador do serviço.</param>
        [OperationContract]
        CorporePrincipal ExecuteService(DbAlias alias, string serviceId);
    }
}
