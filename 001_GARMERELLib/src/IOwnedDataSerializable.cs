/*
 * Lets a type write and read its own data along with a context object.
 */
namespace GARMEREL.Lib
{
    public interface IOwnedDataSerializable
    {
        void SerializeOwnedData(SerializationWriter writer, object context);
        void DeserializeOwnedData(SerializationReader reader, object context);
    }
}
