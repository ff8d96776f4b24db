/*
 * Stores and reads per-user RSS reader data in database tables: the channels a user subscribes to,
 * the items fetched from them, the user's reader settings and email address. It also sends mail
 * through a separate mail server. Each data method runs one SQL statement through DBS, filtered by
 * the user code. New channel and item rows get their IDs from AutoInc and record the user as both
 * creator and modifier. Items are checked per user by URL before insert, and deleting a channel
 * removes its items before the channel row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using GARMEREL.Lib.RSSReader;
using GARMEREL.Lib.Server.Properties;
using GARMEREL.Lib.Utils;

namespace GARMEREL.Lib.Server {
    /// <summary>
    /// Server class for the RSS reader. Every method that touches DBS calls InitServer first, and
    /// the private helper does too, so each can be called on its own.
    /// </summary>
    [SOLRITRAServerInfo("", "")]
    public class RMSRSSReaderData : SOLRITRAServer, IRMSRSSReaderData {
        /// <summary>
        /// Returns the new item ID, or 0 when this user already has an item with the same URL; the
        /// existing ID is not returned. Example: a second call with an already stored URL finds a
        /// nonzero ID, skips the insert and returns 0.
        /// </summary>
        public int InsertGRSSItemUsuario(object codUsuario, object status, object idCanal, object url, object title, object description, object pubDate) {
            InitServer();
            int idItem = 0;
            int itemUsuarioID = GetIDItemUsuario(codUsuario, url);
            // A result of 0 from GetIDItemUsuario is taken to mean that no row exists for this
            // user and URL.
            if (itemUsuarioID == 0) {
                idItem = AutoInc.GetNewValue("G", 0, "GRSSITEMUSUARIO", 1, "GRSSITEMUSUARIO", "IDITEM");
                // Arguments follow the order in which the placeholders appear, so codUsuario is
                // passed again for RECCREATEDBY and RECMODIFIEDBY. The audit date columns take
                // $DATE instead of a passed value.
                DBS.QueryExec(@"INSERT INTO GRSSITEMUSUARIO 
          (CODUSUARIO, IDITEM, STATUS, IDCANAL, URL, TITULO, DESCRICAO, DATAPUBLICACAO, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) VALUES 
          (:CODUSUARIO, :IDITEM, :STATUS, :IDCANAL, :URL, :TITULO, :DESCRICAO, :DATAPUBLICACAO, :RECCREATEDBY, $DATE, :RECMODIFIEDBY, $DATE)",
                    codUsuario, idItem, status, idCanal, url, title, description, pubDate, codUsuario, codUsuario);
            }

            return idItem;
        }

        public int GetIDItemUsuario(object codUsuario, object url) {
            InitServer();
            // The (NOLOCK) hint lets this read see uncommitted rows, so a duplicate check can
            // observe rows from unfinished transactions.
            return Convert.ToInt32(DBS.QueryValue(0,
                @"SELECT IDITEM FROM GRSSITEMUSUARIO (NOLOCK) 
            WHERE CODUSUARIO = :CODUSUARIO AND URL = :URL", codUsuario, url));
        }

        public void SetStatus(object codUsuario, object idItem, object newStatus) {
            InitServer();
            // The arguments follow placeholder order: the new status first, then the user as
            // modifier, then the user and item keys for the WHERE clause.
            DBS.QueryExec(@"UPDATE GRSSITEMUSUARIO SET STATUS = :STATUS, RECMODIFIEDBY = :RECMODIFIEDBY, RECMODIFIEDON = $DATE
        WHERE CODUSUARIO = :CODUSUARIO
          AND IDITEM = :IDITEM",
              newStatus, codUsuario, codUsuario, idItem);
        }

        public DataTable GetSignedChannels(object codUsuario, bool onlySendMail) {
            InitServer();
            // When onlySendMail is true, only channels with ENVIAREMAIL = 'T' are returned;
            // otherwise all of the user's channels are returned with the same columns.
            if (!onlySendMail) {
                return DBS.QuerySelect("GRSSCANALUSUARIO",
                    @"SELECT CODUSUARIO, IDCANAL, URLCANAL, LOGIN, SENHA, ENVIAREMAIL, TITULOCANAL, SINCRONIZARCANAL, FAVORITO FROM GRSSCANALUSUARIO (NOLOCK)
        WHERE CODUSUARIO = :CODUSUARIO", codUsuario);
            }
            return DBS.QuerySelect("GRSSCANALUSUARIO",
                    @"SELECT CODUSUARIO, IDCANAL, URLCANAL, LOGIN, SENHA, ENVIAREMAIL, TITULOCANAL, SINCRONIZARCANAL, FAVORITO FROM GRSSCANALUSUARIO (NOLOCK)
        WHERE CODUSUARIO = :CODUSUARIO AND ENVIAREMAIL = 'T'", codUsuario);
        }

        public bool CheckRegisteredChannel(object codUsuario, object urlCanal) {
            InitServer();
            // Returns whether the user already has a channel with this exact URL; the selected
            // value is not used.
            return DBS.QueryFind(@"
        SELECT 1 
        FROM GRSSCANALUSUARIO (NOLOCK) 
        WHERE CODUSUARIO = :CODUSUARIO
          AND URLCANAL = :URLCANAL", codUsuario, urlCanal);
        }

        public void DeleteChannel(object codUsuario, object idCanal) {
            InitServer();
            // The items are removed first, so none of the channel's items remain under this user
            // once the channel row is gone.
            DeleteChannelItens(codUsuario, idCanal);

            DBS.QueryExec(@"DELETE FROM GRSSCANALUSUARIO 
        WHERE CODUSUARIO = :CODUSUARIO
          AND IDCANAL IN (:IDCANAL)", codUsuario, idCanal);
        }

        private void DeleteChannelItens(object codUsuario, object idCanal) {
            InitServer();
            DBS.QueryExec(@"DELETE FROM GRSSITEMUSUARIO
          WHERE CODUSUARIO = :CODUSUARIO
            AND IDCANAL = :IDCANAL", codUsuario, idCanal);
        }

        public int InsertGRSSCanalUsuario(object codUsuario, object urlCanal, object login, object senha, object enviarEmail,
            object tituloCanal, object sincronizarCanal, object favorito) {
            InitServer();

            // The ID is taken before the insert and returned to the caller, who needs it as
            // IDCANAL when storing items.
            int idCanal = AutoInc.GetNewValue("G", 0, "GRSSCANALUSUARIO", 1, "GRSSCANALUSUARIO", "IDCANAL");

            DBS.QueryExec(@"INSERT INTO GRSSCANALUSUARIO (CODUSUARIO, IDCANAL, URLCANAL, LOGIN, SENHA, ENVIAREMAIL, TITULOCANAL, SINCRONIZARCANAL, FAVORITO,
                            RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) VALUES 
                            (:CODUSUARIO, :IDCANAL, :URLCANAL, :LOGIN, :SENHA, :ENVIAREMAIL, :TITULOCANAL, :SINCRONIZARCANAL, :FAVORITO, :RECCREATEDBY, $DATE,
                             :RECMODIFIEDBY, $DATE)",
            codUsuario, idCanal, urlCanal, login, senha, enviarEmail, tituloCanal, sincronizarCanal, favorito, codUsuario, codUsuario);

            return idCanal;
        }

        public void SetGRSSCanalUsuario(object codUsuario, object idCanal, object urlCanal, object login, object senha,
            object enviarEmail, object tituloCanal, object sincronizarCanal, object favorito) {

            InitServer();
            // Replaces every editable column, so the caller must pass the current values for
            // fields it does not mean to change.
            DBS.QueryExec(@"UPDATE GRSSCANALUSUARIO SET URLCANAL =:URLCANAL, LOGIN =:LOGIN, SENHA =:SENHA, ENVIAREMAIL =:ENVIAREMAIL, TITULOCANAL =:TITULOCANAL, 
        SINCRONIZARCANAL =:SINCRONIZARCANAL, FAVORITO = :FAVORITO, RECMODIFIEDBY = :RECMODIFIEDBY, RECMODIFIEDON = $DATE
        WHERE CODUSUARIO = :CODUSUARIO
          AND IDCANAL = :IDCANAL",
            urlCanal, login, senha, enviarEmail, tituloCanal, sincronizarCanal, favorito, codUsuario, codUsuario, idCanal);
        }

        public DataTable GetItemUsuario(object codUsuario) {
            InitServer();
            return DBS.QuerySelect("RSSItemView",
                @"SELECT IDITEM, STATUS, IDCANAL, URL, TITULO, DESCRICAO, DATAPUBLICACAO
          FROM GRSSITEMUSUARIO (NOLOCK)
          WHERE CODUSUARIO = :CODUSUARIO", codUsuario);
        }

        public string GetEmailUsuario(object codUsuario) {
            InitServer();
            return Convert.ToString(DBS.QueryValue("", "SELECT EMAIL FROM GUSUARIO (NOLOCK) WHERE CODUSUARIO = :CODUSUARIO", codUsuario));
        }

        public DataTable GetConfigUsuario(object codUsuario) {
            InitServer();
            return DBS.QuerySelect("GRSSCONFIGUSUARIO",
                @"SELECT TEMPOREFRESH, TEMPOPOPUP, PROXYENDERECO, PROXYPORTA, INICIARAOLOGAR
        FROM GRSSCONFIGUSUARIO (NOLOCK) 
        WHERE CODUSUARIO = :CODUSUARIO", codUsuario);
        }

        /// <summary>
        /// The keys are the names of the two methods whose results they hold. This method does not
        /// call InitServer, because both methods it calls do.
        /// </summary>
        public Dictionary<string, object> GetConfigAndUserMail(object userId) {
            return new Dictionary<string, object> {
                { "GetConfigUsuario", this.GetConfigUsuario(userId) },
                { "GetEmailUsuario", this.GetEmailUsuario(userId) }
            };
        }

        public void SetConfigUsuario(object codUsuario, object refreshTime, object popupTime, object ProxyAddress, object ProxyPort, object iniciarAoLogar) {
            InitServer();
            // Only updates an existing settings row. When the user has none, no row matches and
            // nothing is saved; InsertGRSSConfigUsuario creates the row.
            DBS.QueryExec(@"UPDATE GRSSCONFIGUSUARIO SET TEMPOREFRESH =:TEMPOREFRESH, TEMPOPOPUP =:TEMPOPOPUP, 
        PROXYENDERECO =:PROXYENDERECO, PROXYPORTA =:PROXYPORTA, INICIARAOLOGAR =:INICIARAOLOGAR, RECMODIFIEDBY=:RECMODIFIEDBY, RECMODIFIEDON = $DATE 
        WHERE CODUSUARIO = :CODUSUARIO",
              refreshTime, popupTime, ProxyAddress, ProxyPort, iniciarAoLogar, codUsuario, codUsuario);
        }

        public void InsertGRSSConfigUsuario(object codUsuario, object refreshTime, object popupTime, object ProxyAddress, object ProxyPort, object iniciarAoLogar) {
            InitServer();

            // Inserts without checking for an existing settings row, so callers choose between
            // this method and SetConfigUsuario.
            DBS.QueryExec(@"INSERT INTO GRSSCONFIGUSUARIO (CODUSUARIO, TEMPOREFRESH, TEMPOPOPUP, PROXYENDERECO, PROXYPORTA, INICIARAOLOGAR, 
                            RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) VALUES 
        (:CODUSUARIO, :TEMPOREFRESH, :TEMPOPOPUP, :PROXYENDERECO, :PROXYPORTA, :INICIARAOLOGAR, :RECCREATEDBY, $DATE, :RECMODIFIEDBY, $DATE)",
                codUsuario, refreshTime, popupTime, ProxyAddress, ProxyPort, iniciarAoLogar, codUsuario, codUsuario); 
        }

        public void SendMail(int codColigada, string codUsuario, string sender, string to, string subject, string Body) {
            // The mail server is created through the broker for each call and disposed by the
            // using block when Send returns or throws.
            using (IRMSMailServer mailSvc = SOLRITRABroker.CreateServer<IRMSMailServer>("SOLRITRAMailServer")) {
                mailSvc.Send("G", codColigada, codUsuario, "", sender, to, subject, Body, true);
            }
        }
    }
}
