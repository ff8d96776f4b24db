/*
 * Service contract for hot reload of background services in one alias: status queries, start, stop
 * and forced stop of a single service or of all of them, plus validation of alias and service
 * names.
 */
using GARMEREL.Lib.Server.HotReload.Domain.Model;
using System.ServiceModel;
using System.Threading.Tasks;

namespace GARMEREL.Lib.Server.HotReload.Domain.Interfaces
{
    /// <summary>
    /// Hot reload dos serviços em segundo plano (servidores IRMSHotReload): situação, início e parada por alias, sem reiniciar o Host.
    /// </summary>
    [ServiceContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
    public interface IRMSHotReloadServer : IRMSServer
    {
        /// <summary>
        /// Returns the state of every hot reload service for the alias.
        /// </summary>
        [OperationContract]
        ServicesInfoModel CheckAllServices(string aliasName);

        /// <summary>
        /// Single-service form of CheckAllServices, selected by alias and service name.
        /// </summary>
        [OperationContract]
        ServiceInfoModel CheckService(string aliasName, string serviceName);

        /// <summary>
        /// The start and stop operations return Task, so callers can await the state change.
        /// </summary>
        [OperationContract]
        Task ForceStopAllServicesAsync(string aliasName);

        [OperationContract]
        Task ForceStopServiceAsync(string aliasName, string serviceName);

        [OperationContract]
        Task StartAllServicesAsync(string aliasName);

        [OperationContract]
        Task StartServiceAsync(string aliasName, string serviceName);

        [OperationContract]
        Task StopAllServicesAsync(string aliasName);

        [OperationContract]
        Task StopServiceAsync(string aliasName, string serviceName);

        [OperationContract]
        void ValidateAliasName(string aliasName);

        /// <summary>
        /// Validation of a service name on its own, with no alias.
        /// </summary>
        [OperationContract]
        void ValidateServiceName(string serviceName);

        [OperationContract]
        void ValidateAliasAndServiceName(string aliasName, string serviceName);
    }
}
