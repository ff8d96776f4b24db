using System.Windows.Forms;
using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Utils;
#if DevComp
using System.Data.SqlClient;
#endif
#if Oracle
using System.Data.OracleClient;
#endif
#if Tds
using Mono.Data.Tds;
#endif

namespace GARMEREL.Lib.Server
{
     /// <summary>
     /// Manipulador de eventos de AfterUpdate.
     /// </summary>	
     /// <param name="args">Argumentos do evento do AfterUpdate.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void AfterUpdateEventHandle(object sender, AfterUpdateArgs args);

     /// <summary>
     /// Manipulador de eventos de AfterWizardParams.
     /// </summary>	
     /// <param name="args">Argumentos do evento do AfterWizardParams.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void AfterWizardParamsEventHandle(object sender, AfterWizardParamsArgs args);

     /// <summary>
     /// Manipulador de eventos de BeforeUpdate.
     /// </summary>	
     /// <param name="args">Argumentos do evento do BeforeUpdate.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void BeforeUpdateEventHandle(object sender, BeforeUpdateArgs args);

     /// <summary>
     /// Manipulador de eventos de DoAfterUpdate.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoAfterUpdate.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoAfterUpdateEventHandle(object sender, DoAfterUpdateArgs args);

     /// <summary>
     /// Manipulador de eventos de DoBeforeUpdate.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoBeforeUpdate.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoBeforeUpdateEventHandle(object sender, DoBeforeUpdateArgs args);

     /// <summary>
     /// Manipulador de eventos de DoCanExecuteContext depois da execução.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoCanExecuteContext depois da execução.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoCanExecuteContextPostEventHandle<TContext>(object sender, DoCanExecuteContextArgs<TContext> args);

     /// <summary>
     /// Manipulador de eventos de DoCanExecuteContext antes da execução.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoCanExecuteContext antes da execução.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoCanExecuteContextPreEventHandle<TContext>(object sender, DoCanExecuteContextArgs<TContext> args);

     /// <summary>
     /// Manipulador de eventos de DoCommitSubscriber depois da execução.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoCommitSubscriber depois da execução.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoCommitSubscriberPostEventHandle<TContext>(object sender, DoCommitSubscriberArgs<TContext> args);

	/// <summary>
	/// Manipulador de eventos de DoDelete após executar o evento.
	/// </summary>	
	/// <param name="args">Argumentos do evento Delete.</param>
	/// <param name="sender">Quem executou o evento.</param>	
	public delegate void DoDeletePostEventHandle(object sender, DoDeletePostArgs args);

	/// <summary>
	/// Manipulador de eventos DoDelete antes de executar o evento.
	/// </summary>	
	/// <param name="args">Argumentos do evento Delete.</param>
	/// <param name="sender">Quem executou o evento.</param>	
	public delegate void DoDeletePreEventHandle(object sender, DoDeletePreArgs args);

     /// <summary>
     /// Manipulador de eventos de DoExecute.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoExecute.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoExecuteEventHandle(object sender, DoExecuteArgs args);

	/// <summary>
	/// Manipulador de eventos de DoGetAll após executar o evento.
	/// </summary>	
	/// <param name="args">Argumentos do evento GetAll.</param>
	/// <param name="sender">Quem executou o evento.</param>	
	public delegate void DoGetAllPostEventHandle(object sender, DoGetAllPostArgs args);

	/// <summary>
	/// Manipulador de eventos DoGetAll antes de executar o evento.
	/// </summary>	
	/// <param name="args">Argumentos do evento GetAll.</param>
	/// <param name="sender">Quem executou o evento.</param>	
	public delegate void DoGetAllPreEventHandle(object sender, DoGetAllPreArgs args);

     /// <summary>
     /// Manipulador de eventos de DoGetDataSet.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoGetDataSet.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoGetDataSetEventHandle(object sender, DoGetDataSetArgs args);

     /// <summary>
     /// Manipulador de eventos de DoGetDataSetProps.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoGetDataSetProps.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoGetDataSetPropsEventHandle(object sender, DoGetDataSetPropsArgs args);

     /// <summary>
     /// Manipulador de eventos de DoGetDefaultValues.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoGetDefaultValues.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoGetDefaultValuesEventHandle(object sender, DoGetDefaultValuesArgs args);

	/// <summary>
	/// Manipulador de eventos de DoGetLookUpAll após executar o evento.
	/// </summary>	
	/// <param name="args">Argumentos do evento GetLookUpAll.</param>
	/// <param name="sender">Quem executou o evento.</param>	
	public delegate void DoGetLookUpAllPostEventHandle(object sender, DoGetLookUpAllPostArgs args);

