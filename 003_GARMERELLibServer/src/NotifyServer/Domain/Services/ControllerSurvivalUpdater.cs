using GARMEREL.Lib.Monitoring.Tracklog;
using GARMEREL.Lib.TargetLog;
namespace GARMEREL.Lib.Server.NotifyServer.Domain.Services
{
    /// <summary>
    ///  Implementa a gerência de atualização de sobrevivência do controlador.
    /// </summary>
    public class ControllerSurvivalUpdater : IControllerSurvivalUpdater
    {
        private readonly IControllerRepository _controllerRepository = default;
        public ControllerSurvivalUpdater(IControllerRepository controllerRepository)
        {
            _controllerRepository = controllerRepository;
        }
        /// <summary>
        /// Atualiza a sobrevivência do controler, atualizando a data de expiração do mesmo
        /// </summary>
        public void Survive(ExecutionContext context)
        {
            _controllerRepository.Modify(context.Entity);
            SOLRITRATracklog.Debug(LogOption.Normal, RmLib.NotifyServer.NotifyServerAffinityController,
                $"Survive - Servidor {context.ServerName} atualizou o campo LASTPOOLDATE para o Serviço " +
                $"'{context.Entity.NotifyServerName}', " +
                $"para a hora corrente do banco de dados '{context.Entity.LastPoolDate}'!");
        }
    }
}
