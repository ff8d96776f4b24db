using System;

namespace GARMEREL.Lib.Monitoring.Tracklog
{
    /// <summary>
    /// Opções de uma entrada do tracklog: para onde ela vai e como é formatada.
    /// <para>
    /// Destinos: <see cref="File"/> (arquivo na pasta de log do host) e <see cref="TraceOutputOnly"/>
    /// (System.Diagnostics.Trace). Sem nenhum destino explícito a entrada vai para os dois.
    /// </para>
    /// <para>
    /// Os perfis (Database_Query, SOLRITRAInitAll, UseClientConfig, Production, Cloud, Audit, OperationTarget)
    /// identificam a origem da entrada e seguem o destino padrão.
    /// </para>
    /// </summary>
    [Flags]
    public enum LogOption
    {
        #region Sem opção (destino padrão)

        None = 0,
        NONE = None,
        Default = None,
        Normal = None,
        NORMAL = None,

        #endregion

        #region Destinos

        /// <summary>
        /// Somente o arquivo de log do host.
        /// </summary>
        File = 0x1,
        FileLog = File,

        /// <summary>
        /// Somente System.Diagnostics.Trace (nada no arquivo).
        /// </summary>
        TraceOutputOnly = 0x2,

        /// <summary>
        /// Arquivo e trace.
        /// </summary>
        Both = File | TraceOutputOnly,
        All = Both,
        ALL = Both,

        #endregion

        #region Formatação

        /// <summary>
        /// A exceção é gravada só com tipo e mensagem, sem a pilha de chamadas.
        /// </summary>
        NoFormatStackTrace = 0x4,

        #endregion

        #region Perfis

        Database_Query = 0x8,
        SOLRITRAInitAll = 0x10,
        UseClientConfig = 0x20,
        Production = 0x40,
        Cloud = 0x80,
        Audit = 0x100,
        OperationTarget = 0x200,

        /// <summary>
        /// Perfil OperationTarget, sem saída de console (trace): só o arquivo.
        /// </summary>
        OperationTargetNoConsole = OperationTarget | File,

        /// <summary>
        /// Perfil de usuário; grava só no arquivo.
        /// </summary>
        UserAndFile = 0x400 | File

        #endregion
    }
}
