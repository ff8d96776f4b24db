using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using GARMEREL.Lib.ConfigOptions;
using GARMEREL.Lib.Server;

namespace GARMEREL.Lib.Update
{
    /// <summary>
    /// Servidor de atualização do Host ("SOLRITRAUpdateServer"), que o SOLRITRAHostUpdateHandler chama antes do login:
    /// entrega os arquivos da pasta do Host. A camada Server são os arquivos da pasta do Host; Client e Web, os das
    /// subpastas Client e Web dela. Os caminhos são relativos à pasta do Host (é o nome pedido no download), e nada fora
    /// dela é entregue. Ativo com UPDATESERVERENABLED; UPDATECACHEPATH é a pasta de cache dos clientes.
    /// </summary>
    [SOLRITRAServerInfo()]
    public class SOLRITRAUpdateServer : SOLRITRAServer, IRMSUpdateServer
    {
        #region Variáveis

        private static readonly ConcurrentDictionary<Guid, DateTime> Tickets = new ConcurrentDictionary<Guid, DateTime>();

        private static string PastaDoHost
        {
            get { return Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory); }
        }

        #endregion

        #region IRMSUpdateServer

        public string GetDownloadCachePath()
        {
            return Settings.Default.GetValue<string>(RMSCONFIGOPTIONSENUM.UPDATECACHEPATH) ?? string.Empty;
        }

        public bool IsInitialized()
        {
            return Settings.Default.GetValue<bool>(RMSCONFIGOPTIONSENUM.UPDATESERVERENABLED);
        }

        public SOLRITRAUpdateFileList LoadFileList(SOLRITRAUpdateLayer layer)
        {
            string pasta = layer == SOLRITRAUpdateLayer.Server ? PastaDoHost : Path.Combine(PastaDoHost, layer.ToString());
            var lista = new SOLRITRAUpdateFileList();
            if (!Directory.Exists(pasta))
                return lista;
            var arquivos = layer == SOLRITRAUpdateLayer.Server ? Directory.GetFiles(pasta) : Directory.GetFiles(pasta, "*", SearchOption.AllDirectories);
            foreach (string arquivo in arquivos.OrderBy(a => a, StringComparer.OrdinalIgnoreCase))
                lista.Add(SOLRITRAUpdateFile.FromDisk(PastaDoHost, arquivo.Substring(PastaDoHost.Length).TrimStart(Path.DirectorySeparatorChar)));
            return lista;
        }

        /// <summary>
        /// Indica que o cliente já tem a camada como está no Host: o hash que ele informa é o da lista de arquivos da camada
        /// (MD5 das linhas "caminho|hash" dos arquivos); com ele igual, a atualização rápida dispensa a comparação arquivo a arquivo.
        /// </summary>
        public bool HasFastUpdate(SOLRITRAUpdateLayer layer, string hashClient)
        {
            string linhas = string.Join("\n", LoadFileList(layer).Select(f => f.FilePath + "|" + f.Hash));
            using (var md5 = MD5.Create())
                return string.Equals(BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(linhas))).Replace("-", string.Empty), hashClient, StringComparison.OrdinalIgnoreCase);
        }

        public Guid BeginDownload()
        {
            Guid ticket = Guid.NewGuid();
            Tickets[ticket] = DateTime.Now;
            return ticket;
        }

        /// <summary>
        /// Até count bytes do arquivo a partir de offset (menos que count no fim do arquivo).
        /// </summary>
        public byte[] Download(string fileName, long offset, int count)
        {
            string caminho = Path.GetFullPath(Path.Combine(PastaDoHost, fileName ?? string.Empty));
            if (!caminho.StartsWith(PastaDoHost, StringComparison.Ordinal) || !File.Exists(caminho))
                throw new FileNotFoundException("Arquivo não encontrado na pasta do Host: " + fileName);

            using (var stream = new FileStream(caminho, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Position = Math.Min(offset, stream.Length);
                var buffer = new byte[Math.Min(count, stream.Length - stream.Position)];
                int lidos = 0;
                while (lidos < buffer.Length)
                    lidos += stream.Read(buffer, lidos, buffer.Length - lidos);
                return buffer;
            }
        }

        public byte[] Download(Guid ticketId, string fileName, long offset, int count)
        {
            if (!Tickets.ContainsKey(ticketId))
                throw new SOLRITRAValidateException("Ticket de download inválido ou já encerrado.");
            return Download(fileName, offset, count);
        }

        public void EndDownload(Guid ticketId)
        {
            DateTime inicio;
            Tickets.TryRemove(ticketId, out inicio);
        }

        #endregion
    }
}
