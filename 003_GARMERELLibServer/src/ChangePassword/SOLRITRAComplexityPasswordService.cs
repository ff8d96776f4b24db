/*
 * Checks a new password against complexity rules built from the system parameters.
 * ValidatePasswordComplexity builds the rules with LoadRules, then hands the current and new
 * password to Validate, which returns the first broken rule's message or an empty string.
 */
namespace GARMEREL.Lib.Server.ChangePassword
{
    /// <summary>
    /// Validação de complexidade da senha com os parâmetros de segurança do sistema
    /// (GPARAMETROSSISTEMA: TamanhoMinimoSenha, SenhaDeveConterMaiusculo/Minusculo/Numeros/Simbolos).
    /// </summary>
    internal class SOLRITRAComplexityPasswordService : IRMSComplexityPasswordService
    {
        private readonly ChangePassParams _params;

        public SOLRITRAComplexityPasswordService(ChangePassParams changePassParams)
        {
            _params = changePassParams;
        }

        #region IRMSComplexityPasswordService

        public string ValidatePasswordComplexity()
        {
            // Rules are reloaded on every call, so parameter changes apply to the next validation.
            // Passing LastPassword makes a new password that equals the current one fail, but only
            // after every character rule passes.
            return LoadRules().Validate(_params.LastPassword, _params.Password);
        }

        #endregion

        #region Métodos privados

        /// <summary>
        /// Lê as regras dos parâmetros do sistema; parâmetro ausente fica com o padrão da regra.
        /// </summary>
        private static SOLRITRAPasswordComplexityRules LoadRules()
        {
            var rules = new SOLRITRAPasswordComplexityRules();

            var minLength = SOLRITRASystemParameter<int>.GetParameter(SystemParameters.TamanhoMinimoSenha);
            // A null result means the parameter is absent, so the default stays: with no
            // TamanhoMinimoSenha, MinLength remains 6, and each character requirement stays true.
            if (minLength != null) rules.MinLength = minLength.Value;

            var upper = SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.SenhaDeveConterMaiusculo);
            if (upper != null) rules.RequireUpperCase = upper.Value;

            var lower = SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.SenhaDeveConterMinusculo);
            if (lower != null) rules.RequireLowerCase = lower.Value;

            var digit = SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.SenhaDeveConterNumeros);
            if (digit != null) rules.RequireDigit = digit.Value;

            var symbol = SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.SenhaDeveConterSimbolos);
            if (symbol != null) rules.RequireSymbol = symbol.Value;

            return rules;
        }

        #endregion
    }
}
