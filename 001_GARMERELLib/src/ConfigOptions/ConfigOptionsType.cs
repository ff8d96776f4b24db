/*
 * Lists the value kinds of a configuration option, numbered 0 to 3.
 */
namespace GARMEREL.Lib.ConfigOptions
{
    public enum ConfigOptionsType
    {
        Boolean,
        Text,
        Numeric,
        SpecifiedValues
    }
}
