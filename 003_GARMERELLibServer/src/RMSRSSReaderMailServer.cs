/*
 * Hosts the RSS-mail executors, one per database alias, through the notify-server singleton, and
 * supplies the user list those executors poll. Registration and Start pass GetExecutor as the
 * factory. It reads the alias settings and builds and starts an RMSRSSReaderMailExecutor only when
 * RSS mail is enabled for that alias. Stop, ForceStop, NotifyUnregister and Check hand this
 * server's class name, and where given the alias name, to the same singleton.
 */
using System;
using System.Data;

using GARMEREL.Lib.Api;
using GARMEREL.Lib.Api.Workflow;

using GARMEREL.Lib.Communication;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.RSSReader;


using GARMEREL.Lib.Monitoring.Tracklog;
using GARMEREL.Lib.Utils;

namespace GARMEREL.Lib.Server
{
    [Singleton]
    [SOLRITRAServerInfo("", "")]
    public class RMSRSSReaderMailServer : SOLRITRAServer, IRMSServerNotifyRegister, IRMSServerAutoRegister, IRMSHotReload
    {
        public void NotifyRegister()
        {
            SOLRITRANotifyServerOthersSingleton.Instance().LoadAlias();
            SOLRITRANotifyServerOthersSingleton.Instance().StartAllAlias(ServerClassName, GetExecutor);

        }

        /// <summary>
        /// Uses only the first alias record returned. With no record, or when RSS mail is disabled
        /// or creation fails, the factory returns null.
        /// </summary>
        SOLRITRAExecutorBase GetExecutor(string aliasName)
        {
            var aliasHelper = new DbAliasHelper();
            DbAlias[] dbAlias = aliasHelper.GetDbAlias(aliasName);
            if (dbAlias != null && dbAlias.Length > 0)
                return CreateRSSReaderMailExecutor(dbAlias[0]);

            return null;
        }

        private RMSRSSReaderMailExecutor CreateRSSReaderMailExecutor(DbAlias alias)
        {
            if (alias.RSSReaderMailEnabled)
            {
                string name = alias.Alias;
                int pollingInterval = alias.RSSReaderMailPollingInterval;

                System.Diagnostics.Trace.WriteLine("Criando RSSReaderMail: alias=" + name);

                // A failure in construction or Start is written to trace with only the exception
                // message, and null is returned instead of the exception propagating.
                try
                {
                    var jobExecutor = new RMSRSSReaderMailExecutor(aliasName: name, poolingInterval: pollingInterval);
                    jobExecutor.Start();

                    return jobExecutor;
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format("Erro ao criar RSSReaderMail para o alias {0}: {1}",
                                                                     name, ex.Message));
                }
            }

            return null;
        }

        public void NotifyUnregister()
        {
            SOLRITRANotifyServerOthersSingleton.Instance().StopAllAlias(ServerClassName);
        }
        
        public DataTable GetUsersToSendMail()
        {
            // InitServer runs before DBS is used, as in the other query methods of these servers.
            InitServer();

            // DISTINCT returns each user code once even when several rows for that user have
            // ENVIAREMAIL = 'T'.
            return DBS.QuerySelect("GUSUARIO", "SELECT DISTINCT(CODUSUARIO) FROM GRSSCANALUSUARIO (NOLOCK) WHERE ENVIAREMAIL = 'T'");
        }

        public void Start(StartParams parms)
        {
            SOLRITRANotifyServerOthersSingleton.Instance().StartByAlias(ServerClassName, parms.AliasName, GetExecutor);
        }

        public void Stop(StopParams parms)
        {
            SOLRITRANotifyServerOthersSingleton.Instance().StopByAlias(parms.AliasName, ServerClassName);
        }

        /// <summary>
        /// Performs the same StopByAlias call as Stop.
        /// </summary>
        public void ForceStop(ForceStopParams parms)
        {
            SOLRITRANotifyServerOthersSingleton.Instance().StopByAlias(parms.AliasName, ServerClassName);
        }

        public CheckResult Check(CheckParams parms)
        {
            return SOLRITRANotifyServerOthersSingleton.Instance().CheckByAlias(parms.AliasName, ServerClassName);
        }
    }
}
