using System;

namespace GARMEREL.Lib.SpreadSheet
{
    /// <summary>
    /// Todas as bordas possíveis em uma célula da planilha
    /// </summary>
    [Flags]
    public enum SpreadSheetCellBorder: int
    {
        None = 0,
        Left = 1,
        Right = 2,
        Top = 4,
        Bottom = 8,
        All = 15
    }
}
