using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Entradas do broker (BrokerItem) do Host, gravadas num arquivo (ex.: _Broker.dat) em JSON.
    /// </summary>
    [Serializable]
    public class SOLRITRABrokerData : IRMSBrokerData
    {
        #region Construtor

        /// <summary>
        /// Cria o broker sem nenhuma entrada.
        /// </summary>
        public SOLRITRABrokerData()
        {
            Data = new BrokerDataList();
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// Entradas do broker.
        /// </summary>
        public BrokerData Data { get; set; }

        /// <summary>
        /// Lista das entradas do broker; null se não há <see cref="Data"/>.
        /// </summary>
        public ICollection<BrokerItem> Entries
        {
            get { return Data?.Entries; }
        }

        #endregion

        #region Arquivo

        /// <summary>
        /// Troca as entradas pelas do arquivo informado.
        /// </summary>
        /// <param name="fileName">Arquivo gravado por <see cref="Save"/>.</param>
        public void Read(string fileName)
        {
            List<BrokerItem> entries;
            using (StreamReader reader = new StreamReader(fileName, Encoding.UTF8))
            using (JsonTextReader jsonReader = new JsonTextReader(reader))
            {
                entries = new JsonSerializer().Deserialize<List<BrokerItem>>(jsonReader);
            }

            if (entries == null)
                throw new InvalidDataException("O arquivo do broker " + fileName + " não tem entradas.");

            Data = new BrokerDataList { Entries = entries };
        }

        /// <summary>
        /// Grava as entradas no arquivo informado. Grava primeiro num arquivo temporário, para que uma falha
        /// no meio da gravação não deixe um arquivo pela metade.
        /// </summary>
        /// <param name="fileName">Caminho do arquivo.</param>
        public void Save(string fileName)
        {
            string tempFileName = fileName + ".tmp";
            using (StreamWriter writer = new StreamWriter(tempFileName, false, new UTF8Encoding(false)))
            using (JsonTextWriter jsonWriter = new JsonTextWriter(writer))
            {
                new JsonSerializer().Serialize(jsonWriter, Entries ?? new List<BrokerItem>());
            }

            if (File.Exists(fileName))
                File.Delete(fileName);
            File.Move(tempFileName, fileName);
        }

        #endregion

        public void Dispose()
        {
            Data?.Dispose();
            Data = null;
        }
    }
}
