namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Alcance da permissão de um servidor (ver <see cref="SOLRITRAServerSecurityInfoAttribute"/>).
    /// </summary>
    public enum SOLRITRASecurityType
    {
        /// <summary>
        /// A permissão é a do módulo (código do sistema) do servidor.
        /// </summary>
        Module = 0,

        /// <summary>
        /// A permissão vale para todos os módulos.
        /// </summary>
        Global = 1
    }
}
