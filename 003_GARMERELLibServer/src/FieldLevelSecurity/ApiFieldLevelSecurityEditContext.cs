namespace GARMEREL.Lib.Server.FieldLevelSecurity
{
    /// <summary>
    /// Verbo da alteração de um registro pela API, para a segurança de campos.
    /// </summary>
    public enum ApiFieldLevelSecurityEditContext
    {
        /// <summary>
        /// PUT: o registro vem inteiro; todo campo protegido é verificado.
        /// </summary>
        Put,

        /// <summary>
        /// PATCH: só os campos enviados pelo usuário são verificados.
        /// </summary>
        Patch
    }
}
