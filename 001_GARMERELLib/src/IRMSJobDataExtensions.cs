using System;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Formas abreviadas das operações de <see cref="IRMSJobData"/>.
    /// </summary>
    public static class IRMSJobDataExtensions
    {
        /// <summary>
        /// Agenda um job normal, sem periodicidade, para <paramref name="scheduleTo"/>.
        /// </summary>
        public static SOLRITRAJobID SubmitJob(this IRMSJobData jobData, SOLRITRAContext context, string jobName, string processName, SOLRITRAParamsProc jobParams, DateTime scheduleTo)
        {
            return jobData.SubmitJob(context, jobName, processName, jobParams, scheduleTo, null, SOLRITRAProcessType.Normal);
        }
    }
}
