using GARMEREL.Lib.Data;

using GARMEREL.Lib;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Interface básica para customização de subscribers, os quais tem acesso ao controller e ao longo de seu
    /// ciclo de vida é separada em quatro fases, a saber: 
    /// 
    /// Fase 1 - Análise do Contexto
    /// =================
    /// - OnPrepareContext (para fazer inicializações necessárias 
    ///   antes de efetuar as operações de validação)
    /// - OnValidateContext (para realizar validações necessárias 
    ///   mediante as operações a execução)
    /// ==================
    /// Fase 2 - Controller
    /// =================
    /// - OnLoadContext (para fazer preparativos do contexto antes 
    ///   de chamar o subscriber)
    /// ==================
    /// Fase 3 - Execução do Subscriber
    /// =================
    /// - OnPrepareSubscriber
    /// - OnCanExecuteContext
    /// - OnProcessContext
    /// - OnSaveContext
    /// ==================
    /// - OnSaveSubscriber
    /// 
    /// Fase 2 - Execução do Controller
    /// =================
    /// - OnCommitSubscriber
    /// ==================
    /// </summary>    
    public interface IRMSCustomSubscriberSimple<TContext> : IRMSCustom
    {
        /// <summary>
        /// <para>Evento lançado antes de validar as operações a serem executadas no contexto que está sendo persistido.</para>
        /// </summary>
        event DoValidateContextPreEventHandle<TContext> DoValidateContextPre;

        /// <summary>
        /// <para>Evento lançado após realizar validações no contexto que está sendo persistido.</para>
        /// </summary>
        event DoValidateContextPostEventHandle<TContext> DoValidateContextPost;

        /// <summary>
        /// <para>Evento lançado antes de carregar inicializações necessárias antes de efetuar operações de validação.</para>
        /// </summary>
        event DoPrepareContextPreEventHandle<TContext> DoPrepareContextPre;

        /// <summary>
        /// <para>Evento lançado após efetuar preparativos do contexto antes do subcriber.</para>
        /// </summary>
        event DoPrepareContextPostEventHandle<TContext> DoPrepareContextPost;
    }

    /// <summary>
    /// Interface básica para customização de subscribers, os quais tem acesso ao controller e ao longo de seu
    /// ciclo de vida é separada em quatro fases, a saber: 
    /// 
    /// Fase 1 - Análise do Contexto
    /// =================
    /// - OnInitializeSubscriber
    /// ==================
    /// Fase 2 - Controller
    /// =================
    /// - OnCanExecuteContext
    /// ==================
    /// Fase 3 - Execução do Subscriber
    /// =================
    /// -- OnPrepareSubscriber
    /// -- OnProcessContext
    /// -- OnSaveContext
    /// ==================
    /// Fase 4 - Finalização
    /// =================
    /// -- OnSaveSubscriber
    /// </summary>    
    public interface IRMSCustomSubscriber<TContext> : IRMSCustom
    {
        /// <summary>
        /// <para>Evento lançado antes de inicializar o processsor de comandos.</para>
        /// </summary>
        event DoInitializeSubscriberPreEventHandle<TContext> DoInitializeSubscriberPre;

        /// <summary>
        /// <para>Evento lançado após inicializar o processsor de comandos.</para>
        /// </summary>
        event DoInitializeSubscriberPostEventHandle<TContext> DoInitializeSubscriberPost;        

        /// <summary>
        /// <para>Evento lançado após verificar se as operações em contexto pode ser executadas.</para>
        /// </summary>
        event DoCanExecuteContextPostEventHandle<TContext> DoCanExecuteContextPost;

        /// <summary>
        /// <para>Evento lançado antes de preparar o subscriber.</para>
        /// </summary>
        event DoPrepareSubscriberPreEventHandle<TContext> DoPrepareSubscriberPre;

        /// <summary>
        /// <para>Evento lançado após preparar o subscriber.</para>
        /// </summary>
        event DoPrepareSubscriberPostEventHandle<TContext> DoPrepareSubscriberPost;

        /// <summary>
        /// <para>Evento lançado antes de salvar o contexto que está sendo persistido.</para>
        /// </summary>
        event DoSaveContextPreEventHandle<TContext> DoSaveContextPre;

        /// <summary>
        /// <para>Evento lançado após salvar o contexto que está sendo persistido.</para>
        /// </summary>
        event DoSaveContextPostEventHandle<TContext> DoSaveContextPost;

        /// <summary>
        /// <para>Evento lançado antes de salvar as alterações do processsor de comandos.</para>
        /// </summary>
        event DoSaveSubscriberPreEventHandle<TContext> DoSaveSubscriberPre;


        /// <summary>
        /// <para>Evento lançado depois de salvar as alterações no processsor de comandos.</para>
        /// </summary>
        event DoSaveSubscriberPostEventHandle<TContext> DoSaveSubscriberPost;
    }
}
