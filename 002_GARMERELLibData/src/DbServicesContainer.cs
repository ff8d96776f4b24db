/*
 * Registers IDbServices test objects with SOLRITRABrokerContainer and resolves services through
 * the fluent factory.
 */
using GARMEREL.Lib.Monitoring.Tracklog;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace GARMEREL.Lib.Data
{
    public static class DbServicesContainer
    {

        /// <summary>
        /// Keeps each registered name once, because TryAdd leaves an existing key unchanged.
        /// </summary>
        private static ConcurrentDictionary<string, string> Registrations = new ConcurrentDictionary<string, string>();

        public static void Clear()
        {
        }

        /// <summary>
        /// An omitted dataServerName or userName is passed on as null.
        /// </summary>
        public static IDbServices Resolve(string driverName,string connectionString, string dataServerName=null, string userName = null)
        {
            return SOLRITRAFluentFactory.Current.DbServices(driverName, connectionString,dataServerName, userName);
        }


        /// <summary>
        /// The current principal's UnitTestsSessionToken is the key that every
        /// DbServicesBuilder.GetInstance overload passes to CreateObject. Throws
        /// SOLRITRAApplicationException when no CorporePrincipal is set.
        /// </summary>
        public static void Register<T>(T instance) where T : IDbServices
        {
            var principal = System.Threading.Thread.CurrentPrincipal as CorporePrincipal;
            if (principal == null)
                throw new SOLRITRAApplicationException("Impossível registrar Fake DbServices sem o CorporePrincipal estar definido!");
            Register(instance, principal.UnitTestsSessionToken);
        }

        
        public static void Register<T>(T instance, string name) where T : IDbServices
        {
            SOLRITRABrokerContainer.RegisterObject<IDbServices>(instance, name);
            Registrations.TryAdd(name, name);
        }

    }
}
