/*
 * Attaches the current principal to every outgoing WCF request as a message header and times each
 * call. When logging is on, it writes a semicolon-separated line per reply to a per-process log
 * file and hands a WcfClientLogItem to registered subscribers. BeforeSendRequest packs the start
 * ticks, current operation, server address and a length into an object array. WCF returns that
 * array as correlation state to AfterReceiveReply, which unpacks it by position. For gateway
 * calls, the parameter inspector captures the real service and method in a static FIFO queue, and
 * LogMessage dequeues them when the reply arrives. CorporePrincipal keeps its data properties as
 * claims and travels in the header along with two small data contract types.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Security.Claims;
using System.Security.Principal;
using GARMEREL.Lib.Client;
using GARMEREL.Lib.ConfigOptions;
using GARMEREL.Lib.Log;
using GARMEREL.Lib.Properties;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Registered on a client endpoint through ApplyClientBehavior, one instance acts as the
    /// message inspector for the endpoint and as parameter inspector for each of its operations.
    /// The logging flag, session id, ignore list, directory flag and reliable queue are static and
    /// shared by all instances; only the subscriber list belongs to the instance.
    /// </summary>
    public class ClientMsgInspector : IClientMessageInspector, IEndpointBehavior, IParameterInspector
    {
        /// <summary>
        /// Cached value of the LOGWCFCALLS setting; null until LogWCFCalls first reads it, after
        /// which the setting is not read again for the life of the process.
        /// </summary>
        private static bool? _logWCFCalls;
        /// <summary>
        /// Log file name stem, set once in the static constructor from the process start time and
        /// process id, so all inspectors in a process append to the same file.
        /// </summary>
        private static readonly string CurrentSessionId;
        /// <summary>
        /// Set after the first Directory.CreateDirectory call so later log writes skip it.
        /// </summary>
        private static bool DirectoryChecked;
        /// <summary>
        /// Entries have the form "Interface:Method", matching the key that FilterWcfMessages
        /// builds.
        /// </summary>
        private static List<string> IgnoreList;
        /// <summary>
        /// Subscriber callbacks keyed by the string SetCallBackLog returns; a ConcurrentDictionary
        /// lets subscribers be added or removed while AfterReceiveReply enumerates it.
        /// </summary>
        protected ConcurrentDictionary<string, Action<WcfClientLogItem>> SubscriberLogList
            = new ConcurrentDictionary<string, Action<WcfClientLogItem>>();
        public ClientMsgInspector()
        {

        }

        //Guarda as informações de chamadas reliable para que possam ser armazenadas posteriormente no log
        private static Queue _reliableQueue = new Queue();

        /// <summary>
        /// Snapshot of a gateway InvokeMethod call taken in BeforeCall; LogMessage uses its Service
        /// and Operation in place of the gateway's own action names and marks the log item as
        /// Reliable.
        /// </summary>
        private struct ReliableCall
        {
            public string Service;
            public string Operation;
            public DateTime DateTime;

            public ReliableCall(string service, string operation)
            {
                Service = service;
                Operation = operation;
                DateTime = DateTime.Now;
            }
        }

        /// <summary>
        /// The returned object[] {start ticks, operation, serverAddress, length} is what WCF passes
        /// back as correlationState to AfterReceiveReply, which reads it by index and unboxes
        /// element 0 as long and element 3 as int, so the order and element types here must stay in
        /// step with that method and with GetHostAddress.
        /// </summary>
        public object BeforeSendRequest(ref System.ServiceModel.Channels.Message request, IClientChannel channel)
        {
            if (SOLRITRAContextManager.Principal != null)
            {
                // Company and branch codes are copied into the principal only when the session
                // context exists and neither code is -1; for example a context with CodFilial -1
                // leaves both principal values unchanged.
                if (SOLRITRASession.Context != null && SOLRITRASession.Context.CodColigada != -1 && SOLRITRASession.Context.CodFilial != -1)
                {
                    SOLRITRAContextManager.Principal.CodColigada = SOLRITRASession.Context.CodColigada;
                    SOLRITRAContextManager.Principal.CodFilial = SOLRITRASession.Context.CodFilial;
                }
            }
            // Serializador do tipo declarado: antes do login o principal é null, e o WCF do Mono não cria o cabeçalho de um valor null sem ele
            MessageHeader h = MessageHeader.CreateHeader("CorporePrincipal", "http://www.valrelin.com/", SOLRITRAContextManager.Principal,
                new System.Runtime.Serialization.DataContractSerializer(typeof(CorporePrincipal)));
            // The header is added even when the principal is null, so every request carries it.
            request.Headers.Add(h);

            // If logging is enabled, compute the server address and length here and pass them along in the correlation state
            string operation = SOLRITRABroker.CurrentOperation;
            // Ticks are taken whether or not logging is on, but the duration is only computed in
            // AfterReceiveReply when LogWCFCalls is true.
            long start = DateTime.Now.Ticks;
            string serverAddress = string.Empty;
            EndpointAddress to = channel.RemoteAddress;
            // With logging off serverAddress stays empty, so a fault reply then gets an empty
            // "#hostAddress" property from GetHostAddress.
            if (LogWCFCalls)
            {
                // Host and port only, e.g. a remote URI on host srv01 and port 8051 gives
                // "srv01:8051".
                serverAddress = string.Format("{0}:{1}", to.Uri.Host, to.Uri.Port);
            }

            int length = LogWCFCalls ? GetMessageSize(ref request) : 0;
            // The heartbeat notifier is optional; when set, each outgoing request adds an
            // information entry naming the remote address.
            if (SOLRITRABroker.notificationHeartBeat != null) SOLRITRABroker.notificationHeartBeat.AddInformation(String.Format(Resources.sCommunicationRequest, to));
            return new object[] { start, operation, serverAddress, length };
        }

        /// <summary>
        /// Read lazily on first access and cached in _logWCFCalls, with false passed as the default
        /// to the settings lookup.
        /// </summary>
        public static bool LogWCFCalls
        {
            get
            {
                if (!_logWCFCalls.HasValue)
                    _logWCFCalls = Settings.Default.GetValue<bool>(RMSCONFIGOPTIONSENUM.LOGWCFCALLS, false);

                return _logWCFCalls.Value;
            }
        }

        /// <summary>
        /// Fault replies get an error entry and a "#hostAddress" property. When logging is on, the
        /// correlation state is unpacked, the elapsed time computed and the resulting log item
        /// handed to each subscriber. The heartbeat counters are checked last, on every reply.
        /// </summary>
        public void AfterReceiveReply(ref System.ServiceModel.Channels.Message reply, object correlationState)
        {

            if (reply.IsFault)
            {

                if (SOLRITRABroker.notificationHeartBeat != null) SOLRITRABroker.notificationHeartBeat.AddError(String.Format(Resources.sCommunicationError, reply?.Headers?.Action));

                // Add the host address to the message properties
                string mes = GetHostAddress(correlationState);

                // Setting through the indexer when the key exists avoids the exception Add would
                // throw for a duplicate key.
                if (!reply.Properties.ContainsKey("#hostAddress"))
                    reply.Properties.Add("#hostAddress", mes);
                else
                    reply.Properties["#hostAddress"] = mes;
            }

            if (LogWCFCalls)
            {
                // These casts assume the four-element array built by BeforeSendRequest.
                long start = (long)((object[])correlationState)[0];
                string operation = (string)((object[])correlationState)[1];
                string server = (string)((object[])correlationState)[2];
                int length = (int)((object[])correlationState)[3];
                // The tick difference gives elapsed wall-clock time, e.g. 15,000,000 ticks becomes
                // a TimeSpan of 1.5 seconds.
                TimeSpan timeTaken = new TimeSpan(DateTime.Now.Ticks - start);

                WcfClientLogItem logItem = LogMessage(operation, reply, timeTaken, server, length);

                // LogMessage returns null for ignored operations, and subscribers are then not
                // called. Callbacks run synchronously on the reply thread in dictionary
                // enumeration order, and an exception from one leaves this method without calling
                // the rest.
                if (CallBackLogIsSet && logItem != null)
                {
                    foreach (KeyValuePair<string, Action<WcfClientLogItem>> sub
                        in SubscriberLogList)
                    {
                        sub.Value.Invoke(logItem);
                    }
                }


            }

            // 24/08/2023: Inclusao para que o heartbeat envie uma mensagem ao back-end periodicamente caso houver erros ou
            // avisos na navegação do usuário. A ideia é verificar periodicamente alguma instabilidade com base na navegação do usuário
            // e se baseando no que desenvolvedores solicitarem.
            // A limpeza do contador ocorre a cada 5000 mensagens de hearbeat. 
#pragma warning disable CS0618 // Field and @event is obsolete: '[NotSupported]'
            if (SOLRITRABroker.notificationHeartBeat != null)
            {
                // Acts only once more than 5000 messages have accumulated; the counts are copied
                // into doubles before Clear so the ratios use the pre-clear values and
                // floating-point division.
                if (SOLRITRABroker.notificationHeartBeat.MessagesCount > 5000)
                {
                    double countErrosheart = SOLRITRABroker.notificationHeartBeat.ErrorsCount;
                    double countMsgheart = SOLRITRABroker.notificationHeartBeat.MessagesCount;
                    double countWrnheart = SOLRITRABroker.notificationHeartBeat.WarningsCount;
                    SOLRITRABroker.notificationHeartBeat.Clear();
                    string heart;
                    // Error rate as a percentage rounded to two decimals: 1100 errors out of 5001
                    // messages gives 22.0, above 20, so a realtime log line is written; 1000 of
                    // 5001 gives 19.996, rounded to 20.0, which is not above 20, so nothing is
                    // written.
                    if (Math.Round((countErrosheart / countMsgheart * 100), 2) > 20)
                    {
                        heart = String.Format(Resources.sSendHeartBeatErros, 20);
                        SOLRITRASnowden.Write(heart, LogTypes.REALTIME);
                    }
                    // The same threshold is applied independently to warnings, so one pass can
                    // write both lines.
                    if (Math.Round((countWrnheart / countMsgheart * 100), 2) > 20)
                    {
                        heart = String.Format(Resources.sSendHeartBeatWarnings, 20);
                        SOLRITRASnowden.Write(heart, LogTypes.REALTIME);
                    }
                }
            }
#pragma warning restore CS0618 // Field and @event is obsolete: '[NotSupported]'
                               // Fim heartbeat
        }

        /// <summary>
        /// Returns element 2 of the correlation array, the "host:port" string; for null, a
        /// non-array or an array shorter than three it returns an empty string.
        /// </summary>
        private static string GetHostAddress(object correlationState)
        {
            string clientInfo = string.Empty;
            if (correlationState != null)
            {
                if (correlationState is object[])
                {
                    object[] baseArray = (correlationState as object[]);
                    if (baseArray.Length >= 3)
                        clientInfo = baseArray[2].ToString();
                }
            }

            return clientInfo;
        }

        /// <summary>
        /// Removes every subscriber so no further log items are delivered, then forces a garbage
        /// collection.
        /// </summary>
        public void ClearLogEvents()
        {
            SubscriberLogList.Clear();
            GC.Collect();
        }

        /// <summary>
        /// Registra callback que será chamado quando tiver qualquer chamada WCF
        /// </summary>
        /// <param name="callbackFunc">Método a ser chamado</param>
        /// <returns>Chave do callback</returns>
        public string SetCallBackLog(Action<WcfClientLogItem> callbackFunc, string trailToken)
        {
            // The key is a new GUID followed by '#' and the trail token, e.g. token "T1" gives
            // "<guid>#T1"; a null callback registers nothing and returns an empty string, which is
            // also the result if the add fails.
            if (callbackFunc != null)
            {
                String guid = Guid.NewGuid().ToString();
                guid += '#' + trailToken;
                if (SubscriberLogList.TryAdd(guid, callbackFunc))
                {
                    return guid;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Returns true only when a subscriber with this exact key was registered and has now been
        /// removed; null, empty or unknown keys return false.
        /// </summary>
        public bool ClearCallBackLog(string subscriberKey)
        {
            if (!string.IsNullOrEmpty(subscriberKey))
            {
                bool result = false;
                Action<WcfClientLogItem> itemToRemove;

                if (SubscriberLogList.TryRemove(subscriberKey, out itemToRemove))
                {
                    itemToRemove = null;
                    result = true;
                }

                return result;
            }
            return false;
        }

        /// <summary>
        /// True while at least one subscriber is registered; AfterReceiveReply checks it before
        /// enumerating.
        /// </summary>
        public bool CallBackLogIsSet
        {
            get
            {
                return SubscriberLogList.Count > 0;
            }
        }

        /// <summary>
        /// Builds the log item and appends "Interface;Method;duration" plus a newline to the
        /// session file. Gateway replies take their names from the next queued ReliableCall, other
        /// replies from the caller-supplied operation and the action header. Returns null when the
        /// pair is in the ignore list. Any exception from parsing, dequeuing or file I/O is caught,
        /// and whatever item was built by then is returned.
        /// </summary>
        public static WcfClientLogItem LogMessage(string operation, System.ServiceModel.Channels.Message reply, TimeSpan timeTaken, string server, int lenght)
        {
            string logContent = string.Empty;
            WcfClientLogItem logItem = null;
            try
            {
                string action = reply.Headers.Action;
                string proxy = action;

                //remove o namespace
                int pos = action.LastIndexOf("/");
                // Example: action "ns/IFoo/DoWorkResponse" becomes "DoWorkResponse" here and
                // "DoWork" after the suffix check; a slash at index 0 is kept because pos must be
                // greater than 0.
                if (pos > 0)
                    action = action.Substring(pos + 1);

                //remove o sufixo Response
                if (action.EndsWith("Response"))
                    action = action.Substring(0, action.Length - 8);

                //Respostas do gateway usam a chamada reliable enfileirada antes do envio
                if (reply.Headers.Action.Contains("IGatewayService"))
                {
                    // The queue is FIFO, so the nth gateway reply is paired with the nth
                    // InvokeMethod call recorded by BeforeCall; on an empty queue Dequeue throws,
                    // the catch below absorbs it, and null is returned.
                    var call = (ReliableCall)_reliableQueue.Dequeue();
                    if (!(FilterWcfMessages(call.Service, call.Operation)))
                    {
                        logContent = call.Service + ";" + call.Operation + ";" + timeTaken.ToString() + Environment.NewLine;
                        logItem = new WcfClientLogItem
                        {
                            Duration = timeTaken,
                            Operation = call.Operation,
                            Interface = call.Service,
                            ServerAddress = server,
                            Length = lenght,
                            Reliable = true
                        };
                    }
                    else { return null; }
                }
                else
                {
                    if (!(FilterWcfMessages(operation, action)))
                    {
                        logContent = operation + ";" + action + ";" + timeTaken.ToString() + Environment.NewLine;

                        // Here Operation holds the full, unstripped action while Interface holds
                        // the broker's current operation name; the stripped action appears only in
                        // the file line and the filter key.
                        logItem = new WcfClientLogItem
                        {
                            Duration = timeTaken,
                            Operation = proxy,
                            Interface = operation,
                            ServerAddress = server,
                            Length = lenght
                        };
                    }
                    else { return null; }
                }
                // salvo como arquivo no local "pasta de execução do client"\Processos\Logs\WCF  Formatado para Excel
                string locate = Path.Combine(Path.GetDirectoryName(typeof(SOLRITRABroker).Assembly.Location), @"Processos\Logs\WCF");
                // The folder sits under the directory of the assembly that contains
                // SOLRITRABroker; CreateDirectory does nothing if the folder already exists, and
                // the flag avoids repeating the call.
                if (!DirectoryChecked)
                {
                    Directory.CreateDirectory(locate);
                    DirectoryChecked = true;
                }
                // AppendAllText creates the file on first use, and later lines from the same
                // process go to the end of that file.
                File.AppendAllText(Path.Combine(locate, CurrentSessionId + ".txt"), logContent);

            }
            catch
            {/* Senão der, ENGOLE */}
            return logItem;
        }

        /// <summary>
        /// Avalia se o método e operação chamados não está baseado na lista de operações que não devem ser logadas
        /// </summary>
        /// <param name="operation">Interface chamada</param>
        /// <param name="message">Nome do método</param>
        /// <returns>True se o método deve ser ignorado do log</returns>
        public static bool FilterWcfMessages(string operation, string message)
        {
            // Exact, case-sensitive match on "operation:message", e.g. ("SOLRITRAActionInfServer",
            // "LoadDetailActions") is ignored by the default list.
            return IgnoreList.Contains(operation + ":" + message);
        }


        private int GetMessageSize(ref System.ServiceModel.Channels.Message msg)
        {
            return 0;
        }


        #region IEndpointBehavior Members

        /// <summary>
        /// Adds this instance as the message inspector and, for each operation present at this
        /// point, as a parameter inspector; without the second step BeforeCall never runs and
        /// gateway replies find nothing to dequeue.
        /// </summary>
        public void ApplyClientBehavior(System.ServiceModel.Description.ServiceEndpoint endpoint, System.ServiceModel.Dispatcher.ClientRuntime clientRuntime)
        {
            clientRuntime.MessageInspectors.Add(this);

            // Operations/ParameterInspectors: os mesmos de ClientOperations/ClientParameterInspectors, que o WCF do Mono não implementa
            foreach (System.ServiceModel.Dispatcher.ClientOperation clientOperation in clientRuntime.Operations)
            {
                clientOperation.ParameterInspectors.Add(this);
            }
        }

        public void AddBindingParameters(System.ServiceModel.Description.ServiceEndpoint endpoint, System.ServiceModel.Channels.BindingParameterCollection bindingParameters)
        {

        }

        public void ApplyDispatchBehavior(System.ServiceModel.Description.ServiceEndpoint endpoint, System.ServiceModel.Dispatcher.EndpointDispatcher endpointDispatcher)
        {

        }

        public void Validate(System.ServiceModel.Description.ServiceEndpoint endpoint)
        {

        }

        #endregion

        #region IParameterInspector Members

        /// <summary>
        /// For the gateway's InvokeMethod, inputs[1] and inputs[2] are read as service and
        /// operation names and queued only while logging is on, which is also the only time
        /// LogMessage dequeues, keeping calls and replies paired. Returns null, so AfterCall
        /// receives no correlation state.
        /// </summary>
        object IParameterInspector.BeforeCall(string operationName, object[] inputs)
        {

            if (operationName == "InvokeMethod" && LogWCFCalls)
            {
                _reliableQueue.Enqueue(new ReliableCall((string)inputs[1], (string)inputs[2]));
            }

            return null;
        }

        void IParameterInspector.AfterCall(string operationName, object[] outputs, object returnValue, object correlationState)
        {

        }
        #endregion

        /// <summary>
        /// Runs once before the type is first used, fixing the session file name and the default
        /// ignore list for the whole process.
        /// </summary>
        static ClientMsgInspector()
        {
            CurrentSessionId = DateTime.Now.ToString("yyyyMMddHHmmss_" + Process.GetCurrentProcess().Id);
            DirectoryChecked = false;
            IgnoreList = new List<string> { "SOLRITRAActionInfServer:LoadDetailActions" };
        }

    }


    /// <summary>
    /// Principal sent in the "CorporePrincipal" request header. Each claim-backed property reads
    /// the first claim of its type and writes by replacing all claims of that type. An absent claim
    /// reads as null or as the default shown in the getter.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/")]
    [KnownType(typeof(CorporeIdentity))]
    public class CorporePrincipal : GenericPrincipal
    {
        [DataMember]
        private static readonly string[] IgnoreSecurity = new string[] { "E", "U" };

        /// <summary>
        /// Not a data member, so under the data contract serializer a deserialized copy starts with
        /// Guid.Empty and gets a fresh value on the first read of UniqueId.
        /// </summary>
        private Guid _uniqueId;
        private MetaDataTransport _dataTransp;
        System.Globalization.CultureInfo _cultureUI;
        private string _xtotvsapp;

        public CorporePrincipal(IIdentity identity)
          : base(identity, new string[0])
        {
        }

        public CorporePrincipal(IIdentity identity, string[] roles)
          : base(identity, roles)
        {
        }

        /// <summary>
        /// NonSerialized so the flag is never carried; it is true only between the OnDeserializing
        /// and OnDeserialized callbacks.
        /// </summary>
        [NonSerialized]
        private bool _deserializing;

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // Set before the serializer assigns any data member, so the property setters it calls
            // return early in AddOrUpdateClaim.
            _deserializing = true;
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            _deserializing = false;
        }

        /// <summary>
        /// Identidade que guarda as claims do principal: a primeira das identidades do ClaimsPrincipal
        /// (o .NET Framework copia nela a identidade recebida) ou, se não houver nenhuma (Mono), a própria identidade.
        /// </summary>
        private ClaimsIdentity ClaimsHolder
        {
            get { return Identities.FirstOrDefault() ?? (ClaimsIdentity)Identity; }
        }

        /// <summary>
        /// Retorna o valor da claim do tipo informado, ou null se o principal não a tem.
        /// </summary>
        /// <param name="claimType">Tipo da claim (ver <see cref="SOLRITRAClaimTypes"/>).</param>
        public string GetClaimValue(string claimType)
        {
            Claim claim = ClaimsHolder.FindFirst(claimType);
            return claim == null ? null : claim.Value;
        }

        /// <summary>
        /// Inclui a claim do tipo informado ou troca o seu valor. Com valor null, a claim é retirada.
        /// </summary>
        /// <param name="claimType">Tipo da claim (ver <see cref="SOLRITRAClaimTypes"/>).</param>
        /// <param name="value">Valor da claim.</param>
        public void AddOrUpdateClaim(string claimType, string value)
        {
            // Na desserialização as claims voltam com a identidade: os setters das propriedades não têm o que gravar.
            if (_deserializing)
                return;

            ClaimsIdentity holder = ClaimsHolder;
            // ToList takes a snapshot so removing claims does not alter the sequence being
            // enumerated; every claim of the type is removed, leaving at most the one added below.
            foreach (Claim claim in holder.FindAll(claimType).ToList())
                holder.TryRemoveClaim(claim);

            // A null value only removes, e.g. setting ConnectionId to null leaves no ConnectionId
            // claim and its getter then returns null.
            if (value != null)
                holder.AddClaim(new Claim(claimType, value));
        }

        public bool IsSqlServer
        {
            get
            {
                // All comparisons ignore case, e.g. DriverType "system.data.sqlclient" counts, and
                // a connection string containing "SQLOLEDB" counts regardless of DriverType.
                if (string.Compare(DriverType, "GARMEREL.Lib.Data.SqlDriver", true) == 0 ||
                    string.Compare(DriverType, "System.Data.SqlClient", true) == 0 ||
                    ConnectionString.IndexOf("SQLOLEDB", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    return true;
                else
                    return false;
            }
        }

        public bool IsOracle
        {
            get
            {
                // Matches any of four driver names, ignoring case; a DriverType with no claim
                // matches none and gives false.
                if (string.Compare(DriverType, "GARMEREL.Lib.Data.OracleDriver", true) == 0 ||
                    string.Compare(DriverType, "GARMEREL.Lib.Data.OracleDataAccessDriver", true) == 0 ||
                    string.Compare(DriverType, "Devart.Data.Oracle", true) == 0 ||
                    string.Compare(DriverType, "System.Data.OracleClient", true) == 0)
                    return true;
                else
                    return false;
            }
        }

        public bool IsDB2
        {
            get
            {
                // Two driver names, compared ignoring case.
                if (string.Compare(DriverType, "GARMEREL.Lib.Data.DB2Driver", true) == 0 ||
                    string.Compare(DriverType, "IBM.Data.DB2", true) == 0)
                    return true;
                else
                    return false;
            }
        }

        [SOLRITRASerialized(true)]
        [DataMember]
        public string ConnectionId
        {
            get
            {
                return this.GetClaimValue(SOLRITRAClaimTypes.ConnectionId);
            }
            set
            {
                this.AddOrUpdateClaim(SOLRITRAClaimTypes.ConnectionId, value);
            }
        }

        [SOLRITRASerialized(true)]
        [DataMember]
        public string ConnectionString
        {
            get
            {
                return this.GetClaimValue(SOLRITRAClaimTypes.ConnectionString);
            }
            set
            {
                this.AddOrUpdateClaim(SOLRITRAClaimTypes.ConnectionString, value);
            }
        }

        [SOLRITRASerialized(true)]
        [DataMember]
        public string DriverType
        {
            get
            {
                return this.GetClaimValue(SOLRITRAClaimTypes.DriverType);
            }
            set
            {
                this.AddOrUpdateClaim(SOLRITRAClaimTypes.DriverType, value);
            }
        }

        [SOLRITRASerialized(true)]
        [DataMember]
        public string Ip
        {
            get
            {
                return this.GetClaimValue(SOLRITRAClaimTypes.Ip);
            }
            set
            {
                this.AddOrUpdateClaim(SOLRITRAClaimTypes.Ip, value);
            }
        }

        [SOLRITRASerialized(true)]
        [DataMember]
        public string HostName
        {
            get
            {
                return this.GetClaimValue(SOLRITRAClaimTypes.HostName);
            }
            set
            {
                this.AddOrUpdateClaim(SOLRITRAClaimTypes.HostName, value);
            }
        }

        [SOLRITRASerialized(true)]
        [DataMember]
        public bool UnifiedLogon
        {
            get
            {
                return SOLRITRAConvert.ToBoolean(this.GetClaimValue(SOLRITRAClaimTypes.UnifiedLogon));
            }
            set
            {
                this.AddOrUpdateClaim(SOLRITRAClaimTypes.UnifiedLogon, SOLRITRAConvert.ToString(value));
            }
        }

        [SOLRITRASerialized(true)]
        [DataMember]
        public string NetDomain
        {
            get
            {
                return this.GetClaimValue(SOLRITRAClaimTypes.NetDomain);
            }
            set
            {
                this.AddOrUpdateClaim(SOLRITRAClaimTypes.NetDomain, value);
            }
        }

        [SOLRITRASerialized(true)]
        [DataMember]
        public string LocaleId
        {
            get
            {
                // Without a claim the getter reports "BRA", but nothing is stored, so the claim
                // stays absent until set.
                return this.GetClaimValue(SOLRITRAClaimTypes.LocaleId) ?? "BRA";
            }
            set
            {
                this.AddOrUpdateClaim(SOLRITRAClaimTypes.LocaleId, value); ;
            }
        }

        [SOLRITRASerialized(true)]
        [DataMember]
        public string CurrencySymbol
        {
            get
            {
                // "R$" is reported when the claim is absent, without being stored.
                return this.GetClaimValue(SOLRITRAClaimTypes.CurrencySymbol) ?? "R$";
            }
            set
            {
                this.AddOrUpdateClaim(SOLRITRAClaimTypes.CurrencySymbol, value);
            }
        }

        [SOLRITRASerialized(true)]
        [DataMember]
        public bool RunService
        {
            get
            {
                return SOLRITRAConvert.ToBoolean(this.GetClaimValue(SOLRITRAClaimTypes.RunService));
            }
            set
            {
                this.AddOrUpdateClaim(SOLRITRAClaimTypes.RunService, SOLRITRAConvert.ToString(value));
            }
        }

        [SOLRITRASerialized(true)]
        [DataMember]
        public string UserMail
        {
            get
            {
                return this.GetClaimValue(SOLRITRAClaimTypes.UserMail);
            }
            set
            {
                this.AddOrUpdateClaim(SOLRITRAClaimTypes.UserMail, value);
            }
        }

        [SOLRITRASerialized(true)]
        [DataMember]
        public string UserFullName
        {
            get
            {
                return this.GetClaimValue(SOLRITRAClaimTypes.UserFullName);
            }
            set
            {
                this.AddOrUpdateClaim(SOLRITRAClaimTypes.UserFullName, value);
            }
        }

        [SOLRITRASerialized(true)]
        [DataMember]
        public string UserGroupName
        {
            get
            {
                return this.GetClaimValue(SOLRITRAClaimTypes.UserGroupName);
            }
            set
            {
                this.AddOrUpdateClaim(SOLRITRAClaimTypes.UserGroupName, value);
            }
        }

        [SOLRITRASerialized(true)]
        [DataMember]
        public int? CodColigada
        {
            get
            {
                // The code is stored as text in the claim and parsed back to a nullable int on
                // every read.
                return SOLRITRAConvert.ToNullableInt32(this.GetClaimValue(SOLRITRAClaimTypes.CodColigada));
            }
            set
            {
                this.AddOrUpdateClaim(SOLRITRAClaimTypes.CodColigada, SOLRITRAConvert.ToString(value));
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [SOLRITRASerialized(true)]
        [DataMember]
        public int? CodFilial
        {
            get
            {
                return SOLRITRAConvert.ToNullableInt32(this.GetClaimValue(SOLRITRAClaimTypes.CodFilial));
            }
            set
            {
                this.AddOrUpdateClaim(SOLRITRAClaimTypes.CodFilial, SOLRITRAConvert.ToString(value));
            }
        }

        [SOLRITRASerialized(true)]
        [DataMember]
        public string CodSistema
        {
            get
            {
                return this.GetClaimValue(SOLRITRAClaimTypes.CodSistema);
            }
            set
            {
                this.AddOrUpdateClaim(SOLRITRAClaimTypes.CodSistema, value);
            }
        }

        [SOLRITRASerialized(true)]
        [DataMember]
        public bool UseFilialSecurity
        {
            get
            {
                bool useFilialSecurity = SOLRITRAConvert.ToBoolean(this.GetClaimValue(SOLRITRAClaimTypes.UseFilialSecurity));
                // A stored true is overridden to false when CodSistema is "E" or "U", e.g.
                // CodSistema "E" with the claim true reads false; the non-short-circuit &
                // evaluates both sides but gives the same result as &&.
                if ((useFilialSecurity == true) & (System.Array.IndexOf<string>(IgnoreSecurity, CodSistema) >= 0))
                    return false;
                else return useFilialSecurity;
            }
            set
            {
                this.AddOrUpdateClaim(SOLRITRAClaimTypes.UseFilialSecurity, SOLRITRAConvert.ToString(value));
            }
        }

        [SOLRITRASerialized(true)]
        [DataMember]
        public bool UseCCustoSecurity
        {
            get
            {
                bool a = SOLRITRAConvert.ToBoolean(this.GetClaimValue(SOLRITRAClaimTypes.UseCCustoSecurity));
                // Same override as UseFilialSecurity: a stored true reads false when CodSistema is
                // in IgnoreSecurity.
                if (a && System.Array.IndexOf<string>(IgnoreSecurity, CodSistema) >= 0)
                    return false;
                return a;
            }
            set
            {
                this.AddOrUpdateClaim(SOLRITRAClaimTypes.UseCCustoSecurity, SOLRITRAConvert.ToString(value));
            }
        }

        [SOLRITRASerialized(true)]
        [DataMember]
        public bool RunningAtService
        {
            get
            {
                return SOLRITRAConvert.ToBoolean(this.GetClaimValue(SOLRITRAClaimTypes.RunningAtService));
            }
            set
            {
                this.AddOrUpdateClaim(SOLRITRAClaimTypes.RunningAtService, SOLRITRAConvert.ToString(value));
            }
        }


        [SOLRITRASerialized(true)]
        [DataMember]
        public string MetadataUserLayer
        {
            get
            {
                // "CLI" is reported when the claim is absent, without being stored.
                return this.GetClaimValue(SOLRITRAClaimTypes.MetadataUserLayer) ?? "CLI";
            }
            set
            {
                this.AddOrUpdateClaim(SOLRITRAClaimTypes.MetadataUserLayer, value);
            }
        }

        //Campo utilizado pelo serviço de geração de Cargas do Metadata
        [SOLRITRASerialized(true)]
        [DataMember]
        public bool? UseFullDetermined
        {
            get
            {
                return SOLRITRAConvert.ToNullableBoolean(this.GetClaimValue(SOLRITRAClaimTypes.UseFullDetermined));
            }
            set
            {
                this.AddOrUpdateClaim(SOLRITRAClaimTypes.UseFullDetermined, SOLRITRAConvert.ToString(value));
            }
        }

        [SOLRITRASerialized(true)]
        [DataMember]
        public string ExternalUser
        {
            get
            {
                return this.GetClaimValue(SOLRITRAClaimTypes.ExternalUser);
            }
            set
            {
                this.AddOrUpdateClaim(SOLRITRAClaimTypes.ExternalUser, value);
            }
        }

        [SOLRITRASerialized(true)]
        [DataMember]
        public string NetworkUser
        {
            get
            {
                return this.GetClaimValue(SOLRITRAClaimTypes.NetworkUser);
            }
            set
            {
                this.AddOrUpdateClaim(SOLRITRAClaimTypes.NetworkUser, value);
            }
        }

        [SOLRITRASerialized(true)]
        [DataMember]
        public string ClientName
        {
            get
            {
                return this.GetClaimValue(SOLRITRAClaimTypes.ClientName);
            }
            set
            {
                this.AddOrUpdateClaim(SOLRITRAClaimTypes.ClientName, value);
            }
        }

        [SOLRITRASerialized(true)]
        [DataMember]
        public string IdFluigIdentity
        {
            get
            {
                return this.GetClaimValue(SOLRITRAClaimTypes.IdFluigIdentity);
            }
            set
            {
                this.AddOrUpdateClaim(SOLRITRAClaimTypes.IdFluigIdentity, value);
            }
        }

        [DataMember]
        public short Crc
        {
            get
            {
                return SOLRITRAConvert.ToInt16(this.GetClaimValue(SOLRITRAClaimTypes.Crc));
            }
            set
            {
                this.AddOrUpdateClaim(SOLRITRAClaimTypes.Crc, SOLRITRAConvert.ToString(value));
            }
        }

        [SOLRITRASerialized(true)]
        [DataMember]
        public string CodAcesso
        {
            get
            {
                return this.GetClaimValue(SOLRITRAClaimTypes.CodAcesso);
            }
            set
            {
                this.AddOrUpdateClaim(SOLRITRAClaimTypes.CodAcesso, value);
            }
        }

        [SOLRITRASerialized(true)]
        [DataMember]
        public string TenantId
        {
            get
            {
                return this.GetClaimValue(SOLRITRAClaimTypes.TenantId);
            }
            set
            {
                this.AddOrUpdateClaim(SOLRITRAClaimTypes.TenantId, value);
            }
        }

        [SOLRITRASerialized(false)]
        public Guid UniqueId
        {
            get
            { //caso seja um Guid.Empty, gera um novo Guid. isso ocorre nos logon que não possui informações de usuário.
                // The first read on an instance with no id creates one and keeps it, so later
                // reads on that instance return the same value.
                if (_uniqueId == Guid.Empty)
                    _uniqueId = Guid.NewGuid();

                return _uniqueId;
            }
        }


        [SOLRITRASerialized(true)]
        [DataMember]
        public MetaDataTransport DataTransp
        {
            // Held in a field rather than a claim, so the deserialization guard does not affect it
            // and it is carried only as a data member.
            get { return _dataTransp; }
            set { _dataTransp = value; }
        }

        /// <summary>
        /// Token utilizado em testes de unitários para validação de seção ao chamar os serviços WCF sem o  Login da seção
        /// </summary>
        [SOLRITRASerialized(true)]
        [DataMember]
        public string UnitTestsSessionToken { get; set; }

        public System.Globalization.CultureInfo CultureUI
        {
            get
            {
                // Created on first read as the neutral "en" culture; no setter exists, so this is
                // the value every instance reports.
                if (_cultureUI == null)
                    _cultureUI = new System.Globalization.CultureInfo("en");
                return _cultureUI;
            }
        }

        [SOLRITRASerialized(true)]
        [DataMember]
        public string XValrelinApp
        {
            get
            {
                return this.GetClaimValue(SOLRITRAClaimTypes.XValrelinApp);
            }
            set
            {
                this.AddOrUpdateClaim(SOLRITRAClaimTypes.XValrelinApp, value);
            }
        }


        public override string ToString()
        {

            return SOLRITRAUtils.ObjectToString(this);
        }

        public void FromString(string value)
        {
            SOLRITRAUtils.StringToObject(this, value);
        }
    }

    /// <summary>
    /// Data contract carried by CorporePrincipal.DataTransp, holding only the ActionModule name.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/")]
    public class MetaDataTransport
    {

        private string _actionModule;

        public MetaDataTransport()
        {
        }

        [DataMember]
        public string ActionModule
        {
            get { return _actionModule; }
            set { _actionModule = value; }
        }
    }


    /// <summary>
    /// GenericIdentity subclass listed as a known type on CorporePrincipal, so the data contract
    /// serializer accepts it where the principal's contract refers to a base identity type.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/")]
    public class CorporeIdentity : GenericIdentity
    {
        public CorporeIdentity(string name)
          : base(name)
        {
        }

        public CorporeIdentity(string name, string authenticationType)
          : base(name, authenticationType)
        {
        }
    }
}
