using System.Data;

namespace GARMEREL.Lib.Communications
{
    /// <summary>
    /// Conversão de objetos ADO.NET para o formato binário trafegado entre cliente e servidor.
    /// Usa o mesmo formato do <see cref="SOLRITRADataSetSerializer"/> (gravado pelo <see cref="SerializationWriter"/>).
    /// </summary>
    public static class AdoNetHelper
    {
        /// <summary>
        /// Reconstrói o DataSet (tabelas, relações, linhas com estado e valores originais, restrições) a partir
        /// dos bytes gravados pelo serializador de DataSet. Retorna null para dados nulos.
        /// </summary>
        public static DataSet DeserializeDataSet(byte[] data)
        {
            return SOLRITRADataSetSerializer.Deserialize(data);
        }
    }
}
