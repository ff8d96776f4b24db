namespace GARMEREL.Lib.Client
{
    /// <summary>
    /// Classe base da action de login do cliente (parâmetro ActionLogin do broker).
    /// As actions derivadas desta não exigem autenticação prévia (<see cref="SOLRITRALoginClient.CheckAuthentication"/>).
    /// </summary>
    public abstract class SOLRITRAActionLoginBase : SOLRITRAAction
    {
        #region Propriedades

        /// <summary>
        /// Indica que o usuário cancelou a tela de login.
        /// </summary>
        public bool IsCancelingLogin { get; protected set; }

        #endregion
    }
}
