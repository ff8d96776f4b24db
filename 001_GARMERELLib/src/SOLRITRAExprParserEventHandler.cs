namespace GARMEREL.Lib
{
    /// <summary>
    /// Evento do SOLRITRAExprParser para funções e objetos customizados: o tratador preenche e.Result.
    /// </summary>
    /// <param name="sender">O avaliador de expressão.</param>
    /// <param name="e">Identificador, parâmetros e resultado.</param>
    public delegate void SOLRITRAExprParserEventHandler(object sender, SOLRITRAExprParserEventArgs e);
}
