namespace GARMEREL.Lib
{

    /// <summary>
    /// Classe com o tipo base de função para ser analisado pelo avaliador de expressão.
    /// </summary>
    internal abstract class SOLRITRAFunctionExpression : SOLRITRABaseExpression
    {
        /// <summary>
        /// Construtor da classe.
        /// </summary>
        /// <param name="expParams">Lista de parâmetros para ser passados ao avaliador de expressão.</param>
        public SOLRITRAFunctionExpression(SOLRITRAExprParameters expParams)
        {
            _parameterList = expParams;
        }

        #region Private attributes
        private SOLRITRAExprParameters _parameterList = null;
        #endregion

        #region Public methods

        /// <summary>
        /// Obtém os parâmetros definidos no construtor desta classe.
        /// </summary>
        public SOLRITRAExprParameters Params
        {
            get
            {
                if (_parameterList == null)
                    _parameterList = new SOLRITRAExprParameters();

                return _parameterList;
            }
        }

        /// <summary>
        /// Retora os tipos de parâmetro que a função suporta em conjunto de referência.
        /// Utilize a metodologia de conjuntos, com todos os valores que a função aceita
        /// como parâmetro.
        /// </summary>
        protected virtual SOLRITRAExprType[][] GetParameterTypes()
        {
            return null;
        }

        /// <summary>
        /// Testa se a referencia ao parâmetro esta válida.
        /// </summary>
        /// <returns>Se a simulação é verdadeira.</returns>
        public override bool TestParameters()
        {
            SOLRITRAExprType[][] referenceParams = GetParameterTypes();

            // se nao implementou nenhuma referencia, retorna que esta tudo certo
            if (referenceParams == null)
                return base.TestParameters();

            foreach (SOLRITRAExprType[] refParams in referenceParams)
            {
                if (Params.Count == refParams.Length)
                {
                    // confere cada parametro
                    for (int i = 0; i < refParams.Length; i++)
                    {
                        if (Params[i] == null || !Params[i].CanReadAs(refParams[i]))
                        {
                        }
                    }

                    return true;
                }
            }

            // nao parecem com nenhuma das referencias
            return false;
        }
        #endregion

    }
}
