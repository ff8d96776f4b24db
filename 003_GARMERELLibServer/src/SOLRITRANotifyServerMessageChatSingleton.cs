/*
 * Keeps one process-wide registry of message chat executors, which is created lazily and
 * initialised once on first access. Callers pass a factory that builds an executor for an alias
 * name. Each built executor goes to the base class's TryAddExecutor, together with its alias and
 * the server class name. When the base class stops an entry, this class stops pulling, but only
 * when the entry's instance is a message chat executor.
 */
using System;

namespace GARMEREL.Lib.Server
{
    public sealed class SOLRITRANotifyServerMessageChatSingleton: SOLRITRAServerNotifyRegisterSingletonBase
    {

        private static SOLRITRANotifyServerMessageChatSingleton _Instance;

        private SOLRITRANotifyServerMessageChatSingleton()
        {

        }
        public static SOLRITRANotifyServerMessageChatSingleton Instance()
        {
            if (_Instance == null)
            {
                // Init runs right after construction and before the instance is first returned.
                _Instance = new SOLRITRANotifyServerMessageChatSingleton();
                _Instance.Init();
            }

            return _Instance;
        }


        public void StartAllAlias(string serverClassName, Func<string, SOLRITRAMessageChatExecutor> loadExecutor)
        {

            // Aliases come from the keys of the base class's ExecutorsInfo, and the factory runs
            // once for each of them, whatever TryAddExecutor then does with the result.
            foreach (string alias in ExecutorsInfo.Keys)
            {
                SOLRITRAMessageChatExecutor executor = loadExecutor(alias);
                TryAddExecutor(alias, executor, serverClassName);
            }
        }

        public void StartByAlias(string serverClassName, string aliasName, Func<string, SOLRITRAMessageChatExecutor> loadExecutor)
        {
            SOLRITRAMessageChatExecutor executor = loadExecutor(aliasName);
            TryAddExecutor(aliasName, executor, serverClassName);
        }

        protected override void DoStopExecutor(ServerExecutorInfo execInfo)
        {

            // Entries that are null, have no instance, or hold another executor type are ignored.
            if (execInfo != null && execInfo.ExecutorInstance != null && execInfo.ExecutorInstance is SOLRITRAMessageChatExecutor)
                StopExecutor((SOLRITRAMessageChatExecutor)execInfo.ExecutorInstance);
        }

        private void StopExecutor(SOLRITRAMessageChatExecutor executor)
        {
            executor.StopPulling();
        }
    }
}
