/*
 * Keeps a single registry of notify executors per alias and server class, built on the register
 * base class. For each alias, an executor is created by reflection from a chosen type, with the
 * alias name as the constructor argument. It is registered through TryAddExecutor and started only
 * when registration succeeds. Stopping goes through DoStopExecutor, which acts only on
 * SOLRITRANotifyServerExecutor instances.
 */
using GARMEREL.Lib.LoginAsService.IService;
using System;
using System.Collections.Concurrent;
using System.Linq;


namespace GARMEREL.Lib.Server
{
    public class SOLRITRANotifyServerSingleton : SOLRITRAServerNotifyRegisterSingletonBase
    {
        private static SOLRITRANotifyServerSingleton _Instance;

        private SOLRITRANotifyServerSingleton()
        { }

        /// <summary>
        /// Creates the instance lazily on the first call and runs Init, which must happen before
        /// other calls because ExecutorsInfo starts out null.
        /// </summary>
        public static SOLRITRANotifyServerSingleton Instance()
        {
            if (_Instance == null)
            {
                _Instance = new SOLRITRANotifyServerSingleton();
                _Instance.Init();
            }

            return _Instance;
        }

        /// <summary>
        /// Walks only the aliases already loaded into ExecutorsInfo; when loadExecutorType returns
        /// null for an alias, that alias is skipped.
        /// </summary>
        public void StartAllAlias(string serverClassName, Func<string, Type> loadExecutorType)
        {
            foreach (var aliasName in ExecutorsInfo.Keys)
            {
                Type executorType = loadExecutorType(aliasName);

                CreateExecutor(aliasName, executorType, serverClassName);
            }
        }

        private void CreateExecutor(string aliasName, Type executorType, string serverClassName)
        {
            if (executorType != null)
            {
                try
                {
                    // The type needs a constructor taking the alias string. A type not derived
                    // from SOLRITRANotifyServerExecutor yields null, which TryAddExecutor rejects.
                    SOLRITRANotifyServerExecutor rep = Activator.CreateInstance(executorType, new object[] { aliasName }) as SOLRITRANotifyServerExecutor;

                    // The executor starts only if no executor for the same server class is already
                    // registered under the alias.
                    if (TryAddExecutor(aliasName, rep, serverClassName))
                        StartExecutor(rep);
                }
                catch (System.Exception ex)
                {
                    // Creation errors are traced and not rethrown, so the remaining aliases still
                    // start.
                    System.Diagnostics.Trace.WriteLine($"Erro ao criar register para o alias {aliasName}: {ex.Message}");
                }
            }
        }

        private void StartExecutor(SOLRITRANotifyServerExecutor executor)
        {
            if (executor != null)
                executor.StartThread();
        }


        private void StopExecutor(SOLRITRANotifyServerExecutor executor)
        {
            if (executor != null)
                executor.StopExecutor();
        }

        protected override void DoStopExecutor(ServerExecutorInfo execInfo)
        {
            if (execInfo != null && execInfo.ExecutorInstance != null && execInfo.ExecutorInstance is SOLRITRANotifyServerExecutor)
                StopExecutor((SOLRITRANotifyServerExecutor)execInfo.ExecutorInstance);
        }


        public void StartByAlias(Type executorType, string aliasName, string className)
        {
            CreateExecutor(aliasName, executorType, className);
        }


        /// <summary>
        /// Server class names match regardless of case; an unknown alias or class returns null.
        /// </summary>
        public SOLRITRANotifyServerExecutor GetExecutor(string aliasName, string serverName)
        {
            if (ExecutorsInfo == null)
                return null;

            if (ExecutorsInfo.ContainsKey(aliasName))
            {
                var lst = ExecutorsInfo[aliasName].Where(y => y.ServerClassName.ToUpper() == serverName.ToUpper())?.ToList();

                if (lst != null && lst.Count > 0)
                    return (SOLRITRANotifyServerExecutor)lst[0].ExecutorInstance;
            }

            return null;
        }

    }
}
