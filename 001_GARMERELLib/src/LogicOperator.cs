namespace GARMEREL.Lib
{
    /// <summary>
    /// Funções lógicas do avaliador de expressão (LogicExpression).
    /// </summary>
    internal enum LogicOperator
    {
        /// <summary>
        /// IF(condição, valorSeVerdadeiro, valorSeFalso)
        /// </summary>
        If
    }
}
