using System.Collections.Generic;
using GARMEREL.Lib.Data;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Worker de um processo fatiado: divide os parâmetros completos em fatias e executa cada fatia.
    /// </summary>
    public interface ISlicedJobWorker<TParam> where TParam : SOLRITRASliceableParamsProc
    {
        /// <summary>Serviços de banco do processo.</summary>
        IDbServices DBS { get; set; }

        /// <summary>Log do processo.</summary>
        IRMSServerLog ServerLog { get; set; }

        /// <summary>Progresso do processo.</summary>
        IRMSExecProgress ExecProgress { get; set; }

        /// <summary>
        /// Divide os parâmetros do processo completo em fatias.
        /// </summary>
        IEnumerable<TParam> Slice(TParam fullParams);

        /// <summary>
        /// Executa uma fatia (ou o processo completo, quando não fatiado).
        /// </summary>
        SOLRITRAProcessStatus Execute(TParam sliceParams);
    }
}
