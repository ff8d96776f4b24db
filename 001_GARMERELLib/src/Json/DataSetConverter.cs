using System;
using System.Data;
using Newtonsoft.Json;
using GARMEREL.Lib.KVStorage.Serialization;

namespace GARMEREL.Lib.Json
{
    /// <summary>
    /// Converte um DataSet em uma string JSON/BSON contendo o XML do DataSet com o schema,
    /// preservando tabelas, tipos das colunas e relacionamentos (usado pelo cache KVS).
    /// </summary>
    public class DataSetConverter : JsonConverter
    {
        #region JsonConverter

        public override bool CanConvert(Type objectType)
        {
            return typeof(DataSet).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
                writer.WriteNull();
            else
                writer.WriteValue(SerializationHelper.SerializeDataSet((DataSet)value));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            if (reader.TokenType != JsonToken.String)
                throw new JsonSerializationException(string.Format("Token inesperado ao ler um DataSet: {0}.", reader.TokenType));

            DataSet dataSet = SerializationHelper.DeserializeDataSet((string)reader.Value);

            // DataSets tipados: os dados são trazidos para uma instância do tipo pedido
            if (objectType != typeof(DataSet) && !objectType.IsAbstract)
            {
                DataSet typed = (DataSet)Activator.CreateInstance(objectType);
                typed.Merge(dataSet, false, MissingSchemaAction.AddWithKey);
                dataSet.Dispose();
                dataSet = typed;
            }

            return dataSet;
        }

        #endregion
    }
}
