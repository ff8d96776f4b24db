/*
 * Schedules a one-off run of the SOLRITRAColetaDadosRMProc job for the current principal's
 * coligada, using the base class job helpers. First, matching old or recurring jobs are disabled
 * or killed. A new job is then submitted for now only if none is scheduled within three days or
 * finished today. Any exception is written to the trace and swallowed, so callers never see an
 * error.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Jobs;
using GARMEREL.Lib.Server.ColetaDadosRM;
using GARMEREL.Lib.Server.Properties;

namespace GARMEREL.Lib.Server.Log
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DataContract(Namespace = SOLRITRAConstants.SOLRITRANamespace)]
    [SOLRITRAServerInfo("")]
    public class SOLRITRAColetaDadosRMLogServer : SOLRITRACriticalLogServerBase
    {
        public void CriarJobColetaDadosRM()
        {
            try
            {
                // InitServer runs first, before the base helpers that query DBS for server time.
                InitServer();
                SOLRITRAContext context = new SOLRITRAContext();
                context.CodColigada = (SOLRITRAContextManager.Principal.CodColigada ?? 0); //Cuidado, pode ser valor default e resultado da coligada do job ser outro      
                context.CodSistema = "G";
                using (IRMSJobData server = SOLRITRABroker.CreateServer<IRMSJobData>("SOLRITRAJobData"))
                {
                    string processName = "SOLRITRAColetaDadosRMProc";
                    DisableRecurrentJob(context, server, processName);
                    if (!HasJobScheduledOrRunning(server, processName))
                    {
                        SOLRITRAColetaDadosRMParamsProc @params = new SOLRITRAColetaDadosRMParamsProc();
                        @params.Initialize(context);
                        // The process name is passed twice, and the start time is the local
                        // DateTime.Now.
                        server.SubmitJob(context, processName, processName, @params, DateTime.Now, null, SOLRITRAProcessType.Normal);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is formatted into the resource string, and the exception is not
                // rethrown.
                Trace.WriteLine(string.Format(Resources.SLibColetaDadosRMJObError, ex.Message));
            }
        }
    }
}
