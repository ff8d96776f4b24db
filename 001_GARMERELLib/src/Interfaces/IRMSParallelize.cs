using System;

namespace GARMEREL.Lib.Interfaces
{
    /// <summary> Generic interface for parallelizing bussiness logics. </summary>
    /// <typeparam name="T"> DTO that must implement the class <see cref="RM.Lib.SOLRITRAParamsProc"/> </typeparam>
    public interface IRMSParallelize<T> : IRMSModule, IDisposable where T : SOLRITRAParamsProc
    {
        /// <summary>
        /// Contains params to be used on the execution. This should be setted by the UI before calling the 
        /// <see cref="RM.Lib.Interfaces.IRMSParallelize{T}.Split"/> method.
        /// </summary>
        T Parameters { get; set; }

        SOLRITRAClusteredParamsProc Split(int quantityOfSplits);
    }
}
