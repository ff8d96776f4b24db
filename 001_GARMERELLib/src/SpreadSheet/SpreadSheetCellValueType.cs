namespace GARMEREL.Lib.SpreadSheet
{
    /// <summary>
    /// Tipo de valor em uma célula da planilha
    /// </summary>
    public enum SpreadSheetCellValueType
    {
        /// <summary>
        /// Não inicializado
        /// </summary>
        None = 0,

        /// <summary>
        /// Campo do tipo númerico
        /// </summary>
        Numeric = 1,

        /// <summary>
        /// Campo do tipo data
        /// </summary>
        Date = 2
    }
}
