/*
 * Hands out IDbServices instances, returning either a test object or a real database service. Each
 * GetInstance overload first checks the current thread's CorporePrincipal. When it carries a
 * non-empty UnitTestsSessionToken, the arguments are ignored and the object that
 * SOLRITRABrokerContainer creates for that token is returned unwrapped. Otherwise a DbServices is
 * built, or a DbServicesWithFinalizer for Oracle, and passed through CreateInterceptor, which adds
 * an interceptor proxy only when a server log configuration exists. The extension class exposes
 * the same overloads on SOLRITRAFluentFactory.
 */
using System;
using System.Data.SqlClient;

using GARMEREL.Lib.Monitoring.Tracklog;

namespace GARMEREL.Lib.Data
{
    /// <summary>
    /// Holds no state: each call decides from the thread's current principal, so a new builder per
    /// call, as the extension methods use, behaves like a shared one.
    /// </summary>
    public class DbServicesBuilder : IDefaultBuilder<IDbServices>
    {

        /// <summary>
        /// Outside a test session this builds a DbServices with its parameterless constructor.
        /// </summary>
        public IDbServices GetInstance()
        {
            var principal = System.Threading.Thread.CurrentPrincipal as CorporePrincipal;
            // A null principal, a principal of another type, or a null or empty token all fall
            // through to the real service; every overload repeats this check.
            if (principal != null && !string.IsNullOrEmpty(principal.UnitTestsSessionToken))
            {
                try
                {
                    // The broker result skips CreateInterceptor, so a registered test object is
                    // never proxied.
                    return (IDbServices)SOLRITRABrokerContainer.CreateObject<IDbServices>(principal.UnitTestsSessionToken);
                }
                catch (System.Exception ex)
                {
                    // The exception is written to the trace output and then rethrown unchanged, so
                    // callers still get the original exception and stack.
                    System.Diagnostics.Trace.Write(ex.ToString());
                    throw;
                }
            }
            else
                return CreateInterceptor(new DbServices());
        }

        /// <summary>
        /// Wraps an existing IDbServices in a new DbServices; in a test session dbs is ignored like
        /// any other argument.
        /// </summary>
        public IDbServices GetInstance(IDbServices dbs)
        {
            var principal = System.Threading.Thread.CurrentPrincipal as CorporePrincipal;
            if (principal != null && !string.IsNullOrEmpty(principal.UnitTestsSessionToken))
            {
                try
                {
                    return (IDbServices)SOLRITRABrokerContainer.CreateObject<IDbServices>(principal.UnitTestsSessionToken);
                }
                catch (System.Exception ex)
                {
                    System.Diagnostics.Trace.Write(ex.ToString());
                    throw;
                }
            }
            else
                return CreateInterceptor(new DbServices(dbs));
        }
        /// <summary>
        /// ProviderType.OracleClient gets DbServicesWithFinalizer and every other provider gets
        /// DbServices; applicationIntentReadOnly defaults to false and goes to either constructor.
        /// </summary>
        public IDbServices GetInstance(ProviderType type, string connectionString, bool applicationIntentReadOnly=false)
        {
            var principal = System.Threading.Thread.CurrentPrincipal as CorporePrincipal;
            if (principal != null && !string.IsNullOrEmpty(principal.UnitTestsSessionToken))
            {
                try
                {
                    return (IDbServices)SOLRITRABrokerContainer.CreateObject<IDbServices>(principal.UnitTestsSessionToken);
                }
                catch (System.Exception ex)
                {
                    System.Diagnostics.Trace.Write(ex.ToString());
                    throw;
                }
            }
            else

                if(type==ProviderType.OracleClient)
                    return CreateInterceptor(new DbServicesWithFinalizer(type, connectionString, applicationIntentReadOnly));
                else
                    return CreateInterceptor(new DbServices(type, connectionString, applicationIntentReadOnly));
        }

        /// <summary>
        /// Oracle is picked by comparing the driver name case-insensitively with the invariant
        /// culture, so "garmerel.lib.data.oracledriver" also selects DbServicesWithFinalizer;
        /// driverName must not be null, since Equals is called on it outside a test session.
        /// </summary>
        public IDbServices GetInstance(string driverName, string connectionString)
        {
            var principal = System.Threading.Thread.CurrentPrincipal as CorporePrincipal;
            if (principal != null && !string.IsNullOrEmpty(principal.UnitTestsSessionToken))
            {
                try
                {
                    return (IDbServices)SOLRITRABrokerContainer.CreateObject<IDbServices>(principal.UnitTestsSessionToken);
                }
                catch (System.Exception ex)
                {
                    System.Diagnostics.Trace.Write(ex.ToString());
                    throw;
                }
            }
            else
                if (!driverName.Equals("GARMEREL.Lib.Data.OracleDriver", StringComparison.InvariantCultureIgnoreCase))
                    return CreateInterceptor(new DbServices(driverName, connectionString));
                else
                    return CreateInterceptor(new DbServicesWithFinalizer(driverName, connectionString));
        }

