/*
 * Keeps a user's RSS channels and their items in an `RMSRSSReader` dataset, loaded from a remote
 * data server, and refreshes them by downloading each feed over HTTP. `InitializeRSSReader` loads
 * the user's settings and fills the dataset. `Refresh` then fetches every synchronized channel,
 * records unseen items on the server and in the local tables, and reports progress, new items and
 * channel state through the subscribed delegates. A `SOLRITRATask` timer drives `Refresh` at the
 * configured interval; it must be assigned to `Task` before `InitializeTimer` or `PausaTimer` is
 * called. Channel passwords are kept encrypted on the server and decrypted when loaded into the
 * channel view.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.ServiceModel.Syndication;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using GARMEREL.Lib.Client;
using GARMEREL.Lib.Criptografia;
using GARMEREL.Lib.Schedule;

namespace GARMEREL.Lib.RSSReader
{
    public class RMSRSSReaderClass
    {
        /// <summary>
        /// Key passed to `SOLRITRACriptografia`: it decrypts stored channel passwords in
        /// `fillDataSet` and encrypts them in `AddEditChannel`, so both must use the same value.
        /// </summary>
        private readonly string _adressSecur = "YOUR_ENCRYPTION_KEY";
        private string _codUsuario;
        private int _codColigada;
        private bool _initialized = false;
        private bool _timerInitialized = false;
        /// <summary>
        /// When set through the `sendMail` constructor, `Refresh` e-mails new items for channels
        /// whose ENVIAREMAIL is "T".
        /// </summary>
        private bool _sendMail= false;
        /// <summary>
        /// Passed to `GetSignedChannels` to pick which channels load; like `_sendMail`, it also
        /// turns on e-mailing of new items.
        /// </summary>
        private bool _onlySendMail= false;
        /// <summary>
        /// True while `Refresh` runs, so `ReLoadDataSet` leaves the dataset alone instead of
        /// replacing it mid-refresh.
        /// </summary>
        private bool _locked= false;
        private string _proxyAddress;
        private int _proxyPort = 0;
        private int _popupTime = 3;
        /// <summary>
        /// Held in milliseconds, while `RefreshTime` reads and writes minutes. The default 60000 is
        /// 1 minute.
        /// </summary>
        private int _refreshTime = 60000;

        /// <summary>
        /// Stored as "T" or "F", the same form the server config columns use. `StartAtLogin`
        /// converts it to a bool.
        /// </summary>
        private string _startAtLogin= "F";
        private string _mailTo;
        private IRMSRSSReaderData _server;
        
        private RMSRSSReader dsRSSReader;
        /// <summary>
        /// Collects only the items added during the current `Refresh`. It has the item view's
        /// schema and is cleared at the start of each refresh.
        /// </summary>
        private DataTable tbNewItens;
        public SOLRITRATask Task;

        
        public string MailTo
        {
            get { return _mailTo; }
            set { _mailTo = value; }
        }

        public int PopupTime
        {
            set
            {
                _popupTime = value;
            }
            get
            {
                return _popupTime;
            }
        }
        /// <summary>
        /// Exposed in minutes: setting 5 stores 300000 ms, and reading gives back 300000 / 60000 =
        /// 5.
        /// </summary>
        private int RefreshTime
        {
            set
            {
                _refreshTime = value * 60000;
                // If the timer already exists, it is stopped, given the new interval and returned
                // to its previous enabled state, so a paused timer stays paused.
                if (Task != null)
                {
                    bool b = Task.Enabled;
                    Task.Stop();
                    Task.Interval = _refreshTime;
                    Task.Enabled = b;
                }
            }
            get
            {
                return _refreshTime / 60000;
            }
        }

        public bool StartAtLogin
        {
            get { return _startAtLogin == "T"; }
            set { _startAtLogin = value ? "T" : "F";  }
        }

        public bool GetStatusTimer()
        {
            return Task != null && Task.Enabled;
        }

        /// <summary>
        /// Each read creates a new server proxy through `SOLRITRABroker`, so two uses of `server`
        /// in one method create two proxies.
        /// </summary>
        private IRMSRSSReaderData server
        {
            get
            {
                _server = SOLRITRABroker.CreateServer<IRMSRSSReaderData>("RMSRSSReaderData");
                return _server;
            }
        }

        /// <summary>
        /// Takes the user and coligada from the current session context. Channels are not limited
        /// to mail-only ones.
        /// </summary>
        public RMSRSSReaderClass() :
            this(SOLRITRASession.Context.CodUsuario, SOLRITRASession.Context.CodColigada, false)
        {
        }

        public RMSRSSReaderClass(bool sendMail) : this()
        {
            _sendMail = sendMail;
        }
        public RMSRSSReaderClass(string CodUsuario, int CodColigada, bool onlySendMail)
        {
            _codUsuario = CodUsuario;
            _codColigada = CodColigada;
            _onlySendMail = onlySendMail;
        }

        public void SetOnNewMessageEvent(OnNewMessagesDelegate OnNewMessageMethod)
        {
            if (OnNewMessageMethod != null)
                onNewMessages += OnNewMessageMethod;
        }

        public void SetUpdateProgressEvent(UpdateProgressDelegate UpdateProgressMethod)
        {
            if (UpdateProgressMethod != null)
                updateProgress += UpdateProgressMethod;
        }
        public void SetUpdateTableCanalEvent(UpdateTableCanalDelegate UpdateTableCanalMethod)
        {
            if (UpdateTableCanalMethod != null)
                updateTableCanal += UpdateTableCanalMethod;
        }
        /// <summary>
        /// Invokes the paused-status event right after subscribing, so the new handler (and any
        /// earlier ones) get the current timer state at once.
        /// </summary>
        public void SetUpdatePausedUnpausedEvent(UpdatePausedStatusDelegate UpdatePausedUnpausedMethod)
        {
            if (UpdatePausedUnpausedMethod != null)
            {
                updatePausedStatus += UpdatePausedUnpausedMethod;
                updatePausedStatus(Task != null && Task.Enabled);
            }
        }
        public void SetUpdateTableItemEvent(UpdateTableItemDelegate UpdateTableItemMethod)
        {
            if (UpdateTableItemMethod != null)
                updateTableItem += UpdateTableItemMethod;
        }

        public void UnSetUpdateTableItemEvent(UpdateTableItemDelegate UpdateTableItemMethod)
        {
            if (UpdateTableItemMethod != null)
                updateTableItem -= UpdateTableItemMethod;
        }
        private event OnNewMessagesDelegate onNewMessages;
        private event UpdateProgressDelegate updateProgress;
        private event UpdateTableCanalDelegate updateTableCanal;
        private event UpdatePausedStatusDelegate updatePausedStatus;
        private event UpdateTableItemDelegate updateTableItem;

        /// <summary>
        /// Skipped while `Refresh` holds `_locked`. Otherwise it builds a fresh dataset and reloads
        /// channels and items from the server.
        /// </summary>
        public void ReLoadDataSet()
        {
            if (!_locked)
            {
                dsRSSReader = new RMSRSSReader();
                fillDataSet();
            }
        }

        public void InvokeUpdateTableCanalView()
        {
            if (updateTableCanal != null)
                updateTableCanal(dsRSSReader.Tables["RSSCanalView"]);
        }

        public void InvokeUpdateTableItemView()
        {
            if (updateTableItem != null)
                updateTableItem(dsRSSReader.Tables["RSSItemView"]);
        }
        /// <summary>
        /// Rebuilds `tbNewItens` from the item view and fills the channel and item views from the
        /// server. It expects `dsRSSReader` to be a fresh dataset, because channel rows are added
        /// without checking whether they already exist.
        /// </summary>
        private void fillDataSet()
        {
            tbNewItens = new DataTable();
            tbNewItens.Merge(dsRSSReader.Tables["RSSItemView"]);

            DataTable dtCanal = server.GetSignedChannels(_codUsuario,_onlySendMail);
            // Constraints are turned off before merging the server's items and adding channel
            // rows, so rows that break the dataset's constraints do not throw here.
            dsRSSReader.EnforceConstraints = false;

            dsRSSReader.Tables["RSSItemView"].Merge(server.GetItemUsuario(_codUsuario));
            foreach (DataRow drCanal in dtCanal.Rows)
            {
                DataRow dr = dsRSSReader.Tables["RSSCanalView"].NewRow();
                dr["IDCANAL"] = drCanal["IDCANAL"];
                dr["SIGNURL"] = drCanal["URLCANAL"];
                dr["LOGIN"] = drCanal["LOGIN"];
                
                string password= Convert.ToString(drCanal["SENHA"]);    
                
                // Only non-empty passwords are decrypted. An empty one leaves SENHA at the new
                // row's default.
                if (!string.IsNullOrEmpty(password))
                {
                    SOLRITRACriptografia encript = new SOLRITRACriptografia();
                    dr["SENHA"] = encript.Decrypt(password, _adressSecur);
                }
                    
                dr["ENVIAREMAIL"] = drCanal["ENVIAREMAIL"];
                dr["TITULOCANAL"] = drCanal["TITULOCANAL"];
                // TITULO starts as the user's channel title. `Refresh` later replaces it with the
                // feed's own title when TITULOCANAL is empty.
                dr["TITULO"] = drCanal["TITULOCANAL"];
                // Every channel starts with no error, so the first failed fetch counts as a state
                // change in `Refresh`.
                dr["ERROR"] = false;
                dr["SINCRONIZARCANAL"] = drCanal["SINCRONIZARCANAL"];
                dr["FAVORITO"] = drCanal["FAVORITO"];
                dsRSSReader.Tables["RSSCanalView"].Rows.Add(dr);
            }
        }

        /// <summary>
        /// Needs `fillDataSet` to have run first, since it clears `tbNewItens`; `InitializeTimer`
        /// ensures this. Any exception is written to the trace and not rethrown.
        /// </summary>
        public void Refresh()
        {
            _locked= true;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                SyndicationFeed rssData;

                bool getnewchannel = false;
                // Only this run's new rows remain for the notifications and e-mails below.
                tbNewItens.Clear();

                int channelCount = dsRSSReader.Tables["RSSCanalView"].Rows.Count;
                int progressCont = 0;
                foreach(DataRow dr in dsRSSReader.Tables["RSSCanalView"].Rows)
                {
                    // Reports (total, current) for every channel, skipped ones included. With 4
                    // channels it reports 4/1, 4/2, 4/3 and 4/4.
                    if (updateProgress!=null)
                       updateProgress(channelCount, ++progressCont);
                    // Channels with SINCRONIZARCANAL "F" are counted but never fetched.
                    if (Equals(dr["SINCRONIZARCANAL"], "F"))
                    {
                        continue;
                    }
                    // An exception from the fetch and a null feed are handled the same way: the
                    // channel is marked with ERROR and skipped.
                    try
                    {
                        try
                        {
                            rssData = GetRSSData(dr["SIGNURL"].ToString(), Convert.ToString(dr["LOGIN"]), Convert.ToString(dr["SENHA"]));
                        }
                        catch
                        {
                            throw new ApplicationException();
                        }
                        if (rssData == null)
                            throw new ApplicationException();
                    }
                    catch
                    {
                        // `getnewchannel` is set only when ERROR changes from false to true, so a
                        // channel that keeps failing does not refresh the channel view on every
                        // run.
                        if (!Convert.ToBoolean(dr["ERROR"]))
                            getnewchannel = true;
                        dr["ERROR"]= true;
                        continue;
                    }

                    //Título canal
                    string tituloCanal = Convert.ToString(dr["TITULOCANAL"]);
                    // A title the user entered takes precedence over the title the feed reports.
                    if (!string.IsNullOrEmpty(tituloCanal))
                        dr["TITULO"] = tituloCanal;
                    else
                        dr["TITULO"] = rssData.Title.Text;
                    if (rssData.Links.Count > 0)
                        dr["URLCANAL"] = rssData.Links[0].Uri.OriginalString;

                    if (rssData.Description != null)
                        dr["DESCRICAO"] = rssData.Description.Text;

                    if (rssData.ImageUrl != null && !string.IsNullOrEmpty(rssData.ImageUrl.OriginalString))
                    {
                        dr["IMAGEMURL"] = rssData.ImageUrl.OriginalString;
                        dr["IMAGEMLINK"] = rssData.ImageUrl.OriginalString;
                    }


                    // A channel that failed before and now loads has its error cleared. That also
                    // counts as a change for the channel view.
                    if (Convert.ToBoolean(dr["ERROR"]))
                    {
                        getnewchannel = true;
                        dr["ERROR"] = false;
                    }
                    fillItens(rssData, Convert.ToInt32(dr["IDCANAL"]));
                }

                // Subscribers are notified and e-mails are sent only when this refresh added at
                // least one new item.
                if (tbNewItens.Rows.Count > 0)
                {
                    if (onNewMessages != null)
                        onNewMessages(tbNewItens, dsRSSReader.Tables["RSSCanalView"]);

                    if (updateTableItem != null)
                        updateTableItem(GetTableRSSItemView());

                    if (_onlySendMail || _sendMail)
                    {
                        foreach (DataRow dr in dsRSSReader.Tables["RSSCanalView"].Rows)
                        {
                            if (Equals(dr["ENVIAREMAIL"],"T"))
                            {
                                // Selects the new items of this channel by IDCANAL, and each one
                                // is mailed as its own page with the channel header.
                                DataRow[] drAdd = tbNewItens.Select(string.Format("IDCANAL = {0}", dr["IDCANAL"]));
                                foreach (DataRow i in drAdd)
                                    SendEmail(GetPageItem(i,dr));
                            }
                        }
                    }
                }

                // (0, 0) marks the end of the run for progress subscribers.
                if (updateProgress != null)
                    updateProgress(0, 0);

                // The channel table is pushed only when some channel's ERROR state changed during
                // this run.
                if (getnewchannel)
                    if (updateTableCanal != null)
                        updateTableCanal(dsRSSReader.Tables["RSSCanalView"]);
            }
            catch (Exception exc)
            {
                Trace.WriteLine("Erro ao executar leitor RSS." + "\r\n" + "Erro:" + exc.Message);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                _locked = false;
            }
            // Unlike the statement in `finally`, this one is not reached when an exception escapes
            // the `catch` block.
            _locked = false;
        }
        /// <summary>
        /// Adds each feed item not yet known locally, keyed by its link. Each one is registered on
        /// the server and copied into both the item view and `tbNewItens`.
        /// </summary>
        private void fillItens(SyndicationFeed feed, int IDCanal)
        {
            foreach (SyndicationItem si in feed.Items)
            {
                SyndicationItem item = si;
                string link = string.Empty;
                // The preferred link is the first one whose title equals the item's title.
                // Otherwise the last link is used, and items with no links at all are skipped.
                foreach (SyndicationLink sl in item.Links)
                    if (sl.Title == item.Title.Text)
                    {
                        link = sl.Uri.OriginalString;
                        break;
                    }
                if (string.IsNullOrEmpty(link) && item.Links.Count == 0)
                    continue;
                if (string.IsNullOrEmpty(link))
                    link = item.Links[item.Links.Count - 1].Uri.OriginalString;
                DateTime dt = item.PublishDate.LocalDateTime;

                // The item table is looked up by its primary key using the link, so an item
                // already stored under the same URL is not inserted again.
                DataRow drItem = dsRSSReader.Tables["RSSItemView"].Rows.Find(link);
                if(drItem == null)
                {
                    // New items are stored with status 1, while `SetStatusAsRead` and
                    // `SetStatusAsDeleted` pass 3 and 4.
                    int status = 1;
                    string t = item.Title.Text;
                    string d = item.Title.Text;
                    // The description comes from text content first, then from the summary. If
                    // both are missing it stays equal to the title.
                    TextSyndicationContent descricao = item.Content as TextSyndicationContent;
                    if (descricao == null)
                        descricao = item.Summary;
                    if (descricao != null)
                    {
                        d = descricao.Text;
                    }
                    // Values are cut to fixed lengths before they are sent: title 100, description
                    // 500, link 500. A 130-character title keeps its first 100 characters.
                    if (t.Length > 100)
                        t = t.Substring(0, 100);
                    if (d.Length > 500)
                        d = d.Substring(0, 500);
                    if (link.Length > 500)
                        link = link.Substring(0, 500);
                    int id;
                    id = server.InsertGRSSItemUsuario(_codUsuario, status, IDCanal, link, t, d, dt);
                    // A returned id of 0 means the item is not added locally, so it will be
                    // offered again on the next refresh.
                    if (id != 0)
                    {
                        drItem = dsRSSReader.Tables["RSSItemView"].NewRow();
                        drItem["TITULO"] = t;
                        drItem["DESCRICAO"] = d;
                        drItem["DATAPUBLICACAO"] = dt;
                        drItem["IDCANAL"] = IDCanal;
                        drItem["URL"] = link;
                        drItem["STATUS"] = status;
                        drItem["IDITEM"] = id;
                        dsRSSReader.Tables["RSSItemView"].Rows.Add(drItem);
                        tbNewItens.ImportRow(drItem);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one line per channel that has new items, in the form "Title (count)". For
        /// example, 3 new items in channel "News" give "News (3)\n". Channels with no new items add
        /// nothing.
        /// </summary>
        public string MountNotifyMessage(DataTable tbNewItens, DataTable tbChannel)
        {
            string result=string.Empty;
            foreach (DataRow drCanal in tbChannel.Rows)
            {
                DataRow[] drAdds = tbNewItens.Select(string.Format("IDCANAL = {0}", drCanal["IDCANAL"]));
                if(drAdds.Length ==0) continue;
                result += string.Format("{0} ({1})\n", drCanal["TITULO"], drAdds.Length);
            }
            return result;
        }

        /// <summary>
        /// Builds the HTML header for one channel: an optional image, then the channel title linked
        /// to its URL. The wait cursor is shown while it runs.
        /// </summary>
        private string mountPageChannel(DataRow drCanal)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                string result = "";
                // The image tag is written only when IMAGEMLINK is non-empty.
                if (!string.IsNullOrEmpty(drCanal["IMAGEMLINK"].ToString()))
                    result += string.Format("<img align='right' border='0' " +
                                            "src='{0}' " +
                                            "style='font-family: Verdana' title='{1}' /></a>",
                                            drCanal["IMAGEMLINK"], drCanal["IMAGEMTITULO"]);
                result += string.Format("<a href='{0}' TARGET='_BLANK'>", drCanal["URLCANAL"]);
                result += string.Format("<strong><span style='font-size: 14pt; font-family: Verdana'>{0}</span></strong></a><br /><br />", drCanal["TITULO"]);
                return result;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Renders one item as HTML: title, description, then a link labelled with the publish
        /// date.
        /// </summary>
        private string mountPageItens(DataRow drItem)
        {
            return string.Format(@"
        <span style='font-family: Verdana'><strong>{0} <br /><br /> </strong></span>
        <span style='font-family: Verdana'>{1} <br /> </span> <br />
        <a href='{2}' TARGET='_BLANK'><span style='font-size: 8pt; font-family: Verdana'>Abrir link - {3}</span></a>
        <br /><br />", drItem["TITULO"], drItem["DESCRICAO"],
            drItem["url"], drItem["DATAPUBLICACAO"]);
        }

        /// <summary>
        /// Finds the item's channel by its key in the channel view. Returns an empty string when
        /// the channel is not there.
        /// </summary>
        public string GetPageItem(DataRow drItem)
        {
            DataRow drCanal = GetTableRSSCanalView().Rows.Find(drItem["IDCanal"]);
            if (drCanal != null)
                return GetPageItem(drItem,drCanal);
            return string.Empty;
        }

        public string GetPageItem(DataRow drItem, DataRow drCanal)
        {
            return string.Format("{0} {1}", mountPageChannel(drCanal), mountPageItens(drItem));
        }

        /// <summary>
        /// Loads the user's e-mail and settings from the server. When the user has no settings row
        /// yet, it saves the current values (1 minute, 3 seconds popup by default, no proxy, "F")
        /// as a new row.
        /// </summary>
        public void UpdateUserConfig()
        {
            
            
            var result = server.GetConfigAndUserMail(_codUsuario);
            
            _mailTo = (string)result["GetEmailUsuario"];
            DataTable tbConfig = (DataTable)result["GetConfigUsuario"];

            if (tbConfig.Rows.Count == 0)
                 server.InsertGRSSConfigUsuario( _codUsuario, RefreshTime, PopupTime, string.Empty, 0, "F");
            else
            {
                // Goes through the `RefreshTime` setter, so a timer that already exists gets the
                // new interval straight away.
                RefreshTime = Convert.ToInt32(tbConfig.Rows[0]["TEMPOREFRESH"]);
                PopupTime = Convert.ToInt32(tbConfig.Rows[0]["TEMPOPOPUP"]);
                _proxyAddress = Convert.ToString(tbConfig.Rows[0]["PROXYENDERECO"]);  
                _proxyPort = Convert.ToInt32(tbConfig.Rows[0]["PROXYPORTA"]);
                _startAtLogin = Convert.ToString(tbConfig.Rows[0]["INICIARAOLOGAR"]);  
            }
        }

        /// <summary>
        /// Applies the settings from the row locally and saves them to the server only when at
        /// least one value differed from the current one.
        /// </summary>
        public void SetConfigUsuario(DataRow dtUserConfig)
        {
            bool isAletereted = false;
            // The refresh time is compared in minutes, the same unit used in the config row.
            if (RefreshTime != Convert.ToInt32(dtUserConfig["TEMPOREFRESH"]) ||
                PopupTime != Convert.ToInt32(dtUserConfig["TEMPOPOPUP"]) ||
                _proxyAddress != Convert.ToString(dtUserConfig["PROXYENDERECO"]) ||
                _proxyPort != Convert.ToInt32(dtUserConfig["PROXYPORTA"]) ||
                _startAtLogin != Convert.ToString(dtUserConfig["INICIARAOLOGAR"]))
                isAletereted = true;

            RefreshTime = Convert.ToInt32(dtUserConfig["TEMPOREFRESH"]);
            PopupTime = Convert.ToInt32(dtUserConfig["TEMPOPOPUP"]);
            _proxyAddress = Convert.ToString(dtUserConfig["PROXYENDERECO"]);
            _proxyPort = Convert.ToInt32(dtUserConfig["PROXYPORTA"]);
            _startAtLogin = Convert.ToString(dtUserConfig["INICIARAOLOGAR"]);
            
            if (isAletereted)
                    server.SetConfigUsuario(_codUsuario, RefreshTime, PopupTime, _proxyAddress, _proxyPort, _startAtLogin);
        }

        /// <summary>
        /// The flag is set before loading, so later calls return true without loading the settings
        /// or the dataset again.
        /// </summary>
        public bool InitializeRSSReader()
        {
            if (_initialized)
                return true;
            
            _initialized = true;
            
            UpdateUserConfig();
            dsRSSReader = new RMSRSSReader();
            fillDataSet();
            
            return true;
            
        }

        /// <summary>
        /// Requires `Task` to be assigned. `Refresh` is attached to the timer only on the first
        /// call, so calling this again does not add a second handler. Each call restarts the timer
        /// and runs one refresh at once.
        /// </summary>
        public void InitializeTimer()
        {
            InitializeRSSReader();
            if (!_timerInitialized)
                Task.Exec += Refresh;
            _timerInitialized = true;
            Task.Interval = _refreshTime;
            Task.Start();

            if (updatePausedStatus!=null)
                updatePausedStatus(Task.Enabled);
            Refresh();
        }

        public void SetStatusAsRead(DataRow dr)
        {
            SetStatus(dr, 3);
        }

        public void SetStatusAsDeleted(DataRow dr)
        {
            SetStatus(dr, 4);
        }

        /// <summary>
        /// Saves the status on the server first, then updates the local row and republishes the
        /// item view.
        /// </summary>
        public void SetStatus(DataRow dr, int status)
        {
            int iDItem = Convert.ToInt32(dr["IDITEM"]);
            server.SetStatus(_codUsuario, iDItem, status);
            dr["STATUS"] = status;
            if (updateTableItem != null)
                updateTableItem(GetTableRSSItemView());
        }

        /// <summary>
        /// Downloads and parses a feed within a 5000 ms timeout. Network errors are not caught
        /// here, a format that is neither Atom 1.0 nor RSS 2.0 gives null, and a parse failure
        /// shows a warning and returns null.
        /// </summary>
        public SyndicationFeed GetRSSData(string url, string login, string senha)
        {
            WebRequest wreq = WebRequest.Create(url);
            wreq.Timeout = 5000;

            if (!string.IsNullOrEmpty(_proxyAddress))
            {
                // The proxy uses the current Windows network credentials.
                wreq.Proxy = new WebProxy(_proxyAddress, _proxyPort);
                wreq.Proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
            }

            if (!string.IsNullOrEmpty(Convert.ToString(login)))
            {
                // Basic authentication sends UTF-8 "login:password" in Base64. For example, login
                // "a" and password "b" give "a:b" and the header "Basic YTpi".
                string sPair = string.Format("{0}:{1}", login, senha);
                byte[] data = new byte[sPair.Length];
                data = Encoding.UTF8.GetBytes(sPair);
                wreq.Headers["AUTHORIZATION"] = string.Format("Basic {0}", Convert.ToBase64String(data));
            }
            
            SyndicationFeed feed = null;

            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreWhitespace = true;
            settings.CheckCharacters = true;
            settings.CloseInput = true;
            settings.IgnoreComments = true;
            settings.IgnoreProcessingInstructions = true;
            // DTDs, comments and processing instructions are refused or skipped when the feed XML
            // is read.
            settings.DtdProcessing = DtdProcessing.Prohibit;

            Stream feedsource = wreq.GetResponse().GetResponseStream();

            if (feedsource != null)
            {
                using (XmlReader reader = XmlReader.Create(feedsource, settings))
                {
                    SyndicationFeedFormatter formatter = null;
                    var formatter1 = new Atom10FeedFormatter();
                    var formatter2 = new Rss20FeedFormatter();
                    // Moves to the root element, because `CanRead` checks the element the reader
                    // is positioned on.
                    if (reader.ReadState == ReadState.Initial)
                    {
                        reader.MoveToContent();
                    }
                    if (formatter1.CanRead(reader))
                    {
                        formatter = formatter1;
                    }
                    // The RSS 2.0 check runs after the Atom check, so if both accepted the root,
                    // RSS 2.0 would be used.
                    if (formatter2.CanRead(reader))
                    {
                        formatter = formatter2;
                    }

                    if (formatter == null)
                    {
                        return null;
                    }
                    try
                    {
                        formatter.ReadFrom(reader);
                        feed = formatter.Feed;
                    }
                    catch
                    {
                        SOLRITRAMessage.ShowWarning("Não foi possível importar o canal RSS da url " + url);
                    }
                }
            }
            return feed;
        }

        /// <summary>
        /// Returns true if the feed can be downloaded and parsed. Any exception is rethrown as
        /// `SOLRITRAApplicationException` with the inner exception text appended.
        /// </summary>
        public bool ValidateChannel(string urlCanal, string login, string senha, out string tituloCanal)
        {
            tituloCanal = string.Empty;
            try
            {
                SyndicationFeed feed = GetRSSData(urlCanal, login, senha);
                if (feed != null)
                    return true;
                return false;
            }
            catch (Exception e)
            {
                throw new SOLRITRAApplicationException(e.Message + "\n" + e.InnerException);
            }
        }

        /// <summary>
        /// An id of 0 adds a new channel and any other id edits that channel. It returns 0 when a
        /// new URL is already registered for the user or the feed cannot be read. Otherwise it
        /// saves the channel, reloads the dataset, notifies subscribers and refreshes.
        /// </summary>
        public int AddEditChannel(int idCanal, string urlCanal, string login, string senha,
            string enviarEmail, string tituloCanal, string sincronizarCanal,string favorito)
        {
            if (idCanal == 0)
                if (server.CheckRegisteredChannel(_codUsuario, urlCanal))
                    return 0;
            string titleCanal;
            if (!ValidateChannel(urlCanal, login, senha, out titleCanal))
                return 0;

            // The password is encrypted before it is sent, to match the decryption in
            // `fillDataSet`.
            if (!string.IsNullOrEmpty(senha))
            {
                SOLRITRACriptografia encript = new SOLRITRACriptografia();
                senha = encript.Encripty(senha, _adressSecur);
            }

            if (string.IsNullOrEmpty(tituloCanal))
                tituloCanal = titleCanal;

            if (idCanal == 0)
                idCanal = server.InsertGRSSCanalUsuario(_codUsuario, urlCanal, login, senha, enviarEmail, tituloCanal,sincronizarCanal, favorito);
            else
                server.SetGRSSCanalUsuario(_codUsuario, idCanal, urlCanal, login, senha, enviarEmail, tituloCanal,
                    sincronizarCanal,favorito);

            // Replaces the dataset even during a refresh, unlike `ReLoadDataSet`, which checks
            // `_locked`.
            dsRSSReader = new RMSRSSReader();
            fillDataSet();
            if (updateTableCanal != null)
                updateTableCanal(dsRSSReader.Tables["RSSCanalView"]);
            Refresh();

            return idCanal;
        }

        /// <summary>
        /// Removes the channel on the server, then drops its items and its row from the local
        /// tables.
        /// </summary>
        public void DeleteChannel(object idCanal)
        {
            server.DeleteChannel(_codUsuario, idCanal);

            DataTable drItem = dsRSSReader.Tables["RSSItemView"];
            // Runs from the end of the table to the start, because deleting an added row removes
            // it from the collection and would shift the indexes of rows not yet checked.
            for (int i = drItem.Rows.Count - 1; i != -1; i--)
            {
                DataRow dr = drItem.Rows[i];
                if (dr["IDCanal"].Equals(idCanal))
                    dr.Delete();
            }

            DataRow drCanal = dsRSSReader.Tables["RSSCanalView"].Rows.Find(idCanal);
            if (drCanal != null)
                drCanal.Delete();

            // Commits the deletions, so rows marked as deleted are removed from the tables before
            // the channel view is pushed.
            dsRSSReader.AcceptChanges();

            if (updateTableCanal != null)
                updateTableCanal(GetTableRSSCanalView());
        }
        
        /// <summary>
        /// Sends one message to the user's address using a remote mail object that is disposed
        /// after the send.
        /// </summary>
        private void SendEmail(string mensagem)
        {
            using (IRMSMailServer srvEmail = SOLRITRABroker.CreateRemoteObject<IRMSMailServer>("SOLRITRAMailServer"))
            {
                srvEmail.Send("G", _codColigada, _codUsuario, SOLRITRAUtils.GetMailSender(), _mailTo, Properties.Resources.SLibRSSTituloEmail, mensagem, true);
            }
        }

        /// <summary>
        /// The first call creates the timer and starts it. Later calls switch it between running
        /// and paused. Returns the resulting running state.
        /// </summary>
        public bool PausaTimer()
        {
            InitializeRSSReader();
            if (!_timerInitialized)
                InitializeTimer();
            else
            {
                Task.Enabled = !Task.Enabled;
            }

            if (updatePausedStatus!=null)
                updatePausedStatus(Task.Enabled);
            return Task.Enabled;
        }

        public void UpdateTableItemView(){
            dsRSSReader= new RMSRSSReader();
            fillDataSet();
        }

        public void GetProxyInfo(out string proxy, out int port)
        {
            proxy = _proxyAddress;
            port = _proxyPort;
        }

        public DataTable GetTableRSSItemView()
        {
            InitializeRSSReader();
            return dsRSSReader.Tables["RSSItemView"];
        }

        public DataTable GetTableRSSCanalView()
        {
            InitializeRSSReader();
            return dsRSSReader.Tables["RSSCanalView"];
        }

        /// <summary>
        /// Stops the timer if there is one, then reports false to the paused-status subscribers.
        /// </summary>
        public void TurnOFF()
        {
            if(Task!=null)
                Task.Stop();
            if (updatePausedStatus!=null)
                updatePausedStatus(Task!=null && Task.Enabled);
        }

        /// <summary>
        /// Throws unless the dataset is loaded and the RSS-check system parameter exists and is
        /// true. It returns a new row holding the current settings that is not added to the config
        /// table, with the refresh time in minutes.
        /// </summary>
        public DataRow GetUserConfig()
        {
            var solritraSystemParameter = SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.HabilitarVerificacaoRSS);
            if (!(dsRSSReader != null && solritraSystemParameter != null) || !solritraSystemParameter.Value)
                SOLRITRAException.Throw(Properties.Resources.SLibErroHabilitarVerificacaoRSSDesativada);
            
            DataRow drConfigUsuario = dsRSSReader.Tables["GRSSCONFIGUSUARIO"].NewRow();

            drConfigUsuario["TEMPOREFRESH"] = RefreshTime;
            drConfigUsuario["TEMPOPOPUP"] = PopupTime;
            drConfigUsuario["PROXYENDERECO"] = _proxyAddress;
            drConfigUsuario["PROXYPORTA"] = _proxyPort;
            drConfigUsuario["INICIARAOLOGAR"] = _startAtLogin;
            return drConfigUsuario;
        }

    }
}
