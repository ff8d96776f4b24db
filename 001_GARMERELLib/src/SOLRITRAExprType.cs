namespace GARMEREL.Lib
{
    /// <summary>
    /// Tipos de resultado de uma expressão do avaliador (SOLRITRAExprParser).
    /// </summary>
    /// <remarks>
    /// A ordem dos valores é usada nas comparações: um tipo menor lê os maiores
    /// (CanReadAs) e o tipo comum de dois operandos é o menor deles (GetCommomType).
    /// Object é tratado à parte; Undefined (operando nulo) fica por último para
    /// que o tipo comum seja sempre o do outro operando.
    /// Os nomes também são as funções de conversão de tipo (TypeCast), ex.: INTEGER('10').
    /// </remarks>
    public enum SOLRITRAExprType
    {
        /// <summary>
        /// Objeto qualquer (propriedades lidas com '.').
        /// </summary>
        Object,
        /// <summary>
        /// Texto.
        /// </summary>
        String,
        /// <summary>
        /// Data/hora.
        /// </summary>
        DateTime,
        /// <summary>
        /// Número decimal.
        /// </summary>
        Decimal,
        /// <summary>
        /// Número inteiro.
        /// </summary>
        Integer,
        /// <summary>
        /// Valor de enumerado (lido como inteiro).
        /// </summary>
        Enum,
        /// <summary>
        /// Lógico.
        /// </summary>
        Boolean,
        /// <summary>
        /// Tipo desconhecido: operando nulo.
        /// </summary>
        Undefined
    }
}
