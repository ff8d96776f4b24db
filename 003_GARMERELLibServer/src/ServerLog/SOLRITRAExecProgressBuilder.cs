/*
 * Implements the default builder for progress trackers by passing the database services, job ids,
 * process support and update flag to SOLRITRAExecProgress.CreateInstance.
 */
using GARMEREL.Lib.Data;



namespace GARMEREL.Lib.Server.ServerLog
{
    public class SOLRITRAExecProgressBuilder : IDefaultBuilder<IRMSExecProgress>
    {      
        public IRMSExecProgress GetInstance(IDbServices dbs, int idJob, int idExecucao, SOLRITRAProcessSupport processSuport, bool forceUpdateMessageStatus)
        {
            return SOLRITRAExecProgress.CreateInstance(dbs, idJob, idExecucao, processSuport, forceUpdateMessageStatus);
        }
    }
}
