/*
 * Server process that sends the critical log. Reading parameters yields an empty
 * SOLRITRASendCriticalLogParamsProc. Execution hands the work to a SOLRITRASnowdenServer and
 * blocks until its asynchronous send finishes.
 */
namespace GARMEREL.Lib.Server.Log
{
    /// <summary>
    ///     procedure que envia o log crítico
    /// </summary>
    [SOLRITRAServerInfo(typeof(Properties.Resources), "SLibCriticalLogProc", "G")]
    [SOLRITRAServerSecurityInfo(typeof(Properties.Resources), "SLibCriticalLogProc", "G", 0)]
    public class SOLRITRASendCriticalLogProc : SOLRITRAProcess
    {
        protected override void DoReadParams(out SOLRITRAParamsProc paramsProc, object ownerData)
        {
            paramsProc = new Lib.Log.SOLRITRASendCriticalLogParamsProc();
        }

        protected override void DoExecute(SOLRITRAParamsProc Params)
        {
            var snow = new SOLRITRASnowdenServer();
            snow.SendCriticalLogToValrelin().Wait();
        }
    }
}
