using System;
using System.Linq;

namespace GARMEREL.Lib.Server.ChangePassword
{
    /// <summary>
    /// Regras de complexidade de senha (parâmetros de segurança TamanhoMinimoSenha e SenhaDeveConter*).
    /// </summary>
    public class SOLRITRAPasswordComplexityRules
    {
        #region Mensagens

        internal const string MsgSenhaVazia = "A senha deve ser informada.";
        internal const string MsgTamanhoMinimo = "A senha deve conter no mínimo {0} caracteres.";
        internal const string MsgMaiusculo = "A senha deve conter ao menos uma letra maiúscula.";
        internal const string MsgMinusculo = "A senha deve conter ao menos uma letra minúscula.";
        internal const string MsgNumero = "A senha deve conter ao menos um número.";
        internal const string MsgSimbolo = "A senha deve conter ao menos um símbolo.";
        internal const string MsgIgualAnterior = "A nova senha deve ser diferente da senha atual.";

        #endregion

        #region Propriedades

        /// <summary>
        /// Tamanho mínimo da senha (padrão 6).
        /// </summary>
        public int MinLength { get; set; } = 6;

        /// <summary>
        /// A senha deve conter letra maiúscula.
        /// </summary>
        public bool RequireUpperCase { get; set; } = true;

        /// <summary>
        /// A senha deve conter letra minúscula.
        /// </summary>
        public bool RequireLowerCase { get; set; } = true;

        /// <summary>
        /// A senha deve conter número.
        /// </summary>
        public bool RequireDigit { get; set; } = true;

        /// <summary>
        /// A senha deve conter símbolo (caractere que não é letra, número nem espaço).
        /// </summary>
        public bool RequireSymbol { get; set; } = true;

        #endregion

        #region Validação

        /// <summary>
        /// Valida a nova senha. Devolve a mensagem da primeira regra violada, ou vazio.
        /// </summary>
        /// <param name="lastPassword">Senha atual; quando informada, a nova deve ser diferente.</param>
        /// <param name="password">Nova senha.</param>
        public string Validate(string lastPassword, string password)
        {
            if (String.IsNullOrEmpty(password))
                return MsgSenhaVazia;

            if (password.Length < MinLength)
                return String.Format(MsgTamanhoMinimo, MinLength);

            if (RequireUpperCase && !password.Any(Char.IsUpper))
                return MsgMaiusculo;

            if (RequireLowerCase && !password.Any(Char.IsLower))
                return MsgMinusculo;

            if (RequireDigit && !password.Any(Char.IsDigit))
                return MsgNumero;

            if (RequireSymbol && !password.Any(c => !Char.IsLetterOrDigit(c) && !Char.IsWhiteSpace(c)))
                return MsgSimbolo;

            if (!String.IsNullOrEmpty(lastPassword) && String.Equals(lastPassword, password, StringComparison.Ordinal))
                return MsgIgualAnterior;

            return String.Empty;
        }

        #endregion
    }
}
