using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Utilitários de rede.
    /// </summary>
    public static class SOLRITRANetUtils
    {
        /// <summary>
        /// Retorna o primeiro endereço IPv4 da máquina, ou o de loopback se ela não tiver outro.
        /// </summary>
        public static string GetFirstIpv4Ip()
        {
            IPAddress address = Dns.GetHostAddresses(Dns.GetHostName())
              .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a));
            return (address ?? IPAddress.Loopback).ToString();
        }
    }
}
