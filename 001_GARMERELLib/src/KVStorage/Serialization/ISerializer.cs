using System;

namespace GARMEREL.Lib.KVStorage.Serialization
{
    /// <summary>
    /// Representa um serializer sendo que todos valores em um cache
    /// devem ser serializados antes de gravar. Os valoes retornados
    /// também devem passar por algum processo serialização para forma
    /// de origem antes de retornar.
    /// </summary>
    public interface ISerializer
    { 
        /// <summary>
        /// Serialize the given object to a string or a byte array.
        /// </summary>
        /// <param name="serializeble">Object to be serialized.</param>
        /// <param name="type">Object's type.</param>
        /// <returns>string or a byte array serialized.</returns>
        KVSValue Serialize(object serializeble, Type type);
        /// <summary>
        /// Deserialize a youse specified object from a string or a byte array.
        /// </summary>
        /// <param name="type">Type to be deserialized</param>
        /// <param name="serialized">Byte array or string to be deserialized</param>
        /// <returns>A object with given type with the values in the string or byte array.</returns>
        object Deserialize(Type type, byte[] serialized);
        /// <summary>
        /// Deserialize a object from a string or a byte array.
        /// </summary>
        /// <param name="serialized">Byte array or string to be deserialized</param>
        /// <typeparam name="T">Object type to be deserialized.</typeparam>
        /// <returns>A object with given type with the values in the string or byte array.</returns>
        T Deserialize<T>(byte[] serialized);

    }
}
