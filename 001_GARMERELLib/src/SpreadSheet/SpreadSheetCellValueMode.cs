namespace GARMEREL.Lib.SpreadSheet
{
    /// <summary>
    /// Lista de opções que indica como os dados serão preenchidos
    /// </summary>
    public enum SpreadSheetCellValueMode
    {
        /// <summary>
        /// Não inicializado
        /// </summary>
        None = 0, 

        /// <summary>
        /// O valor da propriedade é uma fórmula para excel
        /// </summary>
        Formula = 1,

        /// <summary>
        /// O valor da propriedade é o nome da coluna. O valor será preenchido na posição da propriedade a partir de uma fonte de dados
        /// </summary>
        Binding = 2,

        /// <summary>
        /// O valor da propriedade é o dado a ser preenchido na planilha
        /// </summary>
        Value = 3

    }
}
