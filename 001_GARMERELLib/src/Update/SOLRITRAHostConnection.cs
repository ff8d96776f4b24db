using System;

namespace GARMEREL.Lib.Update
{
    /// <summary>
    /// Endereço TCP de um host: usado para criar um servidor num host que não é o configurado no broker
    /// (ex.: o servidor de atualização).
    /// </summary>
    [Serializable]
    public class SOLRITRAHostConnection
    {
        #region Construtor

        /// <summary>
        /// Cria a conexão com o host.
        /// </summary>
        /// <param name="address">Nome ou IP do host.</param>
        /// <param name="port">Porta TCP do host.</param>
        public SOLRITRAHostConnection(string address, int port)
        {
            if (string.IsNullOrWhiteSpace(address))
                throw new ArgumentException("O endereço do host deve ser informado.", nameof(address));
            if (port <= 0 || port > 65535)
                throw new ArgumentOutOfRangeException(nameof(port), port, "Porta do host inválida.");

            Address = address.Trim();
            Port = port;
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// Nome ou IP do host.
        /// </summary>
        public string Address { get; private set; }

        /// <summary>
        /// Porta TCP do host.
        /// </summary>
        public int Port { get; private set; }

        #endregion
    }
}
