/*
 * Decides whether a recorded controller is still alive. It adds the allowed expiry interval, in
 * seconds, to the controller's last poll date and compares the result with the current date in the
 * same execution context. Both dates come from the context, so the check never reads the machine
 * clock. Each outcome goes to the trace log at debug or warning level, and a verbose entry records
 * the dates used.
 */
using GARMEREL.Lib.Monitoring.Tracklog;
using GARMEREL.Lib.TargetLog;
namespace GARMEREL.Lib.Server.NotifyServer.Domain
{
    /// <summary>
    /// Implementa a verificação de validade de atividade do controlador
    /// </summary>
    public class ControllerActivityChecker : IControllerActivityChecker
    {
        /// <summary>
        /// Verifica se o controlador ainda esta ativo, pela data 
        /// de sobrevivencia.
        /// </summary>
        public bool IsActive(ExecutionContext context)
        {
            SOLRITRATracklog.Debug(LogOption.Normal, RmLib.NotifyServer.NotifyServerAffinityController, $"Verificando se o controlador está ativo para o server: {context.Entity.ServerName}!");
            // Expiry moment: with LastPoolDate 10:00:00 and ExpiredInterval 30, the controller
            // counts as alive until 10:00:30.
            var lastPoolDate = context.Entity.LastPoolDate.AddSeconds(context.ExpiredInterval);
            
            SOLRITRATracklog.Verbose(LogOption.Normal, RmLib.NotifyServer.NotifyServerAffinityController,
                $"{context.Entity.ServerName} - verificando se o controlador está ativo." +
                $"Execução:'{context.Entity.NotifyServerName}|{context.Entity.ExecutorName}|{context.Entity.ServerName}' - " +
                $"LastPoolDate:{context.Entity.LastPoolDate} - " +
                $"Hora correnbte: {context.CurrentDate}");

            // The comparison is strict, so a current date exactly equal to the expiry moment still
            // counts as active; 10:00:31 in the example above returns false.
            if (lastPoolDate < context.CurrentDate )
            {
                SOLRITRATracklog.Warning(LogOption.Normal, RmLib.NotifyServer.NotifyServerAffinityController, $"Controlador {context.Entity.ServerName} parou de responder!");
                SOLRITRATracklog.Verbose(LogOption.Normal, RmLib.NotifyServer.NotifyServerAffinityController,
                    $"Controlador {context.Entity.ServerName} parou de responder! - " +
                    $"LastPoolDate:{context.Entity.LastPoolDate} - " +
                    $"ControllerExpiredDate:{lastPoolDate} - " +
                    $"DbDate: {context.CurrentDate} - " +
                    $"Condition:'DataExpiração:{lastPoolDate}' < 'DataAtual:{context.CurrentDate}'");
                return false;
            }
            SOLRITRATracklog.Debug(LogOption.Normal, RmLib.NotifyServer.NotifyServerAffinityController, $"Controlador {context.Entity.ServerName} está ativo");
            SOLRITRATracklog.Verbose(LogOption.Normal, RmLib.NotifyServer.NotifyServerAffinityController,
                $"Controlador {context.Entity.ServerName} está ativo - " +
                $"LastPoolDate:{context.Entity.LastPoolDate} - " +
                $"ControllerExpiredDate:{lastPoolDate} - " +
                $"DbDate: {context.CurrentDate} - " +
                $"Condition:'DataExpiração:{lastPoolDate}' > 'DataAtual:{context.CurrentDate}'");
            // Reached when CurrentDate is at or before the expiry moment.
            return true;
        }
    }
}
