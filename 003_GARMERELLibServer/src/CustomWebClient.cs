using System;
using System.Net;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// WebClient com tempo limite: o WebClient padrão espera até 100 segundos por uma resposta.
    /// </summary>
    public class CustomWebClient : WebClient
    {
        private readonly int timeout;

        #region Construtor

        /// <summary>
        /// Cria o cliente.
        /// </summary>
        /// <param name="timeout">Tempo limite de cada requisição, em milissegundos.</param>
        public CustomWebClient(int timeout)
        {
            if (timeout <= 0)
                throw new ArgumentOutOfRangeException(nameof(timeout), timeout, "O tempo limite deve ser maior que zero.");

            this.timeout = timeout;
        }

        #endregion

        #region Métodos protegidos

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            request.Timeout = timeout;

            // O tempo limite de leitura da resposta também vale para o HttpWebRequest
            if (request is HttpWebRequest httpRequest)
                httpRequest.ReadWriteTimeout = timeout;

            return request;
        }

        #endregion
    }
}
