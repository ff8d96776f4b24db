using GARMEREL.Lib;
using GARMEREL.Lib.Data;

namespace GARMEREL.Lib.Server
{
	/// <summary>
	/// Interface básica para customização de parâmetros.
	/// </summary>	
    public interface IRMSCustomParamsServer : IRMSCustom
    {
        #region Métodos

        #region UpdateData
        /// <summary>
        /// Evento antes de executar a rotina de UpdateData.
        /// </summary>
        event DoUpdateDataEventHandle DoUpdateDataPre;
        /// <summary>
        /// Evento após de executar a rotina de UpdateData.
        /// </summary>
        event DoUpdateDataEventHandle DoUpdateDataPost;
        #endregion

        #region ReadData
        /// <summary>
        /// Evento antes de executar a rotina de ReadData.
        /// </summary>
        event DoReadDataEventHandle DoReadDataPre;
        /// <summary>
        /// Evento após de executar a rotina de ReadData.
        /// </summary>
        event DoReadDataEventHandle DoReadDataPost;
        #endregion

        #region BeforeUpdate
        /// <summary>
        /// Evento antes de executar a rotina de BeforeUpdate.
        /// </summary>
        event DoBeforeUpdateEventHandle DoBeforeUpdatePre;
        /// <summary>
        /// Evento após de executar a rotina de BeforeUpdate.
        /// </summary>
        event DoBeforeUpdateEventHandle DoBeforeUpdatePost;
        #endregion

        #region AfterUpdate
        /// <summary>
        /// Evento antes de executar a rotina de AfterUpdate.
        /// </summary>
        event DoAfterUpdateEventHandle DoAfterUpdatePre;
        /// <summary>
        /// Evento após de executar a rotina de AfterUpdate.
        /// </summary>
        event DoAfterUpdateEventHandle DoAfterUpdatePost;
        #endregion

        #endregion Métodos
    }
 
}
