/*
 * Uses the same Json.NET setup as the BSON base but writes and reads JSON text. Serialize hands
 * the written string to KVSValue, and both Deserialize overloads first decode the stored bytes as
 * UTF-8.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using Encoding = System.Text.Encoding;

namespace GARMEREL.Lib.KVStorage.Serialization
{
    public class NSJsonSerializer : NSBsonSerializer
    {
        public override KVSValue Serialize(object serializeble, Type type)
        {
            KVSValue serialized;

            JsonSerializer serializer = null;
            StringWriter stringWriter = new StringWriter();
            try
            {
                serializer = this.GetJsonSerializer();
                using (JsonWriter writer = new JsonTextWriter(stringWriter))
                {
                    serializer.Serialize(writer, serializeble, type);
                }
                // The string is taken after the JsonTextWriter is disposed, so the full text has
                // been flushed into the StringWriter.
                serialized = stringWriter.ToString();
            }
            finally
            {
                if (serializer != null)
                    serializer.Error -= this.Serializer_Error;
            }

            return serialized;
        }

        public override object Deserialize(Type type, byte[] serialized)
        {
            object objectDeserialized;

            // Invalid UTF-8 bytes turn into replacement characters here rather than throwing.
            string text = Encoding.UTF8.GetString(serialized);
            JsonSerializer serializer = null;
            StringReader stringReader = new StringReader(text);
            try
            {
                serializer = this.GetJsonSerializer();
                using (var reader = new JsonTextReader(stringReader))
                {
                    // The type argument decides the result: a class gets a populated instance,
                    // while typeof(object) gives JObject, JArray or primitive values. Empty text
                    // yields null.
                    objectDeserialized = serializer.Deserialize(reader, type);
                } 
            }
            finally
            {
                if (serializer != null)
                    serializer.Error -= this.Serializer_Error;
            }

            return objectDeserialized;
        }

        public override T Deserialize<T>(byte[] serialized)
        {
            T objectDeserialized;

            string text = Encoding.UTF8.GetString(serialized);
            StringReader stringReader = new StringReader(text);
            using (var reader = new JsonTextReader(stringReader))
            {
                var serializer = this.GetJsonSerializer();
                objectDeserialized = serializer.Deserialize<T>(reader);
            }

            return objectDeserialized;
        }
    }
}
