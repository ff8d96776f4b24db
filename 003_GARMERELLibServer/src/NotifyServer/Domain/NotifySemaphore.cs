/*
 * In-process traffic light that lets only one run at a time go ahead per notify executor, or per
 * executor worker. Each state lives in a static dictionary keyed by database id, notify name,
 * executor name and optional worker name. Every read or write happens under one shared lock, taken
 * with a 500 ms timeout. Callers check IsGreen, switch to Red before working and back to Green
 * when done. A key that was never set counts as green. A lock timeout or an exception makes each
 * method report false, so a busy lock reads as "not free" or "not changed".
 */
using GARMEREL.Lib.Monitoring.Tracklog;
using System;
using System.Collections.Generic;
using System.Threading;

namespace GARMEREL.Lib.Server.NotifyServer.Domain
{
    public static class NotifySemaphore
    {
        /// <summary>
        /// Maps each key to its state, where true is green. Dictionary is not thread-safe, so it is
        /// only touched while _obj is held.
        /// </summary>
        private static readonly Dictionary<string, bool> _dic = new Dictionary<string, bool>();
        private static object _obj = new object();

        public static bool IsGreen(string databaseId, string notifyName, string notifyExecutorName, string workerName = "")
        {
            var key = GetKey(databaseId, notifyName, notifyExecutorName, workerName);
            try
            {
                bool lockWasTaken = false;
                try
                {
                    // Waits up to 500 ms. On timeout lockWasTaken stays false, nothing is read,
                    // and the method falls through to return false.
                    Monitor.TryEnter(_obj, 500, ref lockWasTaken);
                    if (lockWasTaken)
                    {
                        if (_dic.ContainsKey(key))
                            return _dic[key];

                        return true; //nenhuma informação indica que está liberado!
                    }
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(_obj);
                }
            }
            catch (Exception e)
            {
                SOLRITRATracklog.Error(LogOption.File, TargetLog.RmLib.NotifyServer.NotifyServerAffinityController, $"Erro ao verificar se o semaforo do notify [{key}] está verde! ", e);
            }
            // Reached on lock timeout or error. Reporting red here makes the caller skip this
            // turn.
            return false;
        }

        public static bool Green(string databaseId, string notifyName, string notifyExecutorName, string workerName = "")
        {
            var key = GetKey(databaseId, notifyName, notifyExecutorName, workerName);
            try
            {
                bool lockWasTaken = false;
                try
                {
                    Monitor.TryEnter(_obj, 500, ref lockWasTaken);
                    if (lockWasTaken)
                    {
                        // Rebuilds the same key computed above; ChangeSemaphore runs inside the
                        // lock it depends on.
                        ChangeSemaphore(GetKey(databaseId, notifyName, notifyExecutorName, workerName), true);
                        return true;
                    }
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(_obj);
                }
            }
            catch (Exception e)
            {
                SOLRITRATracklog.Error(LogOption.File, TargetLog.RmLib.NotifyServer.NotifyServerAffinityController, $"Erro ao sinalizar verde no semaforo do notiyf [{key}]! ", e);
            }
            return false;
        }

        public static bool Red(string databaseId, string notifyName, string notifyExecutorName, string workerName = "")
        {
            var key = GetKey(databaseId, notifyName, notifyExecutorName, workerName);
            try
            {
                bool lockWasTaken = false;
                try
                {
                    Monitor.TryEnter(_obj, 500, ref lockWasTaken);
                    if (lockWasTaken)
                    {
                        ChangeSemaphore(key, false);
                        return true;
                    }
                }
                finally
                {
                    if (lockWasTaken)
                        Monitor.Exit(_obj);
                }
            }
            catch (Exception e)
            {
                SOLRITRATracklog.Error(LogOption.File, TargetLog.RmLib.NotifyServer.NotifyServerAffinityController, $"Erro ao sinalizar vermelho no semaforo do notify [{key}]! ", e);
            }
            return false;
        }

        /// <summary>
        /// Inserts or overwrites the state without locking, so callers must already hold _obj.
        /// </summary>
        private static void ChangeSemaphore(string key, bool isGreen)
        {
            if (!_dic.ContainsKey(key))
                _dic.Add(key, isGreen);
            else
                _dic[key] = isGreen;
        }

        /// <summary>
        /// Null or empty worker names give the three-part key, so a worker-less call and a call
        /// with a null worker name share one light. For example, ("db1","mail","exec","") gives
        /// "db1_mail_exec", while worker "w2" gives "db1_mail_exec_w2".
        /// </summary>
        private static string GetKey(string databaseId, string notifyName, string notifyExecutorName, string workerName)
        {
            if (string.IsNullOrEmpty(workerName))
                return $"{databaseId}_{notifyName}_{notifyExecutorName}";

            return $"{databaseId}_{notifyName}_{notifyExecutorName}_{workerName}";
        }
    }
}