        /// <summary>
        /// Uses the same driver-name rule as the two-argument overload and passes dataServerName
        /// and username to the constructor.
        /// </summary>
        public IDbServices GetInstance(string driverName, string connectionString, string dataServerName, string username)
        {
            var principal = System.Threading.Thread.CurrentPrincipal as CorporePrincipal;
            if (principal != null && !string.IsNullOrEmpty(principal.UnitTestsSessionToken))
            {
                try
                {
                    return (IDbServices)SOLRITRABrokerContainer.CreateObject<IDbServices>(principal.UnitTestsSessionToken);
                }
                catch (System.Exception ex)
                {
                    System.Diagnostics.Trace.Write(ex.ToString());
                    throw;
                }
            }
            else
                if (!driverName.Equals("GARMEREL.Lib.Data.OracleDriver", StringComparison.InvariantCultureIgnoreCase))
                    return CreateInterceptor(new DbServices(driverName, connectionString, dataServerName,username));
                else
                    return CreateInterceptor(new DbServicesWithFinalizer(driverName, connectionString, dataServerName, username));
        }

        /// <summary>
        /// When SOLRITRALogConfig.ServerConfigurationExists is true, the caller gets a proxy
        /// implementing IDbServices that routes calls through a new DbServicesInterceptor;
        /// otherwise the object passed in is returned as is.
        /// </summary>
        internal static IDbServices CreateInterceptor(IDbServices dbs)
        {
            if (SOLRITRALogConfig.ServerConfigurationExists)
                    return SOLRITRAInterceptorTypedFactory.CreateInterfaceProxy(dbs, new Interceptors.DbServicesInterceptor());
                else
                    return dbs;
        }

        /// <summary>
        /// dataServerName and userName are set through an object initializer, after the constructor
        /// runs and before the object is wrapped.
        /// </summary>
        public IDbServices GetInstance(ProviderType type, string connectionString, string dataServerName, string userName, bool applicationIntentReadOnly=false)
        {
            var principal = System.Threading.Thread.CurrentPrincipal as CorporePrincipal;
            if (principal != null && !string.IsNullOrEmpty(principal.UnitTestsSessionToken))
            {
                try
                {
                    return (IDbServices)SOLRITRABrokerContainer.CreateObject<IDbServices>(principal.UnitTestsSessionToken);
                }
                catch (System.Exception ex)
                {
                    System.Diagnostics.Trace.Write(ex.ToString());
                    throw;
                }
            }
            else
                if (type == ProviderType.OracleClient)
                    return CreateInterceptor(new DbServicesWithFinalizer(type, connectionString, applicationIntentReadOnly){_dataServerName=dataServerName, _userName=userName});
                else
                    return CreateInterceptor(new DbServices(type, connectionString,applicationIntentReadOnly){ _dataServerName = dataServerName, _userName = userName });
        }
    }

    /// <summary>
    /// Each extension creates a new DbServicesBuilder and forwards its arguments to the matching
    /// GetInstance overload.
    /// </summary>
    public static class DbServicesBuilderExtension
    {


        public static IDbServices DbServices(this SOLRITRAFluentFactory fac)
        {
            return new DbServicesBuilder().GetInstance();
        }

        public static IDbServices DbServices(this SOLRITRAFluentFactory fac, IDbServices dbs)
        {
            return new DbServicesBuilder().GetInstance(dbs);
        }

        public static IDbServices DbServices(this SOLRITRAFluentFactory fac, ProviderType type, string connectionString, bool applicationIntentReadOnly=false)
        {
            return new DbServicesBuilder().GetInstance(type, connectionString,applicationIntentReadOnly);
        }

        public static IDbServices DbServices(this SOLRITRAFluentFactory fac, string driverName, string connectionString)
        {
            return new DbServicesBuilder().GetInstance(driverName, connectionString);
        }

        /// <summary>
        /// DbServicesContainer.Resolve calls this overload.
        /// </summary>
        public static IDbServices DbServices(this SOLRITRAFluentFactory fac, string driverName, string connectionString, string dataServerName, string username)
        {
            return new DbServicesBuilder().GetInstance(driverName, connectionString, dataServerName, username);
        }

    }
}
