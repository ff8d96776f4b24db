using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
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
                SOLRITRABrokerFile brokerFile = new SOLRITRABrokerFile(BrokerFileName);
                brokerFile.InitializeBrokerData();
                SOLRITRABroker.BrokerData = brokerFile.BrokerData;

                Uri baseAddress = GetBaseAddress();
                foreach (BrokerItem item in AllBrokerEntries.Where(i => i.Type == "S"))
                    PublishServer(item, baseAddress);

                foreach (BrokerItem item in AllBrokerEntries.Where(i => i.Type == "S" && i.NotifyRegister))
                    StartNotifyServer(item);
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
                implementedContracts = new Dictionary<string, ContractDescription>();
                foreach (Type contract in _contracts)
                    implementedContracts[contract.FullName] = ContractDescription.GetContract(contract);
                return description;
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
