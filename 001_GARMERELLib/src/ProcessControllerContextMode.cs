namespace GARMEREL.Lib
{
    /// <summary>
    /// Modo como o processo recebe o contexto de execução.
    /// </summary>
    public enum ProcessControllerContextMode
    {
        /// <summary>
        /// Contexto da sessão do usuário.
        /// </summary>
        Session = 0,

        /// <summary>
        /// Contexto gravado nos parâmetros do processo.
        /// </summary>
        Params = 1
    }
}
