using GARMEREL.Lib.Data;

namespace GARMEREL.Lib.Server
{   
    /// <summary>
    /// Interface básica para customização de subscribers, os quais tem acesso ao controller e ao longo de seu
    /// ciclo de vida é separada em duas fases, a saber: 
    /// 
    /// Fase 1 - Prepare
    /// =================
    /// - OnPrepareContext
    /// - OnValidateContext
    /// - OnCanExecuteContext
    /// - OnPrepareSubscriber
    /// - OnProcessContext
    /// - OnSaveContext
    /// - OnSaveSubscriber
    /// ==================
    /// 
    /// Fase 2 - Handle
    /// =================
    /// - OnLoadContext
    /// - OnLoadSubscriber
    /// - OnCommitSubscriber
    /// ==================
    /// </summary>    
    public interface IRMSCustomSubscriberController<TParamsList, TContext> : IRMSCustom
    {
        /// <summary>
        /// <para>Evento lançado antes de carregar o contexto.</para>
        /// </summary>
        event DoLoadContextPreEventHandle<TParamsList, TContext> DoLoadContextPre;

        /// <summary>
        /// <para>Evento lançado após carregar o contexto.</para>
        /// </summary>
        event DoLoadContextPostEventHandle<TParamsList, TContext> DoLoadContextPost;

        /// <summary>
        /// <para>Evento lançado após carregar o processsor de comandos.</para>
        /// </summary>
        event DoLoadSubscriberPostEventHandle<TParamsList, TContext> DoLoadSubscriberPost;

        /// <summary>
        /// <para>Evento lançado após persistir as modificações do contexto.</para>
        /// </summary>
        event DoCommitSubscriberPostEventHandle<TContext> DoCommitSubscriberPost;
    }
}
