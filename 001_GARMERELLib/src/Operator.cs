namespace GARMEREL.Lib
{
    /// <summary>
    /// Operadores do avaliador de expressão.
    /// </summary>
    /// <remarks>
    /// A ordem segue a lista de tokens do SOLRITRAExprParser ("NOT","^","*","/","DIV","MOD","AND","SHL","SHR",
    /// "+","-","OR","XOR","=","&lt;&gt;","&lt;","&gt;","&lt;=","&gt;="): o parser indexa essa lista pelo valor do operador.
    /// </remarks>
    internal enum Operator
    {
        /// <summary>
        /// NOT
        /// </summary>
        Not,
        /// <summary>
        /// ^ (potência)
        /// </summary>
        Exp,
        /// <summary>
        /// *
        /// </summary>
        Mult,
        /// <summary>
        /// / (divisão decimal)
        /// </summary>
        Divide,
        /// <summary>
        /// DIV (divisão inteira)
        /// </summary>
        Div,
        /// <summary>
        /// MOD
        /// </summary>
        Mod,
        /// <summary>
        /// AND
        /// </summary>
        And,
        /// <summary>
        /// SHL
        /// </summary>
        Shl,
        /// <summary>
        /// SHR
        /// </summary>
        Shr,
        /// <summary>
        /// +
        /// </summary>
        Plus,
        /// <summary>
        /// -
        /// </summary>
        Minus,
        /// <summary>
        /// OR
        /// </summary>
        Or,
        /// <summary>
        /// XOR
        /// </summary>
        Xor,
        /// <summary>
        /// =
        /// </summary>
        Equal,
        /// <summary>
        /// &lt;&gt;
        /// </summary>
        NotEqual,
        /// <summary>
        /// &lt;
        /// </summary>
        LessThan,
        /// <summary>
        /// &gt;
        /// </summary>
        GreaterThan,
        /// <summary>
        /// &lt;=
        /// </summary>
        LessThanOrEqual,
        /// <summary>
        /// &gt;=
        /// </summary>
        GreaterThanOrEqual,
        /// <summary>
        /// Nenhum operador (fora da lista de tokens).
        /// </summary>
        None
    }
}
