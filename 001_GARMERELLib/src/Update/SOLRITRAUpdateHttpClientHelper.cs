using System.IO;
using System.Net.Http;

namespace GARMEREL.Lib.Update
{
    /// <summary>
    /// Acesso HTTP ao servidor de atualização.
    /// </summary>
    internal static class SOLRITRAUpdateHttpClientHelper
    {
        private static readonly HttpClient _client = new HttpClient();

        #region Métodos
        /// <summary>
        /// Retorna o conteúdo do endereço como texto.
        /// </summary>
        public static string DownloadString(string address)
        {
            using (HttpResponseMessage response = _client.GetAsync(address).Result)
            {
                response.EnsureSuccessStatusCode();
                return response.Content.ReadAsStringAsync().Result;
            }
        }

        /// <summary>
        /// Grava o conteúdo do endereço no arquivo informado.
        /// </summary>
        public static void Download(string address, string fileName)
        {
            using (HttpResponseMessage response = _client.GetAsync(address).Result)
            {
                response.EnsureSuccessStatusCode();
                using (FileStream file = File.Create(fileName))
                    response.Content.CopyToAsync(file).Wait();
            }
        }
        #endregion
    }
}
