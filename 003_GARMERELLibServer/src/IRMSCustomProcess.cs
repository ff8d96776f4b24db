using GARMEREL.Lib;
using GARMEREL.Lib.Data;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Interface básica para customização de processos.    
    /// </summary>
    public interface IRMSCustomProcess : IRMSCustom
    {
        #region Métodos

        #region Execute
        /// <summary>
        /// Evento antes de executar a rotina de Execute.
        /// </summary>
        event DoExecuteEventHandle DoExecutePre;
        /// <summary>
        /// Evento após de executar a rotina de Execute.
        /// </summary>
        event DoExecuteEventHandle DoExecutePost;
        #endregion

        #endregion Métodos
    }
       
}
