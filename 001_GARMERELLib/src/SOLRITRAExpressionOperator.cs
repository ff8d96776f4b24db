namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Operador de uma expressão de filtro (SOLRITRAFilterExpression.Operator), gravado em GCONDICAO.OPERADOR
    /// pelo seu símbolo ("=", "&lt;&gt;", "LIKE", "IN"...) ou pelo nome.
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
        LeftJoin,
        Equal,
        NotEqual,
        Greater,
        GreaterOrEqual,
        Less,
        LessOrEqual,
        Like,
        NotLike,
        In,
        NotIn,
        Between,
        IsNull,
        IsNotNull
    }
}
