using System;
using System.Diagnostics;
using System.IO;

namespace GARMEREL.Lib.Server.Broker
{
    /// <summary>
    /// Lê o arquivo do broker (gravado por <see cref="IRMSBrokerData.Save"/>) da pasta da aplicação.
    /// As entradas lidas ficam guardadas no AppDomain, sob <see cref="BrokerAppDomainKey"/>.
    /// </summary>
    public class SOLRITRABrokerFileReader
    {
        private readonly string filePath;

        #region Construtor

        /// <summary>
        /// Cria o leitor do arquivo.
        /// </summary>
        /// <param name="fileName">Nome do arquivo, relativo à pasta da aplicação (ou caminho completo).</param>
        public SOLRITRABrokerFileReader(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
                throw new ArgumentException(Properties.Resources.ParametroInvalido, nameof(fileName));

            filePath = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, fileName));
            BrokerAppDomainKey = "$BROKER$" + filePath.ToUpperInvariant();
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// Chave, nos dados do AppDomain, das entradas lidas deste arquivo.
        /// </summary>
        public string BrokerAppDomainKey { get; private set; }

        #endregion

        #region Métodos

        /// <summary>
        /// Retorna as entradas já lidas neste AppDomain ou, se ainda não foram, as do arquivo.
        /// Sem o arquivo, ou com um arquivo que não se consegue ler, retorna um broker vazio (que então é criado de novo).
        /// </summary>
        public IRMSBrokerData LoadBrokerData()
        {
            IRMSBrokerData brokerData = AppDomain.CurrentDomain.GetData(BrokerAppDomainKey) as IRMSBrokerData;
            if (brokerData != null && brokerData.Data != null)
                return brokerData;

            brokerData = new SOLRITRABrokerData();
            if (File.Exists(filePath))
            {
                try
                {
                    brokerData.Read(filePath);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Erro ao ler o arquivo do broker " + filePath + ", ele será criado novamente: " + ex.Message);
                    brokerData = new SOLRITRABrokerData();
                }
            }

            AppDomain.CurrentDomain.SetData(BrokerAppDomainKey, brokerData);
            return brokerData;
        }

        #endregion
    }
}
