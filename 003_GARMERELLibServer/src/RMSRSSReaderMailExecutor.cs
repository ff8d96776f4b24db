/*
 * Keeps one RSS reader object per user who should receive RSS mail, for a single database alias.
 * On each polling run InternalExecute reads the user list from RMSRSSReaderMailServer. It then
 * turns off and drops the readers whose users left the list, and for each listed user either adds
 * a new reader or reloads the existing one. The readerClasses dictionary is the state these steps
 * share with Stop, which shuts down every remaining reader after the base stop.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using GARMEREL.Lib.RSSReader;
using GARMEREL.Lib.Schedule;
using GARMEREL.Lib.Version;

namespace GARMEREL.Lib.Server
{
    public class RMSRSSReaderMailExecutor : SOLRITRAExecutorBase
    {
        /// <summary>
        /// Keyed by user code. Entries are added in AppendUserToSendMail and removed only after
        /// their reader has been turned off.
        /// </summary>
        private readonly ConcurrentDictionary<string, RMSRSSReaderClass> readerClasses;
        private readonly RMSRSSReaderMailServer readerMailServer;

        public RMSRSSReaderMailExecutor(string aliasName, int poolingInterval) : base(aliasName, poolingInterval)
        {
            readerClasses = new ConcurrentDictionary<string, RMSRSSReaderClass>();

            readerMailServer = new RMSRSSReaderMailServer();
        }

        public override void Stop()
        {
            base.Stop();

            // Keys on a ConcurrentDictionary returns a snapshot, so removing entries inside this
            // loop does not disturb the enumeration.
            foreach (string userName in readerClasses.Keys)
            {
                RemoveUserToSendMail(userName);
            }
        }

        protected override void ExecuteOnException(Exception exception)
        {
            System.Diagnostics.Trace.WriteLine("Erro ao executar reader de RSS:\r\n"+ exception);
        }
        
        protected override void InternalExecute()
        {
            // Distinct drops repeated user codes, so each user is handled once in the parallel
            // append below.
            string[] usersToSendMail = readerMailServer.GetUsersToSendMail().Rows
                .Cast<DataRow>().Select(dataRow => new { dataRow, codigoUsuario = (string)dataRow["CODUSUARIO"] })
                .Select(a => a.codigoUsuario).Distinct().ToArray();

            var usersToRemoveFromReader = readerClasses.Keys.Where(user => !usersToSendMail.Contains(user)).ToArray();

            // Removals run before appends. Both use Parallel.ForEach, so users are processed
            // concurrently and in no fixed order.
            Parallel.ForEach(usersToRemoveFromReader, RemoveUserToSendMail);
            Parallel.ForEach(usersToSendMail, AppendUserToSendMail);
        }

        private void AppendUserToSendMail(string userName)
        {
            if (!readerClasses.ContainsKey(userName))
            {
                var rssReaderClass = new RMSRSSReaderClass(userName, 0, true);

                rssReaderClass.Task = new SOLRITRATask();

                // The timer is started before the reader is stored, so the reader is already
                // running when it becomes visible in the dictionary.
                rssReaderClass.InitializeTimer();

                readerClasses.TryAdd(userName, rssReaderClass);
            }
            else
            {
                //Esse usuário já existe como leitor de rss, apenas o recarregamos para pegar novas configurações/canais do usuário
                RMSRSSReaderClass readerClass = readerClasses[userName];
                readerClass.ReLoadDataSet();
            }
        }

        private void RemoveUserToSendMail(string userName)
        {
            // The reader is turned off before its entry leaves the dictionary.
            RMSRSSReaderClass readerClass = readerClasses[userName];
			readerClass.TurnOFF();
            readerClasses.TryRemove(userName, out readerClass);
        }
    }
}
