namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Momento em que a segurança de campos é aplicada a um DataSet (ver <see cref="IRMSFieldsSecurity"/>).
    /// </summary>
    public enum SecurityContext
    {
        /// <summary>
        /// Leitura: os campos que o usuário não pode ver são esvaziados.
        /// </summary>
        Reading,

        /// <summary>
        /// Gravação: as alterações em campos que o usuário não pode alterar são recusadas.
        /// </summary>
        Writing
    }
}
