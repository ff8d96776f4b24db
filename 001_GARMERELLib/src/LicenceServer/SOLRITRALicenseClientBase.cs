using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Threading;

namespace GARMEREL.Lib.LicenceServer
{
    /// <summary>
    /// Base dos provedores de licença do cliente: identifica a estação (ip, porta, MDI) e fala com o
    /// servidor de licenças do servidor de aplicação (<see cref="IRMSLicenseServerCloud"/>), que repassa
    /// cada pedido ao License Server.
    /// </summary>
    internal abstract class SOLRITRALicenseClientBase : IRMSLicenseClientBase
    {
        #region Fields

        /// <summary> Ip da estação informado ao License Server. </summary>
        protected readonly string _clientIp;

        /// <summary> Porta (processo) da estação informada ao License Server. </summary>
        protected readonly int _clientPort;

        private readonly ThreadLocal<IRMSLicenseServerCloud> _licenceServer = new ThreadLocal<IRMSLicenseServerCloud>();

        protected static readonly string CLIENTMACHINE = Environment.MachineName;
        protected static readonly string DOMAIN = Environment.UserDomainName;

        #endregion Fields

        #region Constructors

        protected SOLRITRALicenseClientBase()
        {
            _clientIp = GetLocalIp();
            _clientPort = System.Diagnostics.Process.GetCurrentProcess().Id;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Servidor de licenças do servidor de aplicação: um proxy por provedor (e thread), como espera o
        /// <c>using (LicenceServer) { LicenceServer.X(...) }</c>, que lê a propriedade duas vezes e descarta o proxy usado;
        /// descartado (ou com falha), o acesso seguinte pede outro ao broker.
        /// </summary>
        protected IRMSLicenseServerCloud LicenceServer
        {
            get
            {
                ICommunicationObject proxy = _licenceServer.Value as ICommunicationObject;
                if (proxy == null || proxy.State != CommunicationState.Created && proxy.State != CommunicationState.Opened)
                    _licenceServer.Value = SOLRITRABroker.CreateServer<IRMSLicenseServerCloud>("SOLRITRALicenseServerCloud");
                return _licenceServer.Value;
            }
        }

        /// <summary> Identificador da janela principal (MDI) da estação para o usuário logado. </summary>
        protected int MDIUNIQUEID
        {
            get { return CalcUniqueId(SOLRITRAContextManager.Principal?.Identity?.Name); }
        }

        public int MDIUniqueId => MDIUNIQUEID;
        public string ClientIp => _clientIp;
        public int ClientPort => _clientPort;
        public int ThreadId => Thread.CurrentThread.ManagedThreadId;

        public bool CanUseFullDeterminado
        {
            get { using (var server = LicenceServer) return server.GetInfoFullDeterminado(_clientIp, _clientPort, MDIUNIQUEID); }
        }

        public string InfoVersion
        {
            get { using (var server = LicenceServer) return server.GetInfoVersion(_clientIp, _clientPort, MDIUNIQUEID); }
        }

        public int CodigoSeguimento
        {
            get { using (var server = LicenceServer) return server.GetInfoSegment(_clientIp, _clientPort, MDIUNIQUEID); }
        }

        /// <summary> Descrição do segmento do cliente (o código devolvido pelo License Server). </summary>
        public string SegmentDescription => CodigoSeguimento.ToString();

        public int SerieProduto
        {
            get { using (var server = LicenceServer) return server.GetInfoSerie(_clientIp, _clientPort, MDIUNIQUEID); }
        }

        public int Version
        {
            get { using (var server = LicenceServer) return server.GetVersion(_clientIp, _clientPort, MDIUNIQUEID); }
        }

        public string VALRELINId
        {
            get { using (var server = LicenceServer) return server.GetValrelinId(_clientIp, _clientPort, MDIUNIQUEID); }
        }

        public string ActivationToken
        {
            get { using (var server = LicenceServer) return server.GetActivationToken(_clientIp, _clientPort, MDIUNIQUEID); }
        }

        public string LocalId
        {
            get { using (var server = LicenceServer) return server.GetLocalId(_clientIp, _clientPort, MDIUNIQUEID); }
        }

        public SOLRITRALicenseInfoTokenDTO InfoToken
        {
            get { using (var server = LicenceServer) return server.GetInfoToken(); }
        }

        #endregion Properties

        #region Methods

        public string GetLicenceSegmentIdentify(string sistema)
        {
            return CodSegments.GetSegment(sistema);
        }

        public string GetProductId(string sistema)
        {
            return BrilemexProduct.GetProductName(sistema);
        }

        public SOLRITRAContingencyProviderType GetContingencyProviderType()
        {
            using (var server = LicenceServer)
                return server.GetContingencyProviderType();
        }

        /// <summary> Sistema da action (o do seu ActionInfo) ou, sem ele, o sistema informado. </summary>
        protected string GetModule(string sistema, SOLRITRAAction action)
        {
            string module = action?.Module;
            return string.IsNullOrEmpty(module) ? sistema : module;
        }

        /// <summary> Nome da rotina informado ao License Server: o tipo da action. </summary>
        protected string GetActionName(SOLRITRAAction action)
        {
            return action?.GetType().Name ?? string.Empty;
        }

        /// <summary> Slot de licença do sistema (<see cref="SOLRITRALicenseConstants.Slots"/>); sem slot, erro. </summary>
        protected int GetLicenseSlot(string module)
        {
            if (module != null && SOLRITRALicenseConstants.Slots.TryGetValue(module, out int slot))
                return slot;
            throw new SOLRITRAApplicationException(string.Format("Sistema '{0}' sem slot de licença.", module));
        }

        private static int CalcUniqueId(string user)
        {
            var hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(CLIENTMACHINE + DOMAIN + user));

            var sum = 0;
            for (var i = 0; i < hash.Length; i++)
                sum += hash[i] * (0x100 * (i + 1));

            return sum;
        }

        private static string GetLocalIp()
        {
            try
            {
                var address = Dns.GetHostAddresses(Dns.GetHostName())
                    .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a));
                return (address ?? IPAddress.Loopback).ToString();
            }
            catch (SocketException)
            {
                return IPAddress.Loopback.ToString();
            }
        }

        #endregion Methods
    }
}
