/*
 * Finds the broker server entries whose type implements IRMSHotReload and drives them per alias:
 * check, start, stop and forced stop, one service or all at once. Each operation resolves the
 * given name case-insensitively against that list, creates the service through the broker, calls
 * it with the alias wrapped in a params object, and disposes it. Status from two enum types is
 * mapped onto one ServiceStatus with a message. Errors during a check are returned in the result
 * rather than thrown. Validation throws SOLRITRAValidateException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using solritra.libservices.proxyhelper;

namespace GARMEREL.Lib.Server.HotReload.Domain.Interfaces
{
    /// <summary>
    /// Situação de um serviço de hot reload num alias.
    /// </summary>
    public class SOLRITRAHotReloadServiceReturn
    {
        /// <summary>
        /// The name as resolved from the broker list, or as given when no entry matches.
        /// </summary>
        public string ServerName { get; set; }
        public ServiceStatus Status { get; set; }
        /// <summary>
        /// Fixed text for Started, Stopped or Error, or the exception message when the check
        /// failed.
        /// </summary>
        public string Message { get; set; }
    }

    /// <summary>
    /// Gerencia os serviços em segundo plano que aceitam hot reload: os servidores do broker que implementam IRMSHotReload.
    /// Cada operação cria o servidor (singleton) e chama Start/Stop/ForceStop/Check com o alias.
    /// </summary>
    public static class SOLRITRAHotReloadManager
    {
        #region Serviços

        /// <summary>
        /// Nomes (identificador no broker) dos servidores que implementam IRMSHotReload.
        /// </summary>
        public static IEnumerable<string> GetServiceNames()
        {
            // Only entries of type "S" are considered. Each is resolved to its type, so abstract
            // types and types not implementing IRMSHotReload are skipped, and ids differing only
            // in case are kept once. The list is rebuilt on every call.
            return SOLRITRABrokerModule.AllBrokerEntries
                .Where(i => i.Type == "S")
                .Where(i =>
                {
                    Type type = SOLRITRABroker.GetObjectType(i.Id);
                    return type != null && !type.IsAbstract && typeof(IRMSHotReload).IsAssignableFrom(type);
                })
                .Select(i => i.Id)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        private static string GetServiceName(string serviceName)
        {
            // Matches case-insensitively after trimming and returns the broker's spelling, so "
            // myservice " returns "MyService" when that entry exists. Returns null when nothing
            // matches.
            return GetServiceNames().FirstOrDefault(s => string.Equals(s, serviceName?.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        private static IRMSHotReload CreateService(string serviceName)
        {
            // A direct cast, so a created object of another type throws InvalidCastException.
            return (IRMSHotReload)SOLRITRABroker.CreateLocalObject(serviceName);
        }

        #endregion

        #region Validação

        /// <summary>
        /// Recusa o alias que não está configurado no Host.
        /// </summary>
        public static void ValidateAlias(string aliasName)
        {
            using (DbAliasHelper helper = new DbAliasHelper())
            {
                // A null from Find means the alias is not configured on the Host.
                if (helper.Find(aliasName) == null)
                    throw new SOLRITRAValidateException(string.Format("Alias '{0}' não encontrado.", aliasName));
            }
        }

        /// <summary>
        /// Recusa o serviço que não existe ou não aceita hot reload.
        /// </summary>
        public static void ValidateService(string serviceName)
        {
            if (GetServiceName(serviceName) == null)
                throw new SOLRITRAValidateException(string.Format("Serviço '{0}' não encontrado ou não permite hot reload.", serviceName));
        }

        #endregion

        #region Situação

        public static IEnumerable<SOLRITRAHotReloadServiceReturn> CheckAllServices(string aliasName)
        {
            // Checks run one after another. ToList makes them all happen now, not when the caller
            // enumerates.
            return GetServiceNames().Select(s => CheckService(aliasName, s)).ToList();
        }

        public static SOLRITRAHotReloadServiceReturn CheckService(string aliasName, string serviceName)
        {
            // Falls back to the name as given, so the result still names the service.
            string name = GetServiceName(serviceName) ?? serviceName;
            SOLRITRAHotReloadServiceReturn result = new SOLRITRAHotReloadServiceReturn { ServerName = name };
            try
            {
                // Any exception from creation, Check or Dispose lands in the catch and becomes
                // Error with its message.
                using (IRMSHotReload service = CreateService(name))
                {
                    Enum status = service.Check(new CheckParams { AliasName = aliasName }).Status;
                    // Check returns a general Enum. The MyServices enum maps Running to Started
                    // and every other value to Stopped. The local ServiceStatus passes through
                    // unchanged, and any other enum type becomes Error.
                    if (status is MyServices.ServiceStatus)
                        result.Status = (MyServices.ServiceStatus)status == MyServices.ServiceStatus.Running ? ServiceStatus.Started : ServiceStatus.Stopped;
                    else if (status is ServiceStatus)
                        result.Status = (ServiceStatus)status;
                    else
                        result.Status = ServiceStatus.Error;
                    result.Message = result.Status == ServiceStatus.Started ? "Serviço em execução." : (result.Status == ServiceStatus.Stopped ? "Serviço parado." : "Serviço em erro.");
                }
            }
            catch (Exception e)
            {
                result.Status = ServiceStatus.Error;
                result.Message = e.Message;
            }
            return result;
        }

        #endregion

        #region Início e parada

        public static Task StartAllServicesAsync(string aliasName)
        {
            // All services start in parallel, one Task.Run each. The returned task completes when
            // all of them do and faults with every failure collected if any fails.
            return Task.WhenAll(GetServiceNames().Select(s => StartServiceAsync(aliasName, s)));
        }

        public static Task StartServiceAsync(string aliasName, string serviceName)
        {
            return Run(serviceName, s => s.Start(new StartParams { AliasName = aliasName }));
        }

        public static Task StopAllServicesAsync(string aliasName)
        {
            return Task.WhenAll(GetServiceNames().Select(s => StopServiceAsync(aliasName, s)));
        }

        public static Task StopServiceAsync(string aliasName, string serviceName)
        {
            return Run(serviceName, s => s.Stop(new StopParams { AliasName = aliasName }));
        }

        public static Task ForceStopAllServicesAsync(string aliasName)
        {
            return Task.WhenAll(GetServiceNames().Select(s => ForceStopServiceAsync(aliasName, s)));
        }

        public static Task ForceStopServiceAsync(string aliasName, string serviceName)
        {
            // Same flow as StopServiceAsync but calls ForceStop on the service.
            return Run(serviceName, s => s.ForceStop(new ForceStopParams { AliasName = aliasName }));
        }

        private static Task Run(string serviceName, Action<IRMSHotReload> action)
        {
            // The name is resolved before the task starts. The service is then created, called and
            // disposed on a thread-pool thread, so a failure surfaces only when the returned task
            // is awaited.
            string name = GetServiceName(serviceName) ?? serviceName;
            return Task.Run(() =>
            {
                using (IRMSHotReload service = CreateService(name))
                    action(service);
            });
        }

        #endregion
    }
}
