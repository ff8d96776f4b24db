/*
 * Factory base for server objects. Its protected methods create objects, facades and modules,
 * either through the broker container when interception is enabled or by reflection, and pass them
 * this object's DBS and execution progress. When a server log configuration exists and the
 * requested type is an interface, they wrap the result in an intercepting proxy. The extension
 * methods at the end fill DBS and progress on a plain object or on the target behind a Castle
 * proxy, but only where those values are still null. Each constructor call raises the static
 * ObjectCreating event.
 */
using GARMEREL.Lib.Data;
using System;
using System.Data.SqlTypes;

using GARMEREL.Lib.ConfigOptions;
using GARMEREL.Lib.Server.Properties;
using GARMEREL.Lib.Monitoring.Tracklog;

using GARMEREL.Lib.Server.FieldLevelSecurity;
using GARMEREL.Lib.TargetLog;
using Castle.DynamicProxy;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Classe abstrata basica para todos os objetos.
    /// </summary>
    public class SOLRITRAObject : SOLRITRABaseObject
    {
        public SOLRITRAObject()
        {
            // Because the event is static, a subscriber sees every SOLRITRAObject built in the
            // process. The sender has not run any derived constructor bodies yet, since those run
            // after this base constructor.
            ObjectCreating?.Invoke(this, EventArgs.Empty);
        }


        /// <summary>
        /// Evento disparado na construção do objeto.
        /// </summary>
        public static event EventHandler ObjectCreating;

        /// <summary>
        ///  Método que cria um objeto do tipo especificado, caso seja uma interface será criado o Proxy do objeto e assim todos os métodos terão as interceptações.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        protected T CreateObject<T>() where T : SOLRITRAObject
        {
            // The broker container is used only when interception is enabled. Otherwise Activator
            // needs T to have a public parameterless constructor.
            var instance = SOLRITRABrokerContainer.IsInterceptionEnabled ? SOLRITRABrokerContainer.CreateObject<T>() : Activator.CreateInstance<T>();

            if (instance != null)
            {
                // The child shares this object's DBS and progress reporter, so its work runs on
                // the same database services.
                instance.DBS = this.DBS;
                instance.ExecProgress = this.ExecProgress;
            }
            else
            {
                if (ProxyUtil.IsProxy(instance))
                {
                    var item = ProxyUtil.GetUnproxiedInstance(instance) as SOLRITRABaseObject;
                    if (item != null)
                    {
                        item.DBS = this.DBS;
                        item.ExecProgress = this.ExecProgress;
                    }
                }
            }

            // The instance is wrapped in a class proxy with the basic server interceptor only when
            // a server configuration exists and T is an interface. Otherwise it is returned as
            // created.
            instance = (SOLRITRALogConfig.ServerConfigurationExists && typeof(T).IsInterface) ?
                    SOLRITRAInterceptorTypedFactory.CreateClassProxy<T>(instance, new SOLRITRABasicServerInterceptor())
                    : instance;
            return instance;
        }


        /// <summary>
        /// Método que cria o Facade desejado.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        protected T CreateFacade<T>() where T : SOLRITRAFacade
        {
            // Uses the same creation and sharing steps as CreateObject, applied to facades.
            var instance = SOLRITRABrokerContainer.IsInterceptionEnabled ? SOLRITRABrokerContainer.CreateObject<T>() : Activator.CreateInstance<T>();

            if (instance != null)
            {
                instance.DBS = this.DBS;
                instance.ExecProgress = this.ExecProgress;
            }
            else
            {
                if (ProxyUtil.IsProxy(instance))
                {
                    var item = ProxyUtil.GetUnproxiedInstance(instance) as SOLRITRAFacade;
                    if (item != null)
                    {
                        item.DBS = this.DBS;
                        item.ExecProgress = this.ExecProgress;
                    }
                }
            }

            instance = (SOLRITRALogConfig.ServerConfigurationExists && typeof(T).IsInterface) ?
                    SOLRITRAInterceptorTypedFactory.CreateClassProxy<T>(instance, new SOLRITRABasicServerInterceptor())
                    : instance;

            return instance;
        }

        /// <summary>
        /// Método que cria o modulo desejado.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        protected T CreateModule<T>() where T : SOLRITRAModule
        {
            T instance = SOLRITRABrokerContainer.IsInterceptionEnabled ? SOLRITRABrokerContainer.CreateObject<T>() : Activator.CreateInstance<T>();

            // This first call fills the raw instance. SetDbServices only assigns values that are
            // still null.
            instance.SetDbServices(this.DBS, ExecProgress);

            instance = (SOLRITRALogConfig.ServerConfigurationExists && typeof(T).IsInterface) ?
                    SOLRITRAInterceptorTypedFactory.CreateClassProxy<T>(instance, new SOLRITRABasicServerInterceptor())
                    : instance;

            // Repeated after proxying, so that when a proxy replaces the instance the returned
            // object also carries DBS and progress. Values already set are left unchanged.
            instance.SetDbServices(this.DBS, ExecProgress);
            return instance;
        }

        /// <summary>
        /// Método que cria o modulo do tipo desejado passando o typeid
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="typeId"></param>
        /// <returns></returns>
        protected T CreateModule<T>(String typeId) where T : IRMSModule
        {
            // The broker resolves the concrete module from the type id, so T may be an interface
            // here.
            var instance = SOLRITRABroker.CreateObject<T>(typeId);

            instance.SetDbServices(DBS, ExecProgress);

            // When a server configuration exists, interface modules are wrapped by
            // CreateIRMSModuleProxy around the broker's instance.
            instance = (SOLRITRALogConfig.ServerConfigurationExists && typeof(T).IsInterface) ?
                    SOLRITRAInterceptorTypedFactory.CreateIRMSModuleProxy<T>(instance, new SOLRITRABasicServerInterceptor())
                    : instance;

            instance.SetDbServices(DBS, ExecProgress);

            return instance;
        }
    }

    /// <summary>
    /// The overloads differ only in receiver type, so each caller binds to one of them. All end in
    /// SetDbServicesInternal; the facade overload passes no progress.
    /// </summary>
    internal static class IRMSModuleExtensionMethods
    {
        public static void SetDbServices(this IRMSModule instance, IDbServices dbs, IRMSExecProgress progress)
        {
            SetDbServicesInternal(instance, dbs, progress);
        }

        public static void SetDbServices(this SOLRITRAFacade instance, IDbServices dbs)
        {
            SetDbServicesInternal(instance, dbs, null);
        }

        public static void SetDbServices(this SOLRITRAObject instance, IDbServices dbs, IRMSExecProgress progress)
        {
            SetDbServicesInternal(instance, dbs, progress);
        }

        public static void SetDbServices(this SOLRITRAModule instance, IDbServices dbs, IRMSExecProgress progress)
        {
            SetDbServicesInternal(instance, dbs, progress);
        }

        /// <summary>
        /// DBS and progress are each assigned only when null, so a value that is already present
        /// wins. A SOLRITRABaseObject is set directly. A Castle proxy is unwrapped and its target
        /// is set. Any other object is left untouched.
        /// </summary>
        private static void SetDbServicesInternal(this Object instance, IDbServices dbs, IRMSExecProgress progress)
        {
            // Se for o proxi, então pego a instancia real e seto o DBS novamente
            if (instance is SOLRITRABaseObject)
            {
                if ((instance as SOLRITRABaseObject).DBS == null)
                    (instance as SOLRITRABaseObject).DBS = dbs;
                if ((instance as SOLRITRABaseObject).ExecProgress == null)
                    (instance as SOLRITRABaseObject).ExecProgress = progress;
            }
            else
            {
                if (ProxyUtil.IsProxy(instance))
                {
                    var item = ProxyUtil.GetUnproxiedInstance(instance) as SOLRITRABaseObject;
                    if (item != null)
                    {
                        if (item.DBS == null)
                            item.DBS = dbs;
                        if (item.ExecProgress == null)
                            item.ExecProgress = progress;
                    }
                }
            }
        }
    }
}
