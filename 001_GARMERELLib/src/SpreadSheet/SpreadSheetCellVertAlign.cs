namespace GARMEREL.Lib.SpreadSheet
{
    /// <summary>
    /// Todos os alinhamentos na vertical possíveis em uma célula da planilha
    /// </summary>
    public enum SpreadSheetCellVertAlign
    {
        None = 0,
        Top = 1,
        Bottom = 2,
        Middle = 3
    }
}
