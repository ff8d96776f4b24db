using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace GARMEREL.Lib.ImpExp
{
    /// <summary>
    /// Conteúdo de um arquivo de importação/exportação: os itens, gravados em sequência pelo BinaryFormatter
    /// (um arquivo de um item é o próprio item serializado, como a importação o lê).
    /// </summary>
    [DataContract(Namespace = "http://www.valrelin.com/")]
    public class SOLRITRAImpExpData
    {
        #region Construtor

        public SOLRITRAImpExpData()
        {
            ImpExpItems = new List<SOLRITRAImpExpDataItem>();
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// Itens do arquivo.
        /// </summary>
        [DataMember]
        public List<SOLRITRAImpExpDataItem> ImpExpItems { get; private set; }

        #endregion

        #region Métodos

        /// <summary>
        /// Conteúdo binário do arquivo com os itens.
        /// </summary>
        public byte[] Export()
        {
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                foreach (SOLRITRAImpExpDataItem item in ImpExpItems)
                    formatter.Serialize(stream, item);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Lê os itens de um conteúdo gerado por <see cref="Export"/>.
        /// </summary>
        public static SOLRITRAImpExpData Import(byte[] content)
        {
            var data = new SOLRITRAImpExpData();
            var formatter = new BinaryFormatter() { Binder = new GARMEREL.Lib.Communications.SOLRITRAProductTypeBinder() };
            using (var stream = new MemoryStream(content))
            {
                while (stream.Position < stream.Length)
                    data.ImpExpItems.Add((SOLRITRAImpExpDataItem)formatter.Deserialize(stream));
            }
            return data;
        }

        #endregion
    }
}
