/*
 * Runs a background polling loop that keeps a chat message cache current. The constructor stores
 * an alias, and StartPulling starts a background thread running StartThread. StartThread resolves
 * the alias to a principal, sets it as the thread's context, and reads two system parameters: an
 * enabled flag and an interval in minutes. If the flag is true, UpdateMessageCache loops forever.
 * Each pass reads messages newer than the previous pass and writes each one into the cache. The
 * fields pullingInterval and _enabled are written only by that worker thread, and StopPulling
 * aborts it.
 */
using GARMEREL.Lib.LoginAsService.IService;
using GARMEREL.Lib.Monitoring.Tracklog;
using System;
using System.Threading;
using GARMEREL.Lib.Data;
using static GARMEREL.Lib.TargetLog.RmLib;
using DataError = GARMEREL.Lib.Server.Properties.Resources;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Classe de execução do SOLRITRAMessageChat.
    /// </summary>
    public class SOLRITRAMessageChatExecutor
    {
        /// <summary>
        /// Sleep time in milliseconds. It stays 0 until StartThread gets past its conversion step,
        /// and the loop then falls back to 10000 ms.
        /// </summary>
        private int pullingInterval;
        private readonly string _alias;
        private Thread pullingThread;
        /// <summary>
        /// Stays false if any setup step throws before the flag is read, so no polling loop starts
        /// in that case.
        /// </summary>
        private bool _enabled = false;

        /// <summary>
        /// Construtor da classe de SOLRITRAMessageChatExecutor.
        /// </summary>
        /// <param name="aliasName">Apelido do usuário.</param>
        public SOLRITRAMessageChatExecutor(string aliasName)
        {
            _alias = aliasName;
        }

        /// <summary>
        /// Recupera o principal a partir do apelido informado como parâmetro.
        /// </summary>
        /// <param name="aliasName">Apelido do usuário.</param>
        /// <returns>Principal com os dados do usuário.</returns>
        private CorporePrincipal GetPrincipal(string aliasName)
        {
            CorporePrincipal principal;

            // The module is disposed as soon as the principal is obtained, and the principal is
            // kept after disposal.
            using (IRMSLoginAsServiceModule module = SOLRITRABroker.CreateObject<IRMSLoginAsServiceModule>("SOLRITRALoginAsServiceModule"))
            {
                principal = module.ExecuteService(aliasName, "RMServices");
            }
            return principal;
        }

        /// <summary>
        /// Inicia a thread de controle do pulling.
        /// </summary>
        public void StartPulling()
        {
            pullingThread = new Thread(new ThreadStart(StartThread));
            // As a background thread it does not keep the process alive on shutdown.
            pullingThread.IsBackground = true;
            pullingThread.Start();
        }

        /// <summary>
        /// Para a thread de controle do pulling.
        /// </summary>
        public void StopPulling()
        {
            if (pullingThread != null)
                pullingThread.Abort();
        }

        /// <summary>
        /// Thread que realiza a execução do chat.
        /// </summary>
        private void StartThread()
        {
            try
            {
                var principal = GetPrincipal(_alias);
                // Sets the principal before the database services and parameters are read, which
                // all run under this user's context.
                SOLRITRAContextManager.SetContextData(principal);

                var dbServices = SOLRITRAFluentFactory.Current.DbServices(principal.DriverType, principal.ConnectionString);

                var managerParams = new SOLRITRASystemParamsManager(dbServices);

                var enabled = managerParams.GetParameter(SystemParameters.MessageSystem, DataError.SLibCaptionMessageSystemEnabled, SystemSourceParameters.SystemMessages,
                    DataError.SLibEnumSysParamSourceSystemMessages, DataError.SLibDescriptionMessageSystemEnabled, false) as SOLRITRASystemParameter<bool>;

                // The parameter falls back to false when absent, so polling is off unless it is
                // enabled.
                _enabled = enabled.Value;

                var pullingInterval = managerParams.GetParameter(SystemParameters.MessageSystemPullingInterval, DataError.SLibCaptionMessageSystemHostPulling, SystemSourceParameters.SystemMessages,
                    DataError.SLibEnumSysParamSourceSystemMessages, DataError.SLibDescriptioMessageSystemHostPulling, 10) as SOLRITRASystemParameter<int>;

                this.pullingInterval = pullingInterval.Value;

                // Clamps zero or negative settings to one minute.
                if (this.pullingInterval <= 0)
                    this.pullingInterval = 1;

                // Converts minutes to milliseconds: the default 10 becomes 600000, and a clamped 1
                // becomes 60000.
                this.pullingInterval = this.pullingInterval * 60000;
            }
            catch (Exception ex)
            {
                SOLRITRATracklog.Error(LogOption.OperationTargetNoConsole, Chat.ChatExecutor, ex);
            }

            // This runs even after a caught setup failure. If the flag was read as true but the
            // interval step failed, the loop still runs with the 10-second fallback.
            if (_enabled)
            {
                UpdateMessageCache();
            }
        }

        /// <summary>
        /// Rotina de atualização do cache.
        /// </summary>
        private void UpdateMessageCache()
        {
            // Counts the failures left before the loop gives up. It resets to 3 after every
            // successful pass.
            int attempts = 3;

            var dbEntries = new System.Data.DataTable();

            var solritraChatMessage = new SOLRITRAMessageChatServer();

            DateTime lastPulling = DateTime.MinValue;

            while (true)
            {
                try
                {
                    // DateTime.MinValue lies below the SQL datetime range, so the first query uses
                    // the lowest SQL value instead.
                    if (lastPulling < System.Data.SqlTypes.SqlDateTime.MinValue.Value)
                        lastPulling = System.Data.SqlTypes.SqlDateTime.MinValue.Value;

                    dbEntries = solritraChatMessage.QueryDbMessages(lastPulling);

                    foreach (System.Data.DataRow dbEntry in dbEntries.Rows)
                    {
                        // A DBNull DateRead maps to a null DateTime? rather than a converted date.
                        var entry = new SOLRITRAMessageChatEntry
                        {
                            CodMessage = SOLRITRAConvert.ToInt32(dbEntry["CodMessage"]),
                            CodUsuarioTo = dbEntry["CodUsuarioTo"].ToString(),
                            CodUsuarioSender = dbEntry["CodUsuarioSender"].ToString(),
                            MessageText = dbEntry["MessageText"].ToString(),
                            MessageDate = SOLRITRAConvert.ToDateTime(dbEntry["MessageDate"]),
                            DateRead = dbEntry["DateRead"] != System.DBNull.Value ? SOLRITRAConvert.ToDateTime(dbEntry["DateRead"]) : default(DateTime?),
                            PushToClient = SOLRITRAConvert.ToBoolean(dbEntry["PushToClient"])
                        };

                        solritraChatMessage.UpdateMessageToCache(entry);
                    }

                    // Set only after every row is cached, so a failed pass repeats the same window
                    // on the next try.
                    lastPulling = DateTime.Now;

                    attempts = 3;

                    Thread.Sleep(pullingInterval > 0 ? pullingInterval : 10000);
                }
                catch (Exception ex)
                {
                    SOLRITRATracklog.Error(LogOption.OperationTargetNoConsole, Chat.ChatExecutor, ex);

                    // Failures log attempts 3, 2, then 1. The fourth consecutive failure finds 0
                    // and ends the loop, and the thread with it.
                    if (attempts == 0)
                    {
                        SOLRITRATracklog.Verbose(LogOption.OperationTargetNoConsole, Chat.ChatExecutor, "Todas as tentativas de recuperação falharam.");

                        break;
                    }

                    SOLRITRATracklog.Verbose(LogOption.OperationTargetNoConsole, Chat.ChatExecutor, string.Format("Tentativa de recuperação: {0}", attempts));

                    attempts--;

                    // Waits the normal interval before retrying, so a failing source is not
                    // queried in a tight loop.
                    Thread.Sleep(pullingInterval > 0 ? pullingInterval : 10000);
                }
            }
        }
    }
}
