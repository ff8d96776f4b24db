namespace GARMEREL.Lib.SpreadSheet
{
    /// <summary>
    /// Todos os alinhamentos na horizontal possíveis em uma célula da planilha
    /// </summary>
    public enum SpreadSheetCellHorzAlign
    {
        None = 0,
        Left = 1,
        Right = 2,
        Center = 3
    }
}
