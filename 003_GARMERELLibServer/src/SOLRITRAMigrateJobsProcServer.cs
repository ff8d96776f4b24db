/*
 * Runs as a process that takes no parameters. It asks the SOLRITRAJobData server to move job
 * executions to the historic table and logs the count moved. Errors are logged with their message
 * and inner exception, then rethrown; the log is closed in finally.
 */
using System;
using System.ServiceModel;
using GARMEREL.Lib.Server;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Jobs;

namespace GARMEREL.Lib.Server
{
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    [SOLRITRAServerInfo(typeof(Properties.Resources), "SLibMigrateJobsProcServerCaption", "G")]
    [SOLRITRAServerSecurityInfo(
                           typeof(Properties.Resources),
                           "SLibMigrateJobsProcServerCaption",
                           "G",
                           800000015)]
    public class SOLRITRAMigrateJobsProcServer : SOLRITRAProcess
    {
        /// <summary>
        /// No parameters are read, so an empty SOLRITRAParamsProc is returned.
        /// </summary>
        protected override void DoReadParams(out SOLRITRAParamsProc paramsProc, object ownerData)
        {
            paramsProc = new SOLRITRAParamsProc();
        }

        protected override void DoExecute(SOLRITRAParamsProc Params)
        {
            const string LOGNAME = "LOG";
            this.ServerLog.Open(LOGNAME);

            try
            {
                using (var module = SOLRITRABroker.CreateServer<IRMSJobData>("SOLRITRAJobData"))
                {
                    int moved = module.MoveJobExecutionsToHistoricTable();

                    this.ServerLog.Write(LOGNAME, $"{Properties.Resources.SLibMsgTotalJobsMigrados}: {moved}");
                }
            }
            catch(Exception exMigrate)
            {
                // After logging, throw; rethrows the same exception with its original stack trace.
                this.ServerLog.Write(LOGNAME, $"{Properties.Resources.SLibMsgErroAoMigrarJobs}: {exMigrate.Message} - {exMigrate.InnerException}");
                throw;
            }
            finally
            {
                this.ServerLog.Close(LOGNAME);
            }
        }
    }
}