	/// <summary>
	/// Manipulador de eventos de DoGetLookupAll antes de executar o evento.
	/// </summary>	
	/// <param name="args">Argumentos do evento GetLookupAll.</param>
	/// <param name="sender">Quem executou o evento.</param>	
	public delegate void DoGetLookUpAllPreEventHandle(object sender, DoGetLookUpAllPreArgs args);

	/// <summary>
	/// Manipulador de eventos de DoGetLookUp após executar o evento.
	/// </summary>	
	/// <param name="args">Argumentos do evento GetLookUp.</param>
	/// <param name="sender">Quem executou o evento.</param>	
	public delegate void DoGetLookUpPostEventHandle(object sender, DoGetLookUpPostArgs args);

	/// <summary>
	/// Manipulador de eventos de DoGetLookUp antes de executar o evento.
	/// </summary>	
	/// <param name="args">Argumentos do evento GetLookUp.</param>
	/// <param name="sender">Quem executou o evento.</param>	
	public delegate void DoGetLookUpPreEventHandle(object sender, DoGetLookUpPreArgs args);

     /// <summary>
     /// Manipulador de eventos de DoGetLookupOptions.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoGetLookupOptions.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoGetLookupOptionsEventHandle(object sender, DoGetLookupOptionsArgs args);

	/// <summary>
	/// Manipulador de eventos de DoGet após executar o evento.
	/// </summary>	
	/// <param name="args">Argumentos do evento Get.</param>
	/// <param name="sender">Quem executou o evento.</param>	
	public delegate void DoGetPostEventHandle(object sender, DoGetPostArgs args);

	/// <summary>
	/// Manipulador de eventos de DoGet antes de executar o evento.
	/// </summary>	
	/// <param name="args">Argumentos do evento Get.</param>
	/// <param name="sender">Quem executou o evento.</param>	
	public delegate void DoGetPreEventHandle(object sender, DoGetPreArgs args);

     /// <summary>
     /// Manipulador de eventos de DoInitializeSubscriber depois da execução.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoInitializeSubscriber depois da execução.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoInitializeSubscriberPostEventHandle<TContext>(object sender, DoInitializeSubscriberArgs args);

     /// <summary>
     /// Manipulador de eventos de DoInitializeSubscriber antes da execução.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoInitializeSubscriber antes da execução.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoInitializeSubscriberPreEventHandle<TContext>(object sender, DoInitializeSubscriberArgs args);

     /// <summary>
     /// Manipulador de eventos de DoLoadContext depois da execução.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoLoadContext depois da execução.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoLoadContextPostEventHandle<TParamsList, TContext>(object sender, DoLoadContextArgs<TParamsList, TContext> args);

     /// <summary>
     /// Manipulador de eventos de DoLoadContext antes da execução.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoLoadContext antes da execução.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoLoadContextPreEventHandle<TParamsList, TContext>(object sender, DoLoadContextArgs<TParamsList> args);

     /// <summary>
     /// Manipulador de eventos de DoLoadParams.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoLoadParams.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoLoadParamsEventHandle(object sender, DoLoadParamsArgs args);

     /// <summary>
     /// Manipulador de eventos de DoLoadSubscriber depois da execução.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoLoadSubscriber depois da execução.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoLoadSubscriberPostEventHandle<TParamsList, TContext>(object sender, DoLoadSubscriberArgs args);

	/// <summary>
	/// Manipulador de eventos de DoPatch após executar o evento.
	/// </summary>	
	/// <param name="args">Argumentos do evento Patch.</param>
	/// <param name="sender">Quem executou o evento.</param>	
	public delegate void DoPatchPostEventHandle(object sender, DoPatchPostArgs args);

	/// <summary>
	/// Manipulador de eventos DoPatch antes de executar o evento.
	/// </summary>	
	/// <param name="args">Argumentos do evento Patch.</param>
	/// <param name="sender">Quem executou o evento.</param>	
	public delegate void DoPatchPreEventHandle(object sender, DoPatchPreArgs args);

	/// <summary>
	/// Manipulador de eventos de DoPost após executar o evento.
	/// </summary>	
	/// <param name="args">Argumentos do evento Post.</param>
	/// <param name="sender">Quem executou o evento.</param>	
	public delegate void DoPostPostEventHandle(object sender, DoPostPostArgs args);

