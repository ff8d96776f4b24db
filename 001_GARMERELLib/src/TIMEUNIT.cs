using System;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Enum for time units
    /// </summary>
    public enum TIMEUNIT
    {

        /// <summary>
        /// Miliseconds
        /// </summary>
        MILISECONDS,

        /// <summary>
        /// Seconds
        /// </summary>
        SECONDS,

        /// <summary>
        /// Minutes
        /// </summary>
        MINUTES,

        /// <summary>
        /// Hours
        /// </summary>
        HOURS

    }

}
