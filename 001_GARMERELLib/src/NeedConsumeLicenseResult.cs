namespace GARMEREL.Lib
{
    /// <summary>
    /// Resultado da verificação de consumo de licença de uma action.
    /// </summary>
    public class NeedConsumeLicenseResult
    {
        #region Propriedades
        /// <summary> A action consome licença. </summary>
        public bool NeedConsumeLicence { get; set; }

        /// <summary> Sistema em que o uso é registrado (SetInfo) quando a action não consome. </summary>
        public string ModuleSetInfo { get; set; }
        #endregion
    }
}
