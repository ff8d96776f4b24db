/*
 * Current builds a new SOLRITRAFluentFactory on every access, never a shared one.
 */
namespace GARMEREL.Lib;

public class SOLRITRAFluentFactory
{
    #region PROPERTIES
    public static SOLRITRAFluentFactory Current => new SOLRITRAFluentFactory();
    #endregion
}
