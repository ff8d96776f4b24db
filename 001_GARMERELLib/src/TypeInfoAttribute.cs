using System;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Descreve um valor de enumerado de funções do avaliador de expressão (ex.: DateOperator, FinancialOperator):
    /// o texto de ajuda e a assinatura da função.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class TypeInfoAttribute : Attribute
    {
        /// <summary>
        /// Descrição da função.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Assinatura da função, ex.: "DAY(value:DATE)".
        /// </summary>
        public string Signature { get; set; }
    }
}
