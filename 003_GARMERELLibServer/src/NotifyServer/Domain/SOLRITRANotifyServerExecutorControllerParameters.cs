/*
 * Per-executor settings returned by DoGetParameters; ExpiredInterval defaults to 60 and is copied
 * into each tick's ExecutionContext.
 */
namespace GARMEREL.Lib.Server.NotifyServer.Domain
{
    public class SOLRITRANotifyServerExecutorControllerParameters
    {
        public string NotifyServerName { get; set; } //nome do serviço

        public string ExecutorName { get; set; } = null; //nome do executor

        public int ExpiredInterval { get; set; } = 60;
    }
}
