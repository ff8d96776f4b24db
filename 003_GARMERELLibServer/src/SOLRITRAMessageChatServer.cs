/*
 * Stores user-to-user chat messages in the GMESSAGECHAT table and mirrors them in a per-recipient
 * in-memory cache, so clients can read new messages without querying the database. Posting writes
 * a row and then adds an entry to the recipient's cached list. Marking a message as read or
 * archiving it updates the row first and then the cached entry. Posts addressed to profiles are
 * first turned into the set of active users holding them, and each user gets a separate row.
 * Executors for each alias are built through the notification singleton, and QueryDbMessages
 * returns recent rows that can be used to refill the cache.
 */
using GARMEREL.Lib.Cache;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using GARMEREL.Lib.Interfaces.Server;
using GARMEREL.Lib.Monitoring.Tracklog;
using GARMEREL.Lib.Utils;

namespace GARMEREL.Lib.Server
{
    [SOLRITRAServerInfo("", "")]
    public class SOLRITRAMessageChatServer : SOLRITRAServer, IRMSServerAutoRegister, IRMSServerNotifyRegister, IRMSMessageChatServer, IRMSHotReload
    {
        /// <summary>
        /// Static, so every instance in the process shares it. Each key is a recipient's user code
        /// and each value is that user's list of message entries, kept apart per database.
        /// </summary>
        static IRMSCacheService messageCache =
            CacheService.CreateCache(typeof(SOLRITRAMessageChatServer), "messageCache",
                CacheIsolation.IsolatedByDataBase);

        public void NotifyRegister()
        {
            // Aliases are loaded before StartAllAlias runs, so there is something to start;
            // GetExecutor is passed in as the factory for each alias.
            SOLRITRANotifyServerMessageChatSingleton.Instance().LoadAlias();
            SOLRITRANotifyServerMessageChatSingleton.Instance().StartAllAlias(ServerClassName, GetExecutor);
        }

        /// <summary>
        /// Builds an executor from the first DbAlias found for the name, or returns null when the
        /// lookup gives null or an empty array.
        /// </summary>
        private SOLRITRAMessageChatExecutor GetExecutor(string aliasName)
        {
            DbAliasHelper helper = new DbAliasHelper();
            DbAlias[] aliases = helper.GetDbAlias(aliasName);
            if (aliases != null && aliases.Length > 0)
            {
                return CreateMessageChatExecutor(aliases[0]);
            }
            return null;
        }

        private SOLRITRAMessageChatExecutor CreateMessageChatExecutor(DbAlias alias)
        {
            string aliasName = alias.Alias;

            
            SOLRITRATracklog.Verbose(LogOption.UserAndFile,"Criando executor MessageChat para alias", TargetLog.RmLib.Chat.ChatServer);
            SOLRITRAMessageChatExecutor executor = new SOLRITRAMessageChatExecutor(aliasName);
            // Pulling starts before the executor is handed back to the singleton.
            executor.StartPulling();
            return executor;
        }

        public void NotifyUnregister()
        {
            // Stops this server class's alias executors first, then drops the cached message
            // lists.
            SOLRITRANotifyServerMessageChatSingleton.Instance().StopAllAlias(ServerClassName);
            StopServer();
        }