	/// <summary>
	/// Manipulador de eventos DoPost antes de executar o evento.
	/// </summary>	
	/// <param name="args">Argumentos do evento Post.</param>
	/// <param name="sender">Quem executou o evento.</param>	
	public delegate void DoPostPreEventHandle(object sender, DoPostPreArgs args);

     /// <summary>
     /// Manipulador de eventos de DoPrepareContext depois da execução.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoPrepareContext depois da execução.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoPrepareContextPostEventHandle<TContext>(object sender, DoPrepareContextArgs<TContext> args);

     /// <summary>
     /// Manipulador de eventos de DoPrepareContext antes da execução.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoPrepareContext antes da execução.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoPrepareContextPreEventHandle<TContext>(object sender, DoPrepareContextArgs<TContext> args);

     /// <summary>
     /// Manipulador de eventos de DoPrepareSubscriber depois da execução.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoPrepareSubscriber depois da execução.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoPrepareSubscriberPostEventHandle<TContext>(object sender, DoPrepareSubscriberArgs args);

     /// <summary>
     /// Manipulador de eventos de DoPrepareSubscriber antes da execução.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoPrepareSubscriber antes da execução.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoPrepareSubscriberPreEventHandle<TContext>(object sender, DoPrepareSubscriberArgs args);

	/// <summary>
	/// Manipulador de eventos de DoPut após executar o evento.
	/// </summary>	
	/// <param name="args">Argumentos do evento Put.</param>
	/// <param name="sender">Quem executou o evento.</param>	
	public delegate void DoPutPostEventHandle(object sender, DoPutPostArgs args);

	/// <summary>
	/// Manipulador de eventos DoPut antes de executar o evento.
	/// </summary>	
	/// <param name="args">Argumentos do evento Put.</param>
	/// <param name="sender">Quem executou o evento.</param>	
	public delegate void DoPutPreEventHandle(object sender, DoPutPreArgs args);

     /// <summary>
     /// Manipulador de eventos de DoReadData.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoReadData.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoReadDataEventHandle(object sender, DoReadDataArgs args);

     /// <summary>
     /// Manipulador de eventos de DoReadLookupValues.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoReadLookupValues.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoReadLookupValuesEventHandle(object sender, DoReadLookupValuesArgs args);

     /// <summary>
     /// Manipulador de eventos de DoReadLookupView.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoReadLookupView.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoReadLookupViewEventHandle(object sender, DoReadLookupViewArgs args);

     /// <summary>
     /// Manipulador de eventos de DoReadRecord.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoReadRecord.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoReadRecordEventHandle(object sender, DoReadRecordArgs args);

     /// <summary>
     /// Manipulador de eventos de DoReadView.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoReadView.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoReadViewEventHandle(object sender, DoReadViewArgs args);

     /// <summary>
     /// Manipulador de eventos de DoSaveContext depois da execução.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoSaveContext depois da execução.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoSaveContextPostEventHandle<TContext>(object sender, DoSaveContextArgs<TContext> args);

     /// <summary>
     /// Manipulador de eventos de DoSaveContext antes da execução.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoSaveContext antes da execução.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoSaveContextPreEventHandle<TContext>(object sender, DoSaveContextArgs<TContext> args);

     /// <summary>
     /// Manipulador de eventos de DoSaveRecord.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoSaveRecord.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoSaveRecordEventHandle(object sender, DoSaveRecordArgs args);

     /// <summary>
     /// Manipulador de eventos de DoSaveSubscriber depois da execução.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoSaveSubscriber depois da execução.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoSaveSubscriberPostEventHandle<TContext>(object sender, DoSaveSubscriberArgs<TContext> args);

     /// <summary>
     /// Manipulador de eventos de DoSaveSubscriber antes da execução.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoSaveSubscriber antes da execução.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoSaveSubscriberPreEventHandle<TContext>(object sender, DoSaveSubscriberArgs<TContext> args);

     /// <summary>
     /// Manipulador de eventos de DoUpdateData.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoUpdateData.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoUpdateDataEventHandle(object sender, DoUpdateDataArgs args);

     /// <summary>
     /// Manipulador de eventos de DoValidateContext depois da execução.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoValidateContext depois da execução.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoValidateContextPostEventHandle<TContext>(object sender, DoValidateContextArgs<TContext> args);

     /// <summary>
     /// Manipulador de eventos de DoValidateContext antes da execução.
     /// </summary>	
     /// <param name="args">Argumentos do evento do DoValidateContext antes da execução.</param>
     /// <param name="sender">Quem executou o evento.</param>
     public delegate void DoValidateContextPreEventHandle<TContext>(object sender, DoValidateContextArgs<TContext> args);
}
