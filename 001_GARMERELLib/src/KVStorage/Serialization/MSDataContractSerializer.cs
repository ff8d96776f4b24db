/*
 * Stores and restores objects as DataContractSerializer XML bytes. Every call builds a fresh
 * serializer with a SOLRITRADataContractResolver, so both directions resolve types the same way.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using GARMEREL.Lib.Communications;
using GARMEREL.Lib.Json;

namespace GARMEREL.Lib.KVStorage.Serialization
{
    public class MSDataContractSerializer : ISerializer
    {
        public KVSValue Serialize(object serializeble, Type type)
        {
            var settings = new DataContractSerializerSettings();
            settings.DataContractResolver = new SOLRITRADataContractResolver();

            DataContractSerializer serializer = new DataContractSerializer(type, settings);

            KVSValue serialized;
            using (MemoryStream stream = new MemoryStream())
            {
                // The declared type, not the object's runtime type, is the root contract. A
                // runtime subtype must be resolvable through the resolver, or the write fails.
                serializer.WriteObject(stream, serializeble);
                stream.Position = 0;
                serialized = stream.ToArray();
            }

            return serialized;
        }
        public object Deserialize(Type type, byte[] serialized)
        {
            var settings = new DataContractSerializerSettings();
            settings.DataContractResolver = new SOLRITRADataContractResolver();

            DataContractSerializer serializer = new DataContractSerializer(type, settings);

            object obj;

            // The bytes must hold XML written for the same root type; a different root throws from
            // ReadObject.
            using (MemoryStream stream = new MemoryStream(serialized))
            {
                obj = serializer.ReadObject(stream);
            }

            return obj;
        }

        public T Deserialize<T>(byte[] serialized)
        {
            Type type = typeof(T);
            object obj = this.Deserialize(type, serialized);
            return (T)obj;
        }
    }
}
