namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Visibilidade de um parâmetro de sistema nas telas de configuração (coluna VISIBILIDADE da GPARAMETROSSISTEMA).
    /// </summary>
    public enum SOLRITRASystemParameterVisibility : int
    {
        /// <summary>
        /// Não aparece.
        /// </summary>
        Hidden = 0,
        /// <summary>
        /// Aparece e pode ser alterado.
        /// </summary>
        Normal = 1,
        /// <summary>
        /// Aparece apenas para leitura.
        /// </summary>
        ReadOnly = 2
    }
}
