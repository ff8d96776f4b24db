using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Data.ORM.Utils;
using GARMEREL.Lib.Api;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Interface básica para customização de servidores de dados.    
    /// </summary>
    public interface IRMSCustomDataServer : IRMSCustom
    {
        #region Métodos

        #region GetDataSet
        /// <summary>
        /// Evento antes de executar a rotina de GetDataSet.
        /// </summary>
        event DoGetDataSetEventHandle DoGetDataSetPre;
        /// <summary>
        /// Evento após de executar a rotina de GetDataSet.
        /// </summary>
        event DoGetDataSetEventHandle DoGetDataSetPost;
        #endregion

        #region GetDataSetProps
        /// <summary>
        /// Evento antes de executar a rotina de GetDataSetProps.
        /// </summary>
        event DoGetDataSetPropsEventHandle DoGetDataSetPropsPre;
        /// <summary>
        /// Evento após de executar a rotina de GetDataSetProps.
        /// </summary>
        event DoGetDataSetPropsEventHandle DoGetDataSetPropsPost;
        #endregion

        #region ReadView
        /// <summary>
        /// Evento antes de executar a rotina de ReadView.
        /// </summary>
        event DoReadViewEventHandle DoReadViewPre;
        /// <summary>
        /// Evento após de executar a rotina de ReadView.
        /// </summary>
        event DoReadViewEventHandle DoReadViewPost;
        #endregion

        #region GetDefaultValues
        /// <summary>
        /// Evento antes de executar a rotina de GetDefaultValues.
        /// </summary>
        event DoGetDefaultValuesEventHandle DoGetDefaultValuesPre;
        /// <summary>
        /// Evento após de executar a rotina de GetDefaultValues.
        /// </summary>
        event DoGetDefaultValuesEventHandle DoGetDefaultValuesPost;
        #endregion

        #region ReadRecord
        /// <summary>
        /// Evento antes de executar a rotina de ReadRecord.
        /// </summary>
        event DoReadRecordEventHandle DoReadRecordPre;
        /// <summary>
        /// Evento após de executar a rotina de ReadRecord.
        /// </summary>
        event DoReadRecordEventHandle DoReadRecordPost;
        #endregion

        #region SaveRecord
        /// <summary>
        /// Evento antes de executar a rotina de SaveRecord.
        /// </summary>
        event DoSaveRecordEventHandle DoSaveRecordPre;
        /// <summary>
        /// Evento após de executar a rotina de SaveRecord.
        /// </summary>
        event DoSaveRecordEventHandle DoSaveRecordPost;
        #endregion

        #region ReadLookupView
        /// <summary>
        /// Evento antes de executar a rotina de ReadLookupView.
        /// </summary>
        event DoReadLookupViewEventHandle DoReadLookupViewPre;
        /// <summary>
        /// Evento após de executar a rotina de ReadLookupView.
        /// </summary>
        event DoReadLookupViewEventHandle DoReadLookupViewPost;
        #endregion

        #region ReadLookupValues
        /// <summary>
        /// Evento antes de executar a rotina de ReadLookupValues.
        /// </summary>
        event DoReadLookupValuesEventHandle DoReadLookupValuesPre;
        /// <summary>
        /// Evento após de executar a rotina de ReadLookupValues.
        /// </summary>
        event DoReadLookupValuesEventHandle DoReadLookupValuesPost;
        #endregion

        #region GetLookupOptions
        /// <summary>
        /// Evento antes de executar a rotina de GetLookupOptions.
        /// </summary>
        event DoGetLookupOptionsEventHandle DoGetLookupOptionsPre;
        /// <summary>
        /// Evento após de executar a rotina de GetLookupOptions.
        /// </summary>
        event DoGetLookupOptionsEventHandle DoGetLookupOptionsPost;
        #endregion        

        #region BeforeUpdate
        /// <summary>
        /// Evento antes de executar a rotina de BeforeUpdate.
        /// </summary>
        event BeforeUpdateEventHandle BeforeUpdatePre;
        /// <summary>
        /// Evento após de executar a rotina de BeforeUpdate.
        /// </summary>
        event BeforeUpdateEventHandle BeforeUpdatePost;
        #endregion

        #region ValidateRow
        /// <summary>
        /// Evento antes de executar a rotina de ValidateRow.
        /// </summary>
        event ValidateRowEventHandle ValidateRowPre;
        /// <summary>
        /// Evento após de executar a rotina de ValidateRow.
        /// </summary>
        event ValidateRowEventHandle ValidateRowPost;
        #endregion

        #region ValidateRowDeleted
        /// <summary>
        /// Evento antes de executar a rotina de ValidateRowDeleted.
        /// </summary>
        event ValidateRowDeletedEventHandle ValidateRowDeletedPre;
        /// <summary>
        /// Evento após de executar a rotina de ValidateRowDeleted.
        /// </summary>
        event ValidateRowDeletedEventHandle ValidateRowDeletedPost;
        #endregion

        #region ValidateRowUpdated
        /// <summary>
        /// Evento antes de executar a rotina de ValidateRowUpdated.
        /// </summary>
        event ValidateRowUpdatedEventHandle ValidateRowUpdatedPre;
        /// <summary>
        /// Evento após de executar a rotina de ValidateRowUpdated.
        /// </summary>
        event ValidateRowUpdatedEventHandle ValidateRowUpdatedPost;
        #endregion

        #region SavingRow
        /// <summary>
        /// Evento antes de executar a rotina de SavingRow.
        /// </summary>
        event SavingRowEventHandle SavingRowPre;
        /// <summary>
        /// Evento após de executar a rotina de SavingRow.
        /// </summary>
        event SavingRowEventHandle SavingRowPost;
        #endregion

        #region AfterUpdate
        /// <summary>
        /// Evento antes de executar a rotina de AfterUpdate.
        /// </summary>
        event AfterUpdateEventHandle AfterUpdatePre;
        /// <summary>
        /// Evento após de executar a rotina de AfterUpdate.
        /// </summary>
        event AfterUpdateEventHandle AfterUpdatePost;
        #endregion

        #endregion Métodos
    }
}
