/*
 * Three time formats numbered 0 to 2; TimeOfDay is the default.
 */
namespace GARMEREL.Lib
{
    public enum TypeTime
    {
        TimeOfDay,
        TimeOfDay24,
        HoursAmount
    }
}
