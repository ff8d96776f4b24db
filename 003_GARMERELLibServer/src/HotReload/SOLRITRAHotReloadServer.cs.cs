/*
 * Hot-reload server endpoint. Each call forwards an alias, and a service name where needed, to the
 * static SOLRITRAHotReloadManager. The check methods copy ServerName, Message and Status from the
 * manager's results into ServiceInfoModel objects. The start and stop methods await the manager
 * and return nothing. The validation methods only call the manager's validators.
 */
using GARMEREL.Lib.Server.HotReload.Domain.Interfaces;
using GARMEREL.Lib.Server.HotReload.Domain.Model;
using GARMEREL.Lib.Server.Properties;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;

namespace GARMEREL.Lib.Server.HotReload
{
    [SOLRITRAServerInfo(typeof(Resources), nameof(Resources.S_buHotReloadServiceCaption), "G")]
    public class SOLRITRAHotReloadServer : SOLRITRAServer, IRMSHotReloadServer
    {        
        /// <summary>
        /// Converts each manager result into a ServiceInfoModel, then sorts by Name with the
        /// default string comparer. For example, entries "beta" and "Alpha" come back as Alpha,
        /// beta.
        /// </summary>
        public ServicesInfoModel CheckAllServices(string aliasName)
        {
            var allServiceReturn = SOLRITRAHotReloadManager.CheckAllServices(aliasName);

            var servicesInfo = new System.Collections.Generic.List<ServiceInfoModel>();

            foreach (var service in allServiceReturn)
            {
                servicesInfo.Add(new ServiceInfoModel
                {
                    Name = service.ServerName,
                    Message = service.Message,
                    Status = service.Status
                });
            }

            var respose = new ServicesInfoModel
            {
                ServicesInfo = servicesInfo.OrderBy(x => x.Name).ToList()
            };

            return respose;
        }

        /// <summary>
        /// Maps the single manager result field by field. ServerName becomes Name.
        /// </summary>
        public ServiceInfoModel CheckService(string aliasName, string serviceName)
        {
            var serviceReturn = SOLRITRAHotReloadManager.CheckService(aliasName, serviceName);

            var serviceInfo = new ServiceInfoModel
            {
                Name = serviceReturn.ServerName,
                Message = serviceReturn.Message,
                Status = serviceReturn.Status
            };

            return serviceInfo;
        }

        /// <summary>
        /// Each async member awaits the matching manager call, so any exception it raises reaches
        /// the caller's await.
        /// </summary>
        public async Task ForceStopAllServicesAsync(string aliasName)
        {
            await SOLRITRAHotReloadManager.ForceStopAllServicesAsync(aliasName);
        }

        public async Task ForceStopServiceAsync(string aliasName, string serviceName)
        {
            await SOLRITRAHotReloadManager.ForceStopServiceAsync(aliasName, serviceName);
        }

        public async Task StartAllServicesAsync(string aliasName)
        {
            await SOLRITRAHotReloadManager.StartAllServicesAsync(aliasName);
        }

        public async Task StartServiceAsync(string aliasName, string serviceName)
        {
            await SOLRITRAHotReloadManager.StartServiceAsync(aliasName, serviceName);
        }

        public async Task StopAllServicesAsync(string aliasName)
        {
            await SOLRITRAHotReloadManager.StopAllServicesAsync(aliasName);
        }

        public async Task StopServiceAsync(string aliasName, string serviceName)
        {
            await SOLRITRAHotReloadManager.StopServiceAsync(aliasName, serviceName);
        }

        public void ValidateAliasName(string aliasName)
        {
            SOLRITRAHotReloadManager.ValidateAlias(aliasName);
        }

        public void ValidateServiceName(string serviceName)
        {
            SOLRITRAHotReloadManager.ValidateService(serviceName);
        }

        /// <summary>
        /// Checks the alias before the service name. If alias validation ends in an exception, the
        /// service name is not checked.
        /// </summary>
        public void ValidateAliasAndServiceName(string aliasName, string serviceName)
        {
            SOLRITRAHotReloadManager.ValidateAlias(aliasName);
            SOLRITRAHotReloadManager.ValidateService(serviceName);
        }
    }
}
