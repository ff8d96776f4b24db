namespace GARMEREL.Lib
{
    /// <summary>
    /// Specifies constants that identify the operators used in a string field.
    /// </summary>
    internal enum StringOperator
    {
        /// <summary>
        /// String Operator UPPER
        /// </summary>
        Upper,
        /// <summary>
        /// String Operator LOWER
        /// </summary>
        Lower,
        /// <summary>
        /// String Operator TRIM
        /// </summary>
        Trim,
        /// <summary>
        /// String Operator TRIMEND
        /// </summary>
        TrimEnd,
        /// <summary>
        /// String Operator TRIMSTART
        /// </summary>
        TrimStart,
        /// <summary>
        /// String Operator SUBSTRING
        /// </summary>
        SubString,
        /// <summary>
        /// String Operator PADLEFT
        /// </summary>
        PadLeft,
        /// <summary>
        /// String Operator PADRIGHT
        /// </summary>
        PadRight,
        /// <summary>
        /// String Operator REMOVE
        /// </summary>
        Remove,
        /// <summary>
        /// String Operator REPLACE
        /// </summary>
        Replace,
        /// <summary>
        /// String Operator REPLACEALL
        /// </summary>
        ReplaceAll,
        /// <summary>
        /// String Operator INDEXOF
        /// </summary>
        IndexOf,
        /// <summary>
        /// String Operator LASTINDEXOF
        /// </summary>
        LastIndexOf,
        /// <summary>
        /// String Operator LENGTH
        /// </summary>
        Length,
        /// <summary>
        /// String Operator STARTSWITH
        /// </summary>
        StartsWith,
        /// <summary>
        /// String Operator ENDSWITH
        /// </summary>
        EndsWith,
        /// <summary>
        /// String Operator NEWLINE
        /// </summary>
        NewLine,
        /// <summary>
        /// String Operator STRINGBETWEEN
        /// </summary>
        StringBetween,
        /// <summary>
        /// String Operator FORMAT
        /// </summary>
        Format,
        /// <summary>
        /// String Operator SPLIT
        /// </summary>
        Split,
        /// <summary>
        /// String Operator JOIN
        /// </summary>
        Join
    }
}
