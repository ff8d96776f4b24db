namespace GARMEREL.Lib
{
    /// <summary>
    /// Contexto de execução de uma action: ela e a action que a abriu.
    /// </summary>
    public class SOLRITRAExecutionContextAction
    {
        #region Propriedades
        /// <summary> Dados da action em execução. </summary>
        public SOLRITRAExecutionDataAction ExecutionDataAction { get; set; }

        /// <summary> Dados da action que a abriu, ou null. </summary>
        public SOLRITRAExecutionDataAction ParentDataAction { get; set; }
        #endregion
    }
}
