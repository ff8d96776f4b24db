using System;

namespace GARMEREL.Lib
{

    /// <summary>
    /// Estrutura de argumentos passado para os eventos do avaliador de expressão.
    /// </summary>
    public class SOLRITRAExprParserEventArgs : EventArgs
    {
        #region Fields
        /// <summary>
        /// Identificador do evento atual.
        /// </summary>
        public readonly string Identifier;

        /// <summary>
        /// Lista de parâmetrso para ser avaliado na expressão.
        /// </summary>
        public readonly SOLRITRAExprParameters Params;

        /// <summary>
        /// Resultado da avaliação da expressão.
        /// </summary>
        public SOLRITRABaseExpression Result;
        #endregion

        #region Constructor
        /// <summary>
        /// Construtor da classe.
        /// </summary>
        /// <param name="identifier">Identificador do evento atual.</param>
        /// <param name="exprParams">Lista de parâmetrso para ser avaliado na expressão.</param>
        public SOLRITRAExprParserEventArgs(string identifier, SOLRITRAExprParameters exprParams)
        {
            Identifier = identifier;
            Params = exprParams;
        }
        #endregion
    }
}
