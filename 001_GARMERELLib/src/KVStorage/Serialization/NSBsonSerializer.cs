/*
 * Converts objects to and from BSON byte arrays using Json.NET. Every call gets a fresh
 * JsonSerializer from GetJsonSerializer, which adds DataTable and DataSet converters and attaches
 * Serializer_Error so that some conversion errors are skipped instead of thrown. Serialize and the
 * type-based Deserialize detach that handler in a finally block. Both Deserialize overloads tell
 * the BSON reader whether the root is an array, judged from the target type's contract.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using GARMEREL.Lib.Json;
using System;
using System.IO;
using Newtonsoft.Json.Serialization;

namespace GARMEREL.Lib.KVStorage.Serialization
{
    public class NSBsonSerializer : ISerializer
    {
        public virtual KVSValue Serialize(object serializeble, Type type)
        {
            KVSValue serialized;
            JsonSerializer serializer = null;
            try
            {
                serializer = this.GetJsonSerializer();
                using (MemoryStream stream = new MemoryStream())
                {
                    using (BsonWriter writer = new BsonWriter(stream))
                    {
                        serializer.Serialize(writer, serializeble, type);
                    }
                    // The bytes are taken after the writer's using block ends, so its output has
                    // been written to the stream, and MemoryStream.ToArray still works if the
                    // writer closed the stream.
                    serialized = stream.ToArray();
                }
            }
            finally
            {
                // This runs even when serialization throws.
                if (serializer != null) serializer.Error -= this.Serializer_Error;
            }

            return serialized;
        }

        public virtual object Deserialize(Type type, byte[] serialized)
        {
            object objectDeserialized;

            JsonSerializer serializer = null;
            try
            {
                serializer = this.GetJsonSerializer();
                using (MemoryStream stream = new MemoryStream(serialized))
                {
                    using (BsonReader writer = new BsonReader(stream))
                    {
                        // BSON stores a root array as a document, so reading a collection type
                        // such as List<int> needs this flag; it is set only when the resolved
                        // contract is a JsonArrayContract.
                        writer.ReadRootValueAsArray = serializer.ContractResolver.ResolveContract(type) is JsonArrayContract;
                        objectDeserialized = serializer.Deserialize(writer, type);
                    }
                }
            }
            finally
            {
                if (serializer != null) serializer.Error -= this.Serializer_Error;
            }

            return objectDeserialized;
        }
        public virtual T Deserialize<T>(byte[] serialized)
        {
            T objectDeserialized;
            using (MemoryStream stream = new MemoryStream(serialized))
            {
                using (BsonReader writer = new BsonReader(stream))
                {
                    JsonSerializer serializer = this.GetJsonSerializer();
                    writer.ReadRootValueAsArray = serializer.ContractResolver.ResolveContract(typeof(T)) is JsonArrayContract;
                    objectDeserialized = serializer.Deserialize<T>(writer);
                }
            }

            return objectDeserialized;
        }

        /// <summary>
        /// A new serializer is built on each call, so converters and handlers never carry over
        /// between calls.
        /// </summary>
        protected JsonSerializer GetJsonSerializer()
        {
            JsonSerializer serializer = new JsonSerializer();
            serializer.Converters.Add(new DataTableConverter());
            serializer.Converters.Add(new DataSetConverter());
            serializer.Error += this.Serializer_Error;
            return serializer;
        }

        /// <summary>
        /// An error is marked handled only when its inner exception is a NullReferenceException, or
        /// an ArgumentException whose ParamName is "enumType"; any other error is left unhandled
        /// and Json.NET rethrows it.
        /// </summary>
        protected void Serializer_Error(object sender, Newtonsoft.Json.Serialization.ErrorEventArgs e)
        {
            if (e.ErrorContext.Error.InnerException != null)
            {
                if (e.ErrorContext.Error.InnerException is NullReferenceException)
                {
                    e.ErrorContext.Handled = true;
                }
                else if (e.ErrorContext.Error.InnerException is ArgumentException)
                {
                    ArgumentException exception = (ArgumentException)e.ErrorContext.Error.InnerException;
                    if ("enumType".Equals(exception.ParamName))
                        e.ErrorContext.Handled = true;
                }
            }
        }
    }
}