        public void StopServer()
        {
            // Any failure while clearing is swallowed, so unregistering still completes.
            try
            {
                if (messageCache != null)
                    messageCache.Clear<List<SOLRITRAMessageChatEntry>>();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes the read date to the database with the $DATE macro, then sets DateRead to the
        /// local time on the cached entry that matches codMessage. If the user has no cached list
        /// or no matching entry, only the row changes.
        /// </summary>
        public void MarkMessageAsRead(string user, int codMessage)
        {
            InitServer();
            DBS.QueryExec(
                @"UPDATE GMESSAGECHAT SET DATEREAD = $DATE, RECMODIFIEDBY = :1, RECMODIFIEDON = $DATE 
                        WHERE CodMessage = :2", user, codMessage);
            SOLRITRAMessageChatEntry message =
                (messageCache.Get<List<SOLRITRAMessageChatEntry>>(user) ?? new List<SOLRITRAMessageChatEntry>()).FirstOrDefault(m => m.CodMessage == codMessage);
            if (message != null)
                message.DateRead = DateTime.Now;
        }

        /// <summary>
        /// Besides marking the row as read, sets PUSHTOCLIENT to 0. This keeps the row out of
        /// QueryDbMessages, whose query only returns rows with PUSHTOCLIENT = 1.
        /// </summary>
        public void ArchiveMessage(string user, int codMessage)
        {
            InitServer();
            DBS.QueryExec(
                @"UPDATE GMESSAGECHAT SET DATEREAD = $DATE, RECMODIFIEDBY = :1, PUSHTOCLIENT = 0, RECMODIFIEDON = $DATE 
                        WHERE CodMessage = :2", user, codMessage);
            SOLRITRAMessageChatEntry message =
                (messageCache.Get<List<SOLRITRAMessageChatEntry>>(user) ?? new List<SOLRITRAMessageChatEntry>()).FirstOrDefault(m => m.CodMessage == codMessage);
            if (message != null)
                messageCache.ManipulaCache<List<SOLRITRAMessageChatEntry>>(user, valueCache => valueCache.Remove(message));
        }

        /// <summary>
        /// Each resolved user gets a separate message with its own code.
        /// </summary>
        public void PostMessageToProfiles(string codUsuarioSender, List<SOLRITRAMessageChatProfile> profiles, string messageText)
        {
            InitServer();
            List<string> users = GetUsers(profiles);
            foreach (var user in users)
            {
                PostMessageToUser(codUsuarioSender, user, messageText);
            }
        }

        public void PostMessageToProfile(string codUsuarioSender, string codSistema, string codProfile, string messageText)
        {
            InitServer();
            PostMessageToProfiles(codUsuarioSender, new List<SOLRITRAMessageChatProfile> { new SOLRITRAMessageChatProfile { CodSistema = codSistema, CodProfile = codProfile } }, messageText);
        }



        public void PostMessageToUser(string codUsuarioSender, string codUsuarioTo, string messageText)
        {
            InitServer();
            // Each recipient gets a new CODMESSAGE from AutoInc, so sending one text to three
            // users creates three rows.
            int newCodMessage = AutoInc.GetNewValue("G", 0, "GMESSAGECHAT", "GMESSAGECHAT", "CODMESSAGE");
            // The condition 0 = 1 returns no rows, only the column layout, so NewRow gets the
            // right schema and QueryUpdate can insert the new row.
            DataTable messagesTable = DBS.QuerySelect("GMESSAGECHAT",
                                            @" SELECT 
                                                    CODMESSAGE,
                                                    MESSAGETEXT,
                                                    MESSAGEDATE,
                                                    CODUSUARIOSENDER,
                                                    CODUSUARIOTO,
                                                    DATEREAD,
                                                    PUSHTOCLIENT
                                                FROM GMESSAGECHAT (NOLOCK)
                                                WHERE 0 = 1");
            DataRow row = messagesTable.NewRow();
            row["CODMESSAGE"] = newCodMessage;
            row["MESSAGETEXT"] = messageText;
            row["CODUSUARIOSENDER"] = codUsuarioSender;
            row["CODUSUARIOTO"] = codUsuarioTo;
            row["MESSAGEDATE"] = DateTime.Now;
            row["PUSHTOCLIENT"] = 1; // como a entrada do cache (PushToClient): o executor só relê do banco as que vão ao cliente
            messagesTable.Rows.Add(row);
            DBS.QueryUpdate(messagesTable);
            // Built after the insert. DateRead is left unset and DateCached is filled in by
            // AddMessageToCache; MessageDate comes from a second DateTime.Now call, so it can
            // differ slightly from the stored value.
            SOLRITRAMessageChatEntry messageEntry = new SOLRITRAMessageChatEntry
            {
                CodMessage = newCodMessage,
                CodUsuarioSender = codUsuarioSender,
                CodUsuarioTo = codUsuarioTo,
                MessageDate = DateTime.Now,
                MessageText = messageText,
                PushToClient = true,
            };
            AddMessageToCache(messageEntry);
        }

        /// <summary>
        /// Goes through AddMessageToCache, so an entry is only added when its recipient's list has
        /// no entry with the same CodMessage; an existing entry is not replaced.
        /// </summary>
        public void UpdateMessageToCache(SOLRITRAMessageChatEntry messageEntry)
        {
            AddMessageToCache(messageEntry);
        }

        public void PostMessageToUsers(string codUsuarioSender, List<string> codUsuariosTo, string messageText)
        {
            foreach (string usuarioTo in codUsuariosTo)
                PostMessageToUser(codUsuarioSender, usuarioTo, messageText);
        }

        /// <summary>
        /// Example: if the profiles resolve to [A, B] and codUsuariosTo is [B, C], the posting list
        /// is [A, B, C]. No InitServer call is needed here because GetUsers makes it.
        /// </summary>
        public void PostMessage(string codUsuarioSender, List<string> codUsuariosTo, List<SOLRITRAMessageChatProfile> perfis, string messageText)
        {
            //Recupera todos os codUsuario baseado nos perfis 
            List<string> usuarios = GetUsers(perfis);
            //Adiciona o codusuario de codUSuariosTo que não estão na lista de usuários 
            usuarios.AddRange(codUsuariosTo.Where(u => (!usuarios.Contains(u))));
            //e distribui mensagem para todos os usuarios da lista: baseados em codUSuariosTo e perfis 
            PostMessageToUsers(codUsuarioSender, usuarios, messageText);
        }

        public List<SOLRITRAMessageChatEntry> QueryMessages(string codUsuarioTo, DateTime lastQueryDate)
        {
            InitServer();
            // An empty list is stored first, so the Get below never runs against a missing key.
            if (!messageCache.Contains<List<SOLRITRAMessageChatEntry>>(codUsuarioTo))
                messageCache.Put<List<SOLRITRAMessageChatEntry>>(codUsuarioTo, new List<SOLRITRAMessageChatEntry>());
            // The filter uses the time the entry was cached, not MessageDate, and keeps equal
            // times. Example: an entry cached at 10:00:05 is returned for lastQueryDate 10:00:00
            // and again for 10:00:05.
            List<SOLRITRAMessageChatEntry> messages = messageCache.Get<List<SOLRITRAMessageChatEntry>>(codUsuarioTo)
                .Where(m => m.DateCached >= lastQueryDate && m.PushToClient == true).ToList();

            return messages;
        }

        /// <summary>
        /// Static because it only touches the static cache. DateCached is stamped on the passed
        /// entry even when the duplicate check below then returns early.
        /// </summary>
        private static void AddMessageToCache(SOLRITRAMessageChatEntry messageEntry)
        {
            messageEntry.DateCached = DateTime.Now;
            if (!messageCache.Contains<List<SOLRITRAMessageChatEntry>>(messageEntry.CodUsuarioTo))
                messageCache.Put<List<SOLRITRAMessageChatEntry>>(messageEntry.CodUsuarioTo, new List<SOLRITRAMessageChatEntry>());

            // Stops duplicates by CodMessage within the recipient's list.
            if (messageCache.Get<List<SOLRITRAMessageChatEntry>>(messageEntry.CodUsuarioTo).FirstOrDefault(m => m.CodMessage == messageEntry.CodMessage) != null)
                return;

            messageCache.ManipulaCache<List<SOLRITRAMessageChatEntry>>(messageEntry.CodUsuarioTo, cacheValue => cacheValue.Add(messageEntry));
        }

        /// <summary>
        /// Builds one OR-joined condition per profile and numbers its placeholders in pairs: the
        /// first profile uses :1 and :2, the second :3 and :4. A null system or profile code is
        /// sent as an empty string.
        /// </summary>
        public int GetUsersCount(List<SOLRITRAMessageChatProfile> profiles)
        {
            InitServer();
            var sql = new StringBuilder();
            var parameters = new List<object>();
            profiles.ForEach((p) =>
            {
                sql.AppendFormat(@"(GUSRPERFIL.CODSISTEMA = :{0} AND GUSRPERFIL.CODPERFIL = :{1} AND GUSUARIO.STATUS = 1) OR ",
                                        parameters.Count + 1, parameters.Count + 2);
                parameters.Add(p.CodSistema ?? string.Empty);
                parameters.Add(p.CodProfile ?? string.Empty);
            });
            // The text " OR " is four characters, so removing the last four drops the trailing
            // connector. An empty profile list returns 0 without any query.
            if (profiles.Count > 0)
                sql = sql.Remove(sql.Length - 4, 4);
            else
                return 0;
            // COUNT(DISTINCT) counts a user once, even if they hold several of the listed
            // profiles.
            string selectUsersSql = @" SELECT COUNT(DISTINCT GUSUARIO.CODUSUARIO) FROM	GUSRPERFIL (NOLOCK) JOIN GUSUARIO (NOLOCK) ON GUSUARIO.CODUSUARIO = GUSRPERFIL.CODUSUARIO WHERE" + sql.ToString();
            
            return Convert.ToInt32(DBS.QueryValue(0, selectUsersSql, parameters.ToArray()));
        }
        
        /// <summary>
        /// Uses the same condition building as GetUsersCount, but returns the distinct user codes
        /// as strings; an empty profile list gives an empty list without a query.
        /// </summary>
        private List<string> GetUsers(List<SOLRITRAMessageChatProfile> profiles)
        {
            InitServer();
            if (profiles.Count == 0)
                return new List<string>();
            var sql = new StringBuilder();
            var parameters = new List<object>();
            profiles.ForEach((p) =>
            {
                sql.AppendFormat(@"(GUSRPERFIL.CODSISTEMA = :{0} AND GUSRPERFIL.CODPERFIL = :{1} AND GUSUARIO.STATUS = 1) OR ",
                                        parameters.Count + 1, parameters.Count + 2);
                parameters.Add(p.CodSistema ?? string.Empty);
                parameters.Add(p.CodProfile ?? string.Empty);
            });
            if (profiles.Count > 0)
                sql = sql.Remove(sql.Length - 4, 4);
            string selectUsersSql = @" SELECT DISTINCT GUSUARIO.CODUSUARIO FROM
	GUSRPERFIL (NOLOCK) JOIN GUSUARIO (NOLOCK) ON GUSUARIO.CODUSUARIO = GUSRPERFIL.CODUSUARIO WHERE
	" + sql.ToString();

            DataTable tableUsers = DBS.QuerySelect("GMESSAGECHAT", selectUsersSql, parameters.ToArray());
            List<string> returnValue = new List<string>();
            foreach (DataRow row in tableUsers.Rows)
                returnValue.Add(row["CODUSUARIO"].ToString());
            return returnValue;
        }

        /// <summary>
        /// Consulta no banco de dados todas as mensagens que podem estar em memória
        /// em virtude de falhas do servidor. Os dados desse método servem para popular
        /// o serviço de Cache.
        /// </summary>
        internal DataTable QueryDbMessages(DateTime lastCachedDate)
        {
            InitServer();
            // Picks the current-date function for the engine: SYSDATE on Oracle, GETDATE()
            // otherwise.
            string dateSql = "GETDATE()";
            if (DBS.IsOracle) dateSql = "SYSDATE";
            // In both engines, subtracting 5 from the current date goes back five days. So only
            // pushable rows from the last five days, at or after lastCachedDate, are returned,
            // grouped by recipient through the ORDER BY.
            string selectMessages = @" SELECT 
    CODMESSAGE,
    MESSAGETEXT,
    MESSAGEDATE,
    CODUSUARIOSENDER,
    CODUSUARIOTO,
    DATEREAD,
    PUSHTOCLIENT
FROM
    GMESSAGECHAT (NOLOCK)
WHERE
    MESSAGEDATE > ( " + dateSql + @" -5) AND
    PUSHTOCLIENT = 1 AND
    MESSAGEDATE >= :1 ORDER BY CODUSUARIOTO";
            return DBS.QuerySelect("GMESSAGECHAT", selectMessages, lastCachedDate);
        }

        public void Start(StartParams parms)
        {
            // Starts only the named alias, using the same executor factory as NotifyRegister.
            SOLRITRANotifyServerMessageChatSingleton.Instance().StartByAlias(ServerClassName, parms.AliasName, GetExecutor);
        }

        public void Stop(StopParams parms)
        {
            SOLRITRANotifyServerMessageChatSingleton.Instance().StopByAlias(parms.AliasName, ServerClassName);
        }

        public void ForceStop(ForceStopParams parms)
        {
            // Makes the same StopByAlias call as Stop.
            SOLRITRANotifyServerMessageChatSingleton.Instance().StopByAlias(parms.AliasName, ServerClassName);
        }

        public CheckResult Check(CheckParams parms)
        {
            // Passes on the singleton's check result for the alias without changing it.
            CheckResult r = SOLRITRANotifyServerMessageChatSingleton.Instance().CheckByAlias(parms.AliasName,
                ServerClassName);
            return r;
        }

    }
}
