namespace GARMEREL.Lib
{
    /// <summary>
    /// Funções matemáticas do avaliador de expressão (MathExpression).
    /// </summary>
    internal enum MathOperator
    {
        /// <summary>
        /// TRUNC(valor) - parte inteira, sem arredondar.
        /// </summary>
        Trunc,
        /// <summary>
        /// ROUND(valor) - arredonda para o inteiro mais próximo.
        /// </summary>
        Round,
        /// <summary>
        /// ABS(valor) - valor absoluto.
        /// </summary>
        Abs,
        /// <summary>
        /// ARCTAN(valor) - arco tangente.
        /// </summary>
        ArcTan,
        /// <summary>
        /// COS(valor) - cosseno.
        /// </summary>
        Cos,
        /// <summary>
        /// EXP(valor) - e elevado ao valor.
        /// </summary>
        Exp,
        /// <summary>
        /// FRAC(valor) - parte fracionária.
        /// </summary>
        Frac,
        /// <summary>
        /// INT(valor) - parte inteira.
        /// </summary>
        Int,
        /// <summary>
        /// LOG(valor) - logaritmo natural.
        /// </summary>
        Log,
        /// <summary>
        /// PI() - número pi.
        /// </summary>
        Pi,
        /// <summary>
        /// SIN(valor) - seno.
        /// </summary>
        Sin,
        /// <summary>
        /// SQR(valor) - quadrado.
        /// </summary>
        Sqr,
        /// <summary>
        /// SQRT(valor) - raiz quadrada.
        /// </summary>
        Sqrt,
        /// <summary>
        /// POWER(base, expoente) - potência.
        /// </summary>
        Power,
        /// <summary>
        /// RANDOM([limite]) - número inteiro aleatório.
        /// </summary>
        Random
    }
}
