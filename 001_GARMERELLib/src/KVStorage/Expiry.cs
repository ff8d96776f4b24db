namespace GARMEREL.Lib.KVStorage
{ 
    /// <summary>
    /// Specifies the time for a key to expire in Cache.
    /// </summary>
    public enum Expiry : long
    {
        Minut10 = 10 * 60,
        Minuts30 = 30 * 60,
        Hour1 = 60 * 60,
        Hours6 = 60 * 60 * 6,
        Hours12 = 60 * 60 * 12,
        Hours24 = 60 * 60 * 24,
        Day1 = 60 * 60 * 24,
        Days7 = 60 * 60 * 24 * 7,
        Days15 = 60 * 60 * 24 * 15,
        Days30 = 60 * 60 * 24 * 30,
        Month3 = 60 * 60 * 24 * 30 * 3,

        /// <summary>
        /// No expire
        /// </summary>
        Never = 0,
    }
}
