using GARMEREL.Lib.Data;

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
            return LoadRules(_params.DBS).Validate(_params.LastPassword, _params.Password);
        }

        #endregion

        #region Métodos privados

        /// <summary>
        /// Lê as regras dos parâmetros do sistema; parâmetro ausente fica com o padrão da regra.
        /// Lê pela conexão da troca de senha, não pelo servidor de parâmetros: a troca de senha vencida ou
        /// pelo token de "esqueci minha senha" é feita antes do login, sem usuário autenticado.
        /// </summary>
        private static SOLRITRAPasswordComplexityRules LoadRules(IDbServices dbs)
        {
            var rules = new SOLRITRAPasswordComplexityRules();
            var parameters = new SOLRITRASystemParamsManager(dbs);

            var minLength = parameters.GetParameter(SystemParameters.TamanhoMinimoSenha) as SOLRITRASystemParameter<int>;
            if (minLength != null) rules.MinLength = minLength.Value;

            var upper = parameters.GetParameter(SystemParameters.SenhaDeveConterMaiusculo) as SOLRITRASystemParameter<bool>;
            if (upper != null) rules.RequireUpperCase = upper.Value;

            var lower = parameters.GetParameter(SystemParameters.SenhaDeveConterMinusculo) as SOLRITRASystemParameter<bool>;
            if (lower != null) rules.RequireLowerCase = lower.Value;

            var digit = parameters.GetParameter(SystemParameters.SenhaDeveConterNumeros) as SOLRITRASystemParameter<bool>;
            if (digit != null) rules.RequireDigit = digit.Value;

            var symbol = parameters.GetParameter(SystemParameters.SenhaDeveConterSimbolos) as SOLRITRASystemParameter<bool>;
            if (symbol != null) rules.RequireSymbol = symbol.Value;

            return rules;
        }

        #endregion
    }
}
