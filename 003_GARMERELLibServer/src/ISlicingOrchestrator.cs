using System;
using System.Collections.Generic;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Orquestrador de um processo fatiado: fatia, enfileira as fatias como jobs e executa cada fatia.
    /// </summary>
    public interface ISlicingOrchestrator<TParam> where TParam : SOLRITRASliceableParamsProc
    {
        /// <summary>Jobs das fatias enfileiradas.</summary>
        IList<SOLRITRAJobID> ChildJobs { get; }

        /// <summary>Situação final da execução.</summary>
        SOLRITRAProcessStatus Status { get; }

        /// <summary>
        /// Executa: se os parâmetros são de uma fatia, executa a fatia; senão fatia e enfileira.
        /// </summary>
        void DoExecute(TParam parameters);

        /// <summary>
        /// Fatia os parâmetros e submete cada fatia como um job.
        /// </summary>
        IEnumerable<SOLRITRAJobID> DoSliceAndEnqueue(SOLRITRAContext context, string jobName, string processName, TParam fullParams, DateTime? scheduleTo, RecurrencePattern rp, SOLRITRAProcessType jobType);

        /// <summary>
        /// Fatia os parâmetros, devolvendo-os como parâmetros de processo.
        /// </summary>
        IEnumerable<SOLRITRAParamsProc> DoSliceProc(TParam fullParams);

        /// <summary>
        /// Fatia os parâmetros.
        /// </summary>
        IEnumerable<TParam> DoSlice(TParam fullParams);
    }
}
