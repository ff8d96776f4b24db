using System;

namespace GARMEREL.Lib
{

    /// <summary>
    /// Attribute para alocar um tipo de SOLRITRAFunctionExpression como um operador do avaliador de expressão.
    /// </summary>
    internal class FunctionOperatorAttribute : Attribute
    {
        internal FunctionOperatorAttribute(Type operatorType)
        {
            _operatorType = operatorType;
        }

        internal Type OperatorType
        {
            get { return _operatorType; }
        }
        private Type _operatorType = null;
    }

}
