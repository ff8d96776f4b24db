/*
 * Names the three serialization formats that key-value storage can use.
 */
namespace GARMEREL.Lib.KVStorage.Serialization
{
    public enum SerializationType
    {
        MSDataContract = 0,
        NSJson = 1,
        NSBson = 2
    }
}
