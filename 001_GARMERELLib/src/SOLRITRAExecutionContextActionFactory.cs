/*
 * Builds the licensing context of an action from the running action and, if it has one, the action
 * that opened it. Both parts are filled by CreateData.
 */
namespace GARMEREL.Lib
{
    /// <summary>
    /// Monta o contexto de execução de uma action para o licenciamento.
    /// </summary>
    public static class SOLRITRAExecutionContextActionFactory
    {
        #region Métodos
        public static SOLRITRAExecutionContextAction Create(SOLRITRAAction action)
        {
            return new SOLRITRAExecutionContextAction
            {
                ExecutionDataAction = CreateData(action),
                ParentDataAction = action?.Parent == null ? null : CreateData(action.Parent)
            };
        }

        /// <summary>
        /// A null action gives an empty ActionName, a null Module and IsChild false. Create
        /// therefore accepts null and then leaves ParentDataAction null.
        /// </summary>
        private static SOLRITRAExecutionDataAction CreateData(SOLRITRAAction action)
        {
            return new SOLRITRAExecutionDataAction
            {
                ActionName = action?.GetType().Name ?? string.Empty,
                Module = action?.Module,
                IsChild = action?.Parent != null
            };
        }
        #endregion
    }
}
