using System.Collections.Generic;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Lista de parêmetros para um função de uma expressão.
    /// </summary>
    public class SOLRITRAExprParameters : List<SOLRITRABaseExpression>
    {

    }
}
