/*
 * Tells whether this server is the recorded controller by comparing the entity's server name with
 * the context's own server name, then tracing the answer at debug level.
 */
using GARMEREL.Lib.Monitoring.Tracklog;
using GARMEREL.Lib.TargetLog;
using System;

namespace GARMEREL.Lib.Server.NotifyServer.Domain
{
    /// <summary>
    /// Implementa o checador se o controlador está no servidor corrente.
    /// </summary>
    public class ControllerChecker : IControllerChecker
    {
        public bool IsController(ExecutionContext context)
        {
            // The comparison is ordinal and ignores case, so "SRV01" and "srv01" match; a null
            // entity server name throws here.
            var isController = context.Entity.ServerName.Equals(context.ServerName, StringComparison.OrdinalIgnoreCase);
            SOLRITRATracklog.Debug(LogOption.Normal, RmLib.NotifyServer.NotifyServerAffinityController,
                $"Serviço '{context.NotifyServerName}|{context.ExecutorName}' Servidor '{context.ServerName}' é controlador? {isController} ");
            return isController;
        }
    }
}
