/*
 * Supplies a cache isolation key equal to the name of the current machine's Active Directory
 * domain. The name is looked up once and kept in a field for later calls. If the lookup throws, a
 * warning is logged naming the first caller outside the RM.Lib.Cache namespaces, and the machine
 * name is used instead.
 */
using GARMEREL.Lib.Monitoring.Tracklog;
using RmLibLib = GARMEREL.Lib.TargetLog.RmLib.Lib;
using System;

namespace GARMEREL.Lib.Cache.IsolationProviders
{
    /// <summary>
    /// Isolamento de cache por domínio do Active Directory.
    /// </summary>
    public class DomainIsolationProvider : IsolationProviderBase, IsolationProvider
    {
        /// <summary>
        /// Null means not yet resolved. After the first call it holds either the domain name or the
        /// machine name.
        /// </summary>
        private string domainIsolation = null;

        public string GetIsolationKey()
        {
            if (domainIsolation == null)
            {
                try
                {
                    System.DirectoryServices.ActiveDirectory.Domain domain = System.DirectoryServices.ActiveDirectory.Domain.GetCurrentDomain();
                    domainIsolation = domain.Name;
                }
                catch (Exception ex)
                {
                    SOLRITRATracklog.Warning(RmLibLib.CacheService, "Inconsistência de cache isolado por domínio, não pertence a um controlador. Método: {method}", ex, method: GetMethodCallerBeforeRmLibCache());
                    // The fallback is stored too, so a machine outside a domain logs the warning
                    // only once per instance.
                    domainIsolation = Environment.MachineName;
                }
            }
            return domainIsolation;
        }
    }
}
