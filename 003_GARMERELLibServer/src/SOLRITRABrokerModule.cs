using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using GARMEREL.Lib.ConfigOptions;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Lado servidor do broker: monta as entradas do broker a partir dos assemblies dos servidores (SOLRITRABrokerFile),
    /// publica por WCF os servidores registrados e inicia os serviços em segundo plano (IRMSServerNotifyRegister).
    /// </summary>
    public class SOLRITRABrokerModule : SOLRITRAModule
    {
        private const string BrokerFileName = "_Broker.dat";

        private static readonly object _lock = new object();
        private static readonly List<ServiceHostBase> _hosts = new List<ServiceHostBase>();
        private static readonly List<IRMSServerNotifyRegister> _notifyServers = new List<IRMSServerNotifyRegister>();

        #region Propriedades

        /// <summary>
        /// Endereço em que o Host publica os servidores.
        /// </summary>
        public static string IPAddress { get; set; }

        /// <summary>
        /// Todas as entradas do broker do Host.
        /// </summary>
        public static List<BrokerItem> AllBrokerEntries
        {
            get { return SOLRITRABroker.BrokerData?.Data?.Entries ?? new List<BrokerItem>(); }
        }

        #endregion

        #region Entradas do broker

        /// <summary>
        /// Entradas do broker; com <paramref name="hostClientEnabled"/>, só as que podem rodar no cliente.
        /// </summary>
        public IEnumerable<BrokerItem> GetObjectsList(bool hostClientEnabled)
        {
            return AllBrokerEntries.Where(item => !hostClientEnabled || string.Equals(item.HostClientEnabled, "True", StringComparison.OrdinalIgnoreCase)).ToList();
        }

        /// <summary>
        /// Número de notificações feitas ao Licence Server a cada ciclo dele.
        /// </summary>
        public int GetLicenceServerNotificationsPerCicle()
        {
            return SOLRITRABroker.GetLicenceServerNotificationsPerCicle();
        }

        #endregion

        #region Host

        /// <summary>
        /// Monta as entradas do broker, publica os servidores e inicia os serviços em segundo plano.
        /// </summary>
        internal static void StartHost()
        {
            lock (_lock)
            {
                // Os controles do WinForms que um servidor cria numa thread do pool (exportação de documentos) não deixam nela o
                // contexto de sincronização do WinForms: as chamadas seguintes atendidas por essa thread esperariam uma fila de
                // mensagens que não roda (no Mono, até o tempo limite do WCF)
                System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;
                SOLRITRABrokerFile brokerFile = new SOLRITRABrokerFile(BrokerFileName);
                brokerFile.InitializeBrokerData();
                SOLRITRABroker.BrokerData = brokerFile.BrokerData;

                // Os serviços em segundo plano sobem antes da publicação: sob o Mono cada servidor publicado prende threads
                // do pool esperando pedidos, e o pool cresce aos poucos; a primeira conexão ao MySQL, que precisa do pool,
                // esperaria ~90 s
                foreach (BrokerItem item in AllBrokerEntries.Where(i => i.Type == "S" && i.NotifyRegister))
                    StartNotifyServer(item);

                RaiseMinThreads(AllBrokerEntries.Count(i => i.Type == "S"));
                Uri baseAddress = GetBaseAddress();
                foreach (BrokerItem item in AllBrokerEntries.Where(i => i.Type == "S"))
                    PublishServer(item, baseAddress);
                WaitThreadPool(TimeSpan.FromMinutes(1));
            }
        }

        /// <summary>
        /// Encerra os serviços em segundo plano e fecha os servidores publicados.
        /// </summary>
        internal static void StopHost()
        {
            lock (_lock)
            {
                foreach (IRMSServerNotifyRegister server in _notifyServers)
                {
                    try
                    {
                        server.NotifyUnregister();
                        server.Dispose();
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine("StopHost: " + SOLRITRAException.GetExceptionText(e));
                    }
                }
                _notifyServers.Clear();

                foreach (ServiceHostBase host in _hosts)
                {
                    if (host.State == CommunicationState.Opened)
                        host.Close();
                    else
                        host.Abort();
                }
                _hosts.Clear();
            }
        }

        private static Uri GetBaseAddress()
        {
            string address = string.IsNullOrEmpty(IPAddress) ? Settings.Default.GetValue<string>(RMSCONFIGOPTIONSENUM.HOST, true) : IPAddress;
            int port = Settings.Default.GetValue<int>(RMSCONFIGOPTIONSENUM.HTTPPORT, true);
            return new Uri(string.Format("http://{0}:{1}/", address, port));
        }

        /// <summary>
        /// Publica o servidor em "http://endereço:porta/id" com os contratos WCF que ele implementa.
        /// </summary>
        private static void PublishServer(BrokerItem item, Uri baseAddress)
        {
            Type type = SOLRITRABroker.GetObjectType(item.Id);
            if (type == null || type.IsAbstract)
                return;

            List<Type> contracts = type.GetInterfaces()
                .Where(i => i.IsDefined(typeof(ServiceContractAttribute), false) && !i.IsGenericType)
                .ToList();
            if (contracts.Count == 0)
                return;

            ServiceHostBase host = new SOLRITRAServiceHost(type, item.Id, contracts);
            try
            {
                // Serviço REST: WebHttpBinding sob o prefixo da rota ("rest/", "api/v1/"), com os UriTemplate dos contratos
                string restAddress = GetRestAddress(type);
                Uri address = new Uri(baseAddress, (restAddress ?? string.Empty) + item.Id);
                System.ServiceModel.Channels.Binding binding = restAddress == null
                    ? SOLRITRABroker.CreateBinding(RMSCOMMUNICATIONPROTOCOL.HTTP.ToString()) : new WebHttpBinding();
                // Um endpoint por contrato mais derivado: as operações herdadas vêm nele, e dois contratos com as mesmas
                // operações no mesmo endereço confundiriam o despacho
                foreach (Type contract in contracts.Where(c => !contracts.Any(o => o != c && c.IsAssignableFrom(o))))
                {
                    ServiceEndpoint endpoint = host.AddServiceEndpoint(contract.FullName, binding, address);
                    if (restAddress != null)
                    {
                        endpoint.EndpointBehaviors.Add(new WebHttpBehavior());
                        FrameHTML.SOLRITRAFrameHtmlBehavior.Apply(endpoint, type);
                    }
                    endpoint.EndpointBehaviors.Add(new HttpEndpointBehavior());
                }
                host.Open();
                _hosts.Add(host);
            }
            catch (Exception e)
            {
                AbortListeners(host);
                host.Abort();
                Trace.WriteLine(string.Format("StartHost: o servidor {0} não foi publicado: {1}", item.Id, SOLRITRAException.GetExceptionText(e)));
            }
        }

        /// <summary>
        /// Prefixo da rota de um serviço REST ([SOLRITRARestService], [SOLRITRARestRawService]…; "rest/" quando o atributo
        /// não o informa); null se não é REST.
        /// </summary>
        private static string GetRestAddress(Type type)
        {
            SOLRITRARestServiceAttribute rest = (SOLRITRARestServiceAttribute)Attribute.GetCustomAttribute(type, typeof(SOLRITRARestServiceAttribute), true);
            if (rest != null)
                return rest.Address ?? string.Empty;
            GARMEREL.Lib.Communications.SOLRITRABaseService service = (GARMEREL.Lib.Communications.SOLRITRABaseService)Attribute.GetCustomAttribute(type, typeof(GARMEREL.Lib.Communications.SOLRITRABaseService), true);
            return service == null ? null : service.BaseAddress ?? "rest/";
        }

        /// <summary>
        /// Host WCF de um servidor, com os contratos descritos só pelas interfaces (o ServiceHost do Mono estoura a pilha
        /// ao descrever os contratos pela classe do servidor); uma instância do servidor por chamada.
        /// </summary>
        private class SOLRITRAServiceHost : ServiceHostBase
        {
            private readonly Type _serviceType;
            private readonly string _name;
            private readonly List<Type> _contracts;

            public SOLRITRAServiceHost(Type serviceType, string name, List<Type> contracts)
            {
                _serviceType = serviceType;
                _name = name;
                _contracts = contracts;
                InitializeDescription(new UriSchemeKeyedCollection());
            }

            protected override ServiceDescription CreateDescription(out IDictionary<string, ContractDescription> implementedContracts)
            {
                ServiceDescription description = new ServiceDescription { ServiceType = _serviceType, Name = _name, Namespace = SOLRITRAConstants.NameSpaceValrelin };
                description.Behaviors.Add(new ServiceBehaviorAttribute { InstanceContextMode = InstanceContextMode.PerCall, IncludeExceptionDetailInFaults = true });
                description.Behaviors.Add(new SOLRITRABrokerInstanceProvider(_name));
                implementedContracts = new Dictionary<string, ContractDescription>();
                // Serialização do broker só nos serviços SOAP: nos REST o formatador é o do WebHttpBehavior
                bool rest = GetRestAddress(_serviceType) != null;
                foreach (Type contract in _contracts)
                    implementedContracts[contract.FullName] = rest ? ContractDescription.GetContract(contract) : SOLRITRABroker.UseBrokerSerializer(ContractDescription.GetContract(contract));
                return description;
            }
        }

        /// <summary>
        /// Cria a instância de cada chamada como o broker cria os servidores (SOLRITRABroker.CreateLocalObject), também
        /// quando o construtor do servidor não é público.
        /// </summary>
        private class SOLRITRABrokerInstanceProvider : IServiceBehavior, IInstanceProvider
        {
            private readonly string _serverId;

            public SOLRITRABrokerInstanceProvider(string serverId)
            {
                _serverId = serverId;
            }

            public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
            {
                foreach (ChannelDispatcher channelDispatcher in serviceHostBase.ChannelDispatchers.OfType<ChannelDispatcher>())
                    foreach (EndpointDispatcher endpoint in channelDispatcher.Endpoints)
                        endpoint.DispatchRuntime.InstanceProvider = this;
            }

            public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
            {
            }

            public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
            {
            }

            public object GetInstance(InstanceContext instanceContext)
            {
                return SOLRITRABroker.CreateLocalObject(_serverId);
            }

            public object GetInstance(InstanceContext instanceContext, Message message)
            {
                return GetInstance(instanceContext);
            }

            public void ReleaseInstance(InstanceContext instanceContext, object instance)
            {
                (instance as IDisposable)?.Dispose();
            }
        }

        /// <summary>
        /// Fecha os canais de escuta de um servidor cuja publicação falhou: sob o Mono o canal já aberto continuaria
        /// recebendo os pedidos do endereço sem ninguém para atendê-los.
        /// </summary>
        private static void AbortListeners(ServiceHostBase host)
        {
            foreach (ChannelDispatcherBase dispatcher in host.ChannelDispatchers)
                dispatcher.Listener?.Abort();
        }

        /// <summary>
        /// Espera o pool atender um pedido novo sem demora: o Mono cria no máximo umas dez threads do pool por segundo, e até
        /// os servidores publicados terem as suas, as chamadas ao Host e as conexões ao banco (que usam o pool) esperariam na fila.
        /// </summary>
        private static void WaitThreadPool(TimeSpan limit)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.Elapsed < limit)
            {
                // Um evento por pedido: o pedido de uma volta anterior, atendido tarde, não conta nesta
                ManualResetEvent served = new ManualResetEvent(false);
                ThreadPool.QueueUserWorkItem(state => ((ManualResetEvent)state).Set(), served);
                if (served.WaitOne(200))
                    return;
            }
        }

        /// <summary>
        /// Threads mínimas do pool para os servidores publicados (sob o Mono, duas presas por servidor esperando pedidos).
        /// O Mono só leva o mínimo em conta ao reajustar o pool depois de concluir algumas tarefas; sem isso o pool cresce
        /// uma thread a cada meio segundo, e as chamadas ao Host esperam esse tempo depois da partida. O máximo do Mono é de cem
        /// threads por processador: com dois, os servidores ocupariam o pool inteiro, e nenhum pedido nem conexão seria atendido.
        /// </summary>
        private static void RaiseMinThreads(int servers)
        {
            int workers, completionPorts, maxWorkers, maxCompletionPorts;
            int needed = servers * 2 + Environment.ProcessorCount * 4;
            ThreadPool.GetMinThreads(out workers, out completionPorts);
            ThreadPool.GetMaxThreads(out maxWorkers, out maxCompletionPorts);
            ThreadPool.SetMaxThreads(Math.Max(maxWorkers, needed * 2), maxCompletionPorts);
            ThreadPool.SetMinThreads(Math.Max(workers, needed), completionPorts);
            using (CountdownEvent done = new CountdownEvent(100))
            {
                for (int i = 0; i < 100; i++)
                    ThreadPool.QueueUserWorkItem(state => done.Signal());
                done.Wait();
            }
        }

        private static void StartNotifyServer(BrokerItem item)
        {
            try
            {
                IRMSServerNotifyRegister server = (IRMSServerNotifyRegister)SOLRITRABroker.CreateLocalObject(item.Id);
                server.NotifyRegister();
                _notifyServers.Add(server);
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("StartHost: o serviço {0} não foi iniciado: {1}", item.Id, SOLRITRAException.GetExceptionText(e)));
            }
        }

        #endregion
    }
}
