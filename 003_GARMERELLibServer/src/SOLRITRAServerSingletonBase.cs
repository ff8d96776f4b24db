/*
 * Tracks, per database alias, the executor instances running for each server class, so they can be
 * started, stopped and checked by alias or for all aliases. The base class keeps a concurrent
 * dictionary from alias name to a list of ServerExecutorInfo. Init must run before other members
 * use it. LoadAlias seeds the keys from DbAliasHelper, TryAddExecutor registers executors, and the
 * stop methods remove entries and hand each removed one to DoStopExecutor. The singleton subclass
 * builds executors through a caller-supplied factory and stops them by calling Stop.
 */
using GARMEREL.Lib.Data;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace GARMEREL.Lib.Server
{
    public abstract class SOLRITRAServerNotifyRegisterSingletonBase
    {
        object thisLock = new object();
        /// <summary>
        /// Null until Init runs. TryAddExecutor refuses a second entry for the same server class
        /// name within one alias.
        /// </summary>
        protected ConcurrentDictionary<string, List<ServerExecutorInfo>> ExecutorsInfo = null;

        #region Init
        protected abstract void DoStopExecutor(ServerExecutorInfo execInfo);

        protected void Init()
        {
            ExecutorsInfo = new ConcurrentDictionary<string, List<ServerExecutorInfo>>();
        }

        public void LoadAlias()
        {
            // When the dictionary is null the comparison is false, so aliases load only after Init
            // and only while no alias key exists yet.
            if (ExecutorsInfo?.Values?.Count == 0)
            {
                // An empty alias name makes GetDbAliases return every alias from the helper.
                foreach (var alias in GetDbAliases(string.Empty))
                    AddAlias(alias);
            }
        }

        public void LoadAlias(string aliasName)
        {
            if (ExecutorsInfo?.Values?.Count == 0)
            {
                var dbAlias = GetDbAlias(aliasName);

                if (dbAlias != null)
                {
                    AddAlias(dbAlias);
                }
            }
        }

        private void AddAlias(DbAlias alias)
        {
            // An existing key keeps its list, so executors already registered are not lost.
            if (!ExecutorsInfo.ContainsKey(alias.Alias))
                ExecutorsInfo?.TryAdd(alias.Alias, new List<ServerExecutorInfo>());
        }

        private DbAlias[] GetDbAliases(string aliasName)
        {
            var dbAliasHelper = new DbAliasHelper();

            if (string.IsNullOrWhiteSpace(aliasName))
                return dbAliasHelper.GetDbAlias();

            return dbAliasHelper.GetDbAlias(aliasName);
        }

        private DbAlias GetDbAlias(string aliasName)
        {
            var dbAliasHelper = new DbAliasHelper();

            return dbAliasHelper.Find(aliasName);
        }

        protected bool TryAddExecutor(string aliasName, object executor, string serverClassName)
        {
            if (executor != null)
            {
                // For an unknown alias the helper is asked, and its first match is added. The key
                // used afterwards is that match's Alias spelling.
                if (!ExecutorsInfo.ContainsKey(aliasName))
                {
                    var dbAliasHelper = new DbAliasHelper();
                    var dbAlias = dbAliasHelper.GetDbAlias(aliasName);

                    if (dbAlias != null && dbAlias.Length > 0)
                    {
                        AddAlias(dbAlias[0]);
                        aliasName = dbAlias[0].Alias;
                    }
                }

                List<ServerExecutorInfo> aliasExecutors;
                // Returns false when the alias is still unknown or this server class already has
                // an executor there. A null executor also gives false.
                if (ExecutorsInfo.TryGetValue(aliasName, out aliasExecutors) && GetExecutorInfoByServer(aliasExecutors, serverClassName) == null)
                {
                    var execInfo = new ServerExecutorInfo();
                    execInfo.ServerClassName = serverClassName;
                    execInfo.ExecutorInstance = executor;

                    aliasExecutors.Add(execInfo);

                    return true;
                }
            }

            return false;
        }

        protected ServerExecutorInfo GetExecutorInfoByServer(List<ServerExecutorInfo> executorsInfo, string serverClassName)
        {
            lock (thisLock)
            {
                // Names are compared upper-cased, so "MyServer" matches "MYSERVER".
                return executorsInfo?.FirstOrDefault(y => y.ServerClassName.ToUpper() == serverClassName.ToUpper());
            }
        }
        #endregion Init

        #region Stops

        public void StopAllAlias(string serverClassName)
        {
            // Removes this class's executor from every alias but keeps the alias keys, even when
            // their lists become empty.
            foreach (var kvp in ExecutorsInfo)
            {
                ServerExecutorInfo execInfo = GetExecutorInfoByServer(kvp.Value, serverClassName);

                // Só o executor deste servidor sai; o alias fica para o StartAllAlias da volta
                if (execInfo != null)
                {
                    kvp.Value.Remove(execInfo);
                    DoStopExecutor(execInfo);
                }
            }

            // Once every list is empty the dictionary is cleared. LoadAlias's empty check then
            // passes again and reloads the aliases on its next call.
            if (ExecutorsInfo.Values.All(l => l.Count == 0))
                ExecutorsInfo.Clear();
        }

        public void StopByAlias(string aliasName, string serverClassName)
        {
            // A blank aliasName selects every alias from the helper.
            var dbAliases = GetDbAliases(aliasName);

            foreach (var alias in dbAliases)
                RemoveExecutor(alias.Alias, serverClassName);
        }

        private void RemoveExecutor(string aliasName, string serverClassName)
        {
            ServerExecutorInfo execInfo = TryRemoveExecutor(aliasName, serverClassName);

            if (execInfo != null)
                DoStopExecutor(execInfo);
        }

        private ServerExecutorInfo TryRemoveExecutor(string aliasName, string serverClassName)
        {
            if (ExecutorsInfo.ContainsKey(aliasName))
            {
                var execInfo = GetExecutorInfoByServer(ExecutorsInfo[aliasName], serverClassName);
                if (execInfo != null)
                {
                    // The entry is removed before DoStopExecutor runs. The alias key is dropped
                    // with its last executor, so a later TryAddExecutor has to look the alias up
                    // again.
                    ExecutorsInfo[aliasName].Remove(execInfo);

                    if (ExecutorsInfo[aliasName].Count == 0)
                    {
                        List<ServerExecutorInfo> lst;

                        ExecutorsInfo?.TryRemove(aliasName, out lst);
                    }

                    return execInfo;
                }
            }

            return null;
        }

        #endregion Stops

        public CheckResult CheckByAlias(string aliasName, string serverClassName)
        {
            var result = new CheckResult();

            var execInfo = GetExecutorInfoByAlias(aliasName, serverClassName);

            // Stopped is also reported before Init and for unknown aliases.
            if (execInfo == null)
                result.Status = solritra.libservices.proxyhelper.MyServices.ServiceStatus.Stopped;
            else
                result.Status = solritra.libservices.proxyhelper.MyServices.ServiceStatus.Running;

            return result;
        }

        private ServerExecutorInfo GetExecutorInfoByAlias(string aliasName, string serverClassName)
        {
            if (ExecutorsInfo == null)
                return null;

            if (ExecutorsInfo.ContainsKey(aliasName))
                return GetExecutorInfoByServer(ExecutorsInfo[aliasName], serverClassName);

            return null;
        }
    }

    public class SOLRITRANotifyServerOthersSingleton : SOLRITRAServerNotifyRegisterSingletonBase
    {
        private static SOLRITRANotifyServerOthersSingleton _Instance;

        private SOLRITRANotifyServerOthersSingleton()
        { }

        /// <summary>
        /// The instance is created and given Init on the first call, so ExecutorsInfo exists before
        /// any other member is used.
        /// </summary>
        public static SOLRITRANotifyServerOthersSingleton Instance()
        {
            if (_Instance == null)
            {
                _Instance = new SOLRITRANotifyServerOthersSingleton();
                _Instance.Init();
            }

            return _Instance;
        }

        public void StartAllAlias(string serverClassName, Func<string, SOLRITRAExecutorBase> loadExecutor)
        {
            // Only aliases already present as keys are started, for example those added by
            // LoadAlias. A factory that returns null registers nothing.
            foreach (var aliasName in ExecutorsInfo.Keys)
            {
                SOLRITRAExecutorBase executor = loadExecutor(aliasName);

                TryAddExecutor(aliasName, executor, serverClassName);
            }
        }

        public void StartByAlias(string serverClassName, string aliasName, Func<string, SOLRITRAExecutorBase> loadExecutor)
        {
            SOLRITRAExecutorBase executor = loadExecutor(aliasName);

            TryAddExecutor(aliasName, executor, serverClassName);
        }

        protected override void DoStopExecutor(ServerExecutorInfo execInfo)
        {
            // Instances that are not SOLRITRAExecutorBase are removed from tracking without being
            // stopped.
            if (execInfo != null && execInfo.ExecutorInstance != null && execInfo.ExecutorInstance is SOLRITRAExecutorBase)
                StopExecutor((SOLRITRAExecutorBase)execInfo.ExecutorInstance);
        }

        private void StopExecutor(SOLRITRAExecutorBase executor)
        {
            executor.Stop();
        }
    }

}
