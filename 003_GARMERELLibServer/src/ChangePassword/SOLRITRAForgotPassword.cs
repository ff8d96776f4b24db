using System;
using System.Globalization;
using System.Security.Cryptography;
using GARMEREL.Lib.Criptografia;

namespace GARMEREL.Lib.Server.ChangePassword
{
    /// <summary>
    /// Token de "esqueci minha senha": enviado ao usuário e aceito no lugar da senha atual
    /// na troca de senha (SOLRITRALogin.ChangePassword) por até um dia.
    /// </summary>
    /// <remarks>
    /// O token cifra "usuário|data" com uma chave aleatória do processo: só o host que
    /// gerou o token o aceita, e um token não pode ser forjado a partir do código.
    /// </remarks>
    public static class SOLRITRAForgotPassword
    {
        #region Constantes

        /// <summary>
        /// Prefixo que distingue o token de uma senha.
        /// </summary>
        public const string TokenPrefix = "#RMFPTOKEN#";

        private const string DateFormat = "yyyyMMddHHmmss";

        /// <summary>
        /// Validade do token.
        /// </summary>
        public static readonly TimeSpan TokenValidity = TimeSpan.FromDays(1);

        private static readonly string ProcessKey = CreateProcessKey();

        #endregion

        #region Métodos públicos

        /// <summary>
        /// Gera o token do usuário na data informada (data do servidor de banco).
        /// </summary>
        public static string GenerateToken(string user, DateTime serverDate)
        {
            if (String.IsNullOrEmpty(user)) throw new ArgumentNullException(nameof(user));
            string text = user.Trim().ToUpperInvariant() + "|" + serverDate.ToString(DateFormat, CultureInfo.InvariantCulture);
            return TokenPrefix + new SOLRITRACriptografia().Encripty(text, ProcessKey);
        }

        /// <summary>
        /// Indica se o texto informado como senha é um token de "esqueci minha senha".
        /// </summary>
        public static bool IsToken(string password)
        {
            return !String.IsNullOrEmpty(password) && password.StartsWith(TokenPrefix, StringComparison.Ordinal)
                   && password.Length > TokenPrefix.Length;
        }

        /// <summary>
        /// Valida o token: gerado por este host, para o usuário informado e há menos de um dia.
        /// </summary>
        /// <param name="user">Usuário que troca a senha.</param>
        /// <param name="serverDate">Data atual do servidor de banco.</param>
        /// <param name="token">Token recebido.</param>
        /// <param name="dataToken">Data de geração do token (DateTime.MinValue se inválido).</param>
        public static bool IsValidToken(string user, DateTime serverDate, string token, out DateTime dataToken)
        {
            dataToken = DateTime.MinValue;
            if (String.IsNullOrEmpty(user) || !IsToken(token)) return false;

            string text;
            try
            {
                text = new SOLRITRACriptografia().Decrypt(token.Substring(TokenPrefix.Length), ProcessKey);
            }
            catch (Exception)
            {
                return false;
            }

            int sep = text == null ? -1 : text.LastIndexOf('|');
            if (sep <= 0) return false;

            DateTime date;
            if (!DateTime.TryParseExact(text.Substring(sep + 1), DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                return false;

            if (!String.Equals(text.Substring(0, sep), user.Trim().ToUpperInvariant(), StringComparison.Ordinal))
                return false;

            if (date > serverDate || serverDate - date > TokenValidity)
                return false;

            dataToken = date;
            return true;
        }

        #endregion

        #region Métodos privados

        private static string CreateProcessKey()
        {
            byte[] key = new byte[32];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(key);
            return Convert.ToBase64String(key);
        }

        #endregion
    }
}
