/*
 * AlwaysAsArray is an alias of WriteArray, so both equal 1.
 */
namespace GARMEREL.Lib
{
    public enum SingleRowHandling
    {
        Default = 0,
        WriteArray = 1,
        AlwaysAsArray = WriteArray
    }
}
