using System;
using System.Threading;
using GARMEREL.Lib.Monitoring.Tracklog;
using GARMEREL.Lib.TargetLog;
namespace GARMEREL.Lib.Server.NotifyServer.Domain
{
    /// <summary>
    /// Implementa a tentativa do servidor corrente assumir o controlador
    /// </summary>
    public class ControllerTakeOver : IControllerTakeOver
    {
        private IControllerRepository _controllerRepository = default;
        public ControllerTakeOver(IControllerRepository controllerRepository)
        {
            _controllerRepository = controllerRepository;
        }
        /// <summary>
        /// Tenta assumir o controlador caso não exista registro na tbl de controller
        /// </summary>
        public bool TakesUp(ExecutionContext context)
        {
            SOLRITRATracklog.Debug(LogOption.Normal, RmLib.NotifyServer.NotifyServerAffinityController,
              $"Tentando subir o controlador para o serverName {context.ServerName} - " +
              $"Execução:'{context.Entity.NotifyServerName}|{context.Entity.ExecutorName}' - "+
              $"LastPoolDate:{context.Entity.LastPoolDate} ");
            _controllerRepository.Add(context.Entity);
            return IsControllerByDoubleCheck(context);                
        }

        /// <summary>
        /// Tenta assumir o controlador caso o registro na tbl de controler esteja expirado.
        /// </summary>
        public bool TakesOn(ExecutionContext context)
        {
            SOLRITRATracklog.Debug(LogOption.Normal, RmLib.NotifyServer.NotifyServerAffinityController,
              $"Tentando assumir o controlador para o serverName {context.ServerName} - " +
              $"Execução:'{context.Entity.NotifyServerName}|{context.Entity.ExecutorName}' - "+
              $"LastPoolDate:{context.Entity.LastPoolDate} ");

            context.Entity.ServerName = context.ServerName;
            if (_controllerRepository.Modify(context.Entity))
            {
                SOLRITRATracklog.Verbose(LogOption.Normal, RmLib.NotifyServer.NotifyServerAffinityController,
                    $"{context.ServerName} - ASSUMIU O CONTROLADOR no BD - Execução:'{context.NotifyServerName}|{context.ExecutorName}|{context.ServerName}' - " +
                    $"LastPoolDate:{context.Entity.LastPoolDate} - ");
                return IsControllerByDoubleCheck(context);
            }

            SOLRITRATracklog.Warning(LogOption.Normal, RmLib.NotifyServer.NotifyServerAffinityController,
                    $"{context.ServerName} - NÃO CONSEGUIU ASSUMIR O CONTROLADOR - Execução:'{context.NotifyServerName}|{context.ExecutorName}|{context.ServerName}' - " +
                    $"LastPoolDate:{context.Entity.LastPoolDate} - ");
            return false;
        }

        /// <summary>
        /// Confirma de fato se o controlador esta no server corrente.
        /// </summary>
        private bool IsControllerByDoubleCheck(ExecutionContext context)
        {
            /// Aguarda 10 segundos para que o Controlador tenha tempo de DISTRIBUIR os jobs para o Server
            Thread.Sleep(10000);
            var controllerEntity = _controllerRepository.Get(context.NotifyServerName, context.ExecutorName);
            if(controllerEntity == null) return false;
            return controllerEntity.ServerName.Equals(context.ServerName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
