using System;
using System.Configuration;
using System.Threading;
using GARMEREL.Lib.Server;

namespace GARMEREL.Host
{
    /// <summary>
    /// Programa do Host: publica os servidores (SOLRITRAAzureHostService) no endereço das configurações
    /// e roda até receber uma linha na entrada padrão ou um sinal de término.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string address = ConfigurationManager.AppSettings["HOST"] ?? "127.0.0.1";

            using (ManualResetEvent stop = new ManualResetEvent(false))
            using (SOLRITRAAzureHostService host = new SOLRITRAAzureHostService(address))
            {
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                AppDomain.CurrentDomain.ProcessExit += (sender, e) => { try { stop.Set(); } catch (ObjectDisposedException) { } };
                new Thread(() => { if (Console.In.ReadLine() != null) stop.Set(); }) { IsBackground = true }.Start();

                Console.WriteLine("GARMEREL.Host em http://{0}:{1}/ — Enter ou Ctrl+C para parar.", address, ConfigurationManager.AppSettings["HTTPPORT"]);
                stop.WaitOne();
            }
            return 0;
        }
    }
}
