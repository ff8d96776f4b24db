using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Processo fatiável: divide a execução em fatias executadas como jobs.
    /// </summary>
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSSliceableProcess<TParam> : IRMSProcess where TParam : SOLRITRASliceableParamsProc
    {
        /// <summary>
        /// Fatia os parâmetros e submete cada fatia ao servidor de jobs.
        /// </summary>
        [OperationContract]
        IEnumerable<SOLRITRAJobID> DoSliceAndEnqueue(SOLRITRAContext context, string jobName, string processName, TParam fullParams, DateTime? scheduleTo, RecurrencePattern rp, SOLRITRAProcessType jobType);

        /// <summary>
        /// Fatia os parâmetros, devolvendo-os como parâmetros de processo.
        /// </summary>
        [OperationContract]
        IEnumerable<SOLRITRAParamsProc> DoSliceProc(SOLRITRAParamsProc fullParams);

        /// <summary>
        /// Fatia os parâmetros.
        /// </summary>
        [OperationContract]
        IEnumerable<TParam> DoSlice(TParam fullParams);
    }
}
