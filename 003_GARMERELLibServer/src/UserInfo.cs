namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Dados do usuário devolvidos por um provedor OAuth2 para o token informado.
    /// </summary>
    public class UserInfo
    {
        #region Propriedades

        /// <summary>
        /// Identificador do usuário no provedor.
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// E-mail do usuário no provedor.
        /// </summary>
        public string Email { get; set; }

        #endregion
    }
}
