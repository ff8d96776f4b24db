namespace GARMEREL.Lib
{
    /// <summary>
    /// Specifies constants that identify the operators used in a statistic field.
    /// </summary>
    internal enum StatisticOperator
    {
        /// <summary>
        /// Statistic Operator Sum
        /// </summary>
        Sum,
        /// <summary>
        /// Statistic Operator Avg
        /// </summary>
        Avg,
        /// <summary>
        /// Statistic Operator Min
        /// </summary>
        Min,
        /// <summary>
        /// Statistic Operator Max
        /// </summary>
        Max,
        /// <summary>
        /// Statistic Operator Count
        /// </summary>
        Count,
        /// <summary>
        /// Statistic Operator Select
        /// </summary>
        Select,
        /// <summary>
        /// Statistic Operator Lookup
        /// </summary>
        Lookup,
        /// <summary>
        /// Statistic Operator IsEmpty
        /// </summary>
        IsEmpty
    }
}
