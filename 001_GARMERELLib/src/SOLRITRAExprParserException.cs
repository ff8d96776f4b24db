using System;
using System.Runtime.Serialization;
using GARMEREL.Lib.Properties;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Erro de sintaxe ou de tipo ao interpretar ou avaliar uma expressão do SOLRITRAExprParser.
    /// </summary>
    [Serializable]
    public class SOLRITRAExprParserException : SOLRITRAApplicationException
    {
        #region Constructors
        public SOLRITRAExprParserException(string message) : base(message) { }

        /// <summary>
        /// Mensagem com parâmetros no formato de string.Format.
        /// </summary>
        public SOLRITRAExprParserException(string message, params string[] args) : base(FormatMessage(message, args)) { }

        private SOLRITRAExprParserException(string message, string[] args, string errorCode) : base(FormatMessage(message, args), errorCode) { }

        public SOLRITRAExprParserException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion

        #region Códigos de erro
        /// <summary>
        /// O operador não se aplica ao tipo do(s) operando(s).
        /// </summary>
        internal static SOLRITRAExprParserException IncompatibleOperator(Operator op, SOLRITRAExprType exprType)
        {
            return new SOLRITRAExprParserException(Resources.SLibOOperador0EIncompativelComOTipo1,
                new string[] { op.ToString(), exprType.ToString() }, nameof(IncompatibleOperator));
        }

        /// <summary>
        /// O tipo do operando não aceita o operador.
        /// </summary>
        internal static SOLRITRAExprParserException IncompatibleTypes(SOLRITRAExprType exprType, Operator op)
        {
            return new SOLRITRAExprParserException(Resources.OTipo0EIncompativelComOOperador1,
                new string[] { exprType.ToString(), op.ToString() }, nameof(IncompatibleTypes));
        }

        /// <summary>
        /// Um tipo não pode ser convertido no outro.
        /// </summary>
        internal static SOLRITRAExprParserException IncompatibleTypes(SOLRITRAExprType exprType1, SOLRITRAExprType exprType2)
        {
            return new SOLRITRAExprParserException(Resources.SLibOTipo0EIncompativelComOTipo1,
                new string[] { exprType1.ToString(), exprType2.ToString() }, nameof(IncompatibleTypes));
        }
        #endregion

        /// <summary>
        /// Formata a mensagem; sem o texto (recurso ausente) mantém ao menos os parâmetros.
        /// </summary>
        private static string FormatMessage(string message, string[] args)
        {
            if (args == null || args.Length == 0)
                return message;
            if (message == null)
                return string.Join(", ", args);
            return string.Format(message, args);
        }
    }
}
