using GARMEREL.Lib;
using GARMEREL.Lib.Data;

namespace GARMEREL.Lib.Server
{   
    /// <summary>
    /// Interface básica para customização de parâmetros.
    /// </summary>	
    public interface IRMSCustomWizardParamsServer : IRMSCustom
    {
        #region Métodos

        #region AfterUpdate
        /// <summary>
        /// Evento antes de executar a rotina de AfterUpdate.
        /// </summary>
        event AfterWizardParamsEventHandle AfterUpdateParams;
        #endregion

        #endregion Métodos
    }
    }
