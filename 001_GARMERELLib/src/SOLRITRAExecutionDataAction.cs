namespace GARMEREL.Lib
{
    /// <summary>
    /// Dados da action em execução usados pelo licenciamento.
    /// </summary>
    public class SOLRITRAExecutionDataAction
    {
        #region Propriedades
        /// <summary> Nome da rotina (tipo da action). </summary>
        public string ActionName { get; set; }

        /// <summary> Sistema da action. </summary>
        public string Module { get; set; }

        /// <summary> Indica se a action foi aberta por outra (action filha). </summary>
        public bool IsChild { get; set; }
        #endregion
    }
}
