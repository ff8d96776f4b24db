namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Operador de uma expressão de filtro (SOLRITRAFilterExpression.Operator).
    /// </summary>
    public enum SOLRITRAExpressionOperator
    {
        /// <summary>
        /// Junção interna com outra consulta (QueryStatement).
        /// </summary>
        InnerJoin,
        /// <summary>
        /// Junção externa à esquerda com outra consulta (QueryStatement).
        /// </summary>
        LeftJoin
    }
}
