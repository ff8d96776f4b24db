namespace GARMEREL.Lib
{
    /// <summary>
    /// Parâmetros da verificação de consumo de licença de uma action.
    /// </summary>
    public class NeedConsumeLicenseParams
    {
        #region Propriedades
        public SOLRITRAExecutionContextAction ExecutionContextAction { get; set; }
        #endregion
    }
}
