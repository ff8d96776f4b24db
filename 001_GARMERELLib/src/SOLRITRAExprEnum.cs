namespace GARMEREL.Lib
{
    /// <summary>
    /// Ambiente em que o SOLRITRAExprParser avalia a expressão.
    /// </summary>
    public enum SOLRITRAExprEnum
    {
        /// <summary>
        /// Ambiente padrão: a propriedade de um objeto é um identificador simples.
        /// </summary>
        Unknown,
        /// <summary>
        /// Workflow: a propriedade de um objeto pode conter '.' (ex.: OBJ.TABELA.CAMPO).
        /// </summary>
        WorkFlow
    }
}
