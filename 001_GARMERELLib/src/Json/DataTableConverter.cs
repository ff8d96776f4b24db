using System;
using System.Data;
using Newtonsoft.Json;
using GARMEREL.Lib.KVStorage.Serialization;

namespace GARMEREL.Lib.Json
{
    /// <summary>
    /// Converte um DataTable em uma string JSON/BSON contendo o XML da tabela com o schema,
    /// preservando colunas e tipos (usado pelo cache KVS).
    /// </summary>
    public class DataTableConverter : JsonConverter
    {
        #region JsonConverter

        public override bool CanConvert(Type objectType)
        {
            return typeof(DataTable).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
                writer.WriteNull();
            else
                writer.WriteValue(SerializationHelper.SerializeTable((DataTable)value));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            if (reader.TokenType != JsonToken.String)
                throw new JsonSerializationException(string.Format("Token inesperado ao ler um DataTable: {0}.", reader.TokenType));

            return SerializationHelper.DeserializeTable((string)reader.Value);
        }

        #endregion
    }
}
