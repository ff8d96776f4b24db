/*
 * Day flags with one bit each, combined by OR: Monday | Friday is 34.
 */
using System;
using System.Runtime;

namespace GARMEREL.Lib
{
    [Flags]
    public enum Weekdays
    {
        None = 0,
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64
    }
}
