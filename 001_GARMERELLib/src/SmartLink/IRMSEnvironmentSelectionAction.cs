namespace GARMEREL.Lib.SmartLink
{
    public interface IRMSEnvironmentSelectionAction
    {
        /// <summary>
        /// Executa a ação de acordo com o parametro informado
        /// </summary>
        /// <param name="environmentResult">Parametros necessários para execução da ação de acordo com tdc/tde</param>
        void Execute(EnvironmentSelectionExecuteActionParameters environmentResult);
    }
}
