namespace GARMEREL.Lib
{
    /// <summary>
    /// Decide se uma action consome licença. A action aberta por outra (filha) do mesmo sistema roda na licença
    /// já consumida pela action que a abriu e só registra o uso; qualquer outra action consome a licença do seu sistema.
    /// </summary>
    public class SOLRITRANeedLicenceByActionChildService
    {
        #region Métodos
        public NeedConsumeLicenseResult NeedConsumeLicense(NeedConsumeLicenseParams parameters)
        {
            var action = parameters?.ExecutionContextAction?.ExecutionDataAction;
            var parent = parameters?.ExecutionContextAction?.ParentDataAction;

            bool childOfSameModule = action != null && action.IsChild && parent != null
                && !string.IsNullOrEmpty(action.Module) && action.Module == parent.Module;

            return new NeedConsumeLicenseResult
            {
                NeedConsumeLicence = !childOfSameModule,
                ModuleSetInfo = childOfSameModule ? action.Module : null
            };
        }
        #endregion
    }
}
