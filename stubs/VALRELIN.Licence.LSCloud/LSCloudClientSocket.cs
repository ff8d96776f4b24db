// Stand-in de VALRELIN.Licence.LSCloud.LSCloudClientSocket, o cliente por socket do License Server do fabricante
// (produto do fabricante, que nenhum registro serve). Este stand-in não reconstrói o License Server: SEMPRE RECUSA.
// - Endereço fora desta máquina: nenhuma conexão é feita; toda operação falha como sem License Server
//   (LSCloudClientSocketException).
// - Endereço desta máquina: nenhuma licença é concedida. O pedido de licença (LS000) e o de CSRT devolvem o erro
//   "sem licença"; versão, renovação, liberação e métricas devolvem código negativo; total de licenças é 0;
//   informações, saldo on demand, token e data de contrato falham como sem License Server; cada SetInfo
//   (LS001, LS002, LS003, LS006, LS007) devolve a sua recusa.
using System;
using System.Linq;
using System.Net;
using Newtonsoft.Json;

namespace VALRELIN.Licence.LSCloud
{
    public class LSCloudClientSocket : ILSCloudClient
    {
        #region Constantes
        /// <summary> Código de erro de toda recusa deste stand-in. </summary>
        public const int NoLicenceErrorCode = -1;
        #endregion

        #region Campos
        private readonly string _serverIp;
        private readonly int _serverPort;
        #endregion

        #region Construtores
        public LSCloudClientSocket(string serverIp, int serverPort, string clientIP, int clientPort, int MDIThreadId, int threadId,
            string usuario, byte[] credential)
        {
            _serverIp = serverIp;
            _serverPort = serverPort;
            ClientIP = clientIP;
            ClientPort = clientPort;
            this.MDIThreadId = MDIThreadId;
            ThreadId = threadId;
            User = usuario;
            Credential = credential;
        }
        #endregion

        #region Propriedades
        public byte[] Credential { get; private set; }
        public string ClientIP { get; private set; }
        public int ClientPort { get; private set; }
        public int MDIThreadId { get; private set; }
        public int ThreadId { get; private set; }
        public string User { get; private set; }
        #endregion

        #region Operações
        public string LSGetLicense(LSRequest request)
        {
            EnsureLocal();
            return Refusal("LS000", $"Nenhuma licença disponível para o slot {request?.moduleId}.");
        }

        public string LSGetCSRT(string uf)
        {
            EnsureLocal();
            return JsonConvert.SerializeObject(new LSgetCSRTResponse { error = Error("CSRT", $"Nenhum CSRT licenciado para a UF {uf}.") });
        }

        public string LSSetInfo<T>(T request)
        {
            EnsureLocal();
            var code = typeof(T).Name.Replace("LSSetInfo", string.Empty).Replace("Request", string.Empty).Replace("_V2", string.Empty);
            return Refusal(code, "Informação recusada: sem licença.");
        }

        public int LSGetVersion() { EnsureLocal(); return NoLicenceErrorCode; }
        public int LSRenewLicense() { EnsureLocal(); return NoLicenceErrorCode; }
        public int LSReleaseLicense() { EnsureLocal(); return NoLicenceErrorCode; }
        public int LSSendMetric(string metrics) { EnsureLocal(); return NoLicenceErrorCode; }
        public int LSGetTotal(int slot) { EnsureLocal(); return 0; }

        public string LSGetInfo(LSGetInfoRequest request) { throw NoServer($"getInfo '{request?.information}'"); }
        public string LSGetActivationToken(LSGetInfoRequest request) { throw NoServer("activationToken"); }
        public int LSGetOnDemand(LSOnDemandRequest request) { throw NoServer($"onDemand do slot {request?.moduleId}"); }
        public DateTime LSGetContractDate() { throw NoServer("contractDate"); }

        public void Dispose() { }
        #endregion

        #region Auxiliares
        private static string Refusal(string code, string message)
        {
            return JsonConvert.SerializeObject(new LSResponse { sucessful = false, error = Error(code, message), pendent = new System.Collections.Generic.List<Pendent>() });
        }

        private static LSError Error(string code, string message)
        {
            var text = $"{code}: {message} (License Server stand-in: sem licença)";
            return new LSError { errorCode = NoLicenceErrorCode, description = new LSMessage { pt = text, en = text, es = text } };
        }

        private LSCloudClientSocketException NoServer(string operation)
        {
            return new LSCloudClientSocketException($"License Server {_serverIp}:{_serverPort} indisponível ({operation}).");
        }

        /// <summary> Nenhum endereço fora desta máquina é contatado. </summary>
        private void EnsureLocal()
        {
            if (!IsLocal(_serverIp))
                throw NoServer("endereço fora desta máquina");
        }

        private static bool IsLocal(string host)
        {
            if (string.IsNullOrWhiteSpace(host))
                return false;
            if (string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase)
                || string.Equals(host, Dns.GetHostName(), StringComparison.OrdinalIgnoreCase))
                return true;
            if (!IPAddress.TryParse(host, out var address))
                return false;
            if (IPAddress.IsLoopback(address))
                return true;
            try
            {
                return Dns.GetHostAddresses(Dns.GetHostName()).Contains(address);
            }
            catch (System.Net.Sockets.SocketException)
            {
                return false;
            }
        }
        #endregion
    }
}
