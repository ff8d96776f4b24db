namespace GARMEREL.Lib
{
    /// <summary>
    /// Permissões que um usuário pode ter sobre uma action ou um item de menu.
    /// </summary>
    public enum PermitionMode
    {
        /// <summary>
        /// Consultar.
        /// </summary>
        View,

        /// <summary>
        /// Incluir.
        /// </summary>
        Insert,

        /// <summary>
        /// Alterar.
        /// </summary>
        Edit,

        /// <summary>
        /// Excluir.
        /// </summary>
        Delete,

        /// <summary>
        /// Administrar.
        /// </summary>
        Admin
    }
}
